// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): graphics hold
// their state, buttons invoke their listeners, and GraphicRaycaster hits the topmost graphics under a point.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    /// <summary>
    /// Plain data holders for Unity's UI, event and drawing types. UnityEvent.Invoke calls a copy
    /// of its listener list, so a listener may add another without breaking the loop.
    /// GraphicRaycaster collects graphics in hierarchy order and then reverses them.
    /// </summary>
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [System.Serializable]
    public class UnityEvent
    {
        [SerializeField]
        private List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            calls.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }

    public class PointerEventData
    {
        public Vector2 position;

        /// <summary>
        /// The event system argument is ignored, whereas Unity's event data keeps it.
        /// </summary>
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        public void SetNativeSize()
        {
            if (sprite != null && rectTransform != null)
            {
                rectTransform.sizeDelta = sprite.rect.size;
            }
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public struct Navigation
    {
        public Selectable selectOnUp;
        public Selectable selectOnDown;
        public Selectable selectOnLeft;
        public Selectable selectOnRight;
    }

    public class Selectable : MonoBehaviour
    {
        public Navigation navigation;
    }

    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
    }

    /// <summary>Hits the active graphics under its object whose rect holds the point, topmost (latest drawn) first.</summary>
    public class GraphicRaycaster : MonoBehaviour
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            List<GameObject> hits = new List<GameObject>();
            foreach (Graphic g in GetComponentsInChildren<Graphic>())
            {
                if (g.enabled && g.raycastTarget && g.rectTransform != null && g.rectTransform.Contains(eventData.position))
                {
                    hits.Add(g.gameObject);
                }
            }
            hits.Reverse();
            foreach (GameObject hit in hits)
            {
                resultAppendList.Add(new RaycastResult { gameObject = hit });
            }
        }
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public class Animator : Behaviour
    {
        [SerializeField]
        private string state;

        public void Play(string stateName)
        {
            // Only the state name is stored; unlike Unity's Animator, no animation plays.
            state = stateName;
        }
    }

    public class Camera : Behaviour
    {
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            // The camera is ignored and x and y pass through unchanged, while Unity projects the
            // point through the camera it is given.
            return new Vector2(worldPoint.x, worldPoint.y);
        }
    }

    public class Texture : Object
    {
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
        }
    }

    public class Sprite : Object
    {
        public Rect rect = new Rect(0, 0, 100, 100);
        public Bounds bounds = new Bounds(Vector3.zero, new Vector3(1, 1, 0));
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class GUIStyle
    {
        public int fontSize;
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle box = new GUIStyle();
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static GUISkin skin = new GUISkin();
    }

    /// <summary>Records what each OnGUI pass drew, for the host to read.</summary>
    public static class GUILayout
    {
        internal static readonly List<string> lines = new List<string>();

        public static IList<string> Drawn { get { return lines.AsReadOnly(); } }

        public static void Label(string text)
        {
            lines.Add(text);
        }
    }

    public class GUIUtility
    {
        /// <summary>The clipboard, which lives in the stand-in.</summary>
        internal static string systemCopyBuffer { get; set; }
    }
}
