// Stand-in for the Spine runtime (namespaces Spine and Spine.Unity), which no registry serves. A
// SkeletonAnimation plays one animation on one track; the skeleton data is a placeholder for the art that
// gives each animation's length and the names of its events in order, and the events fire through
// state.Event spread over the length. The types that src/Spine only names are empty.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class EventData
    {
        private readonly string name;

        public EventData(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class Event
    {
        public EventData Data { get; private set; }

        public Event(EventData data)
        {
            Data = data;
        }
    }

    public class TrackEntry
    {
        internal readonly string animation;
        internal readonly bool loop;

        internal TrackEntry(string animation, bool loop)
        {
            this.animation = animation;
            this.loop = loop;
        }

        public override string ToString()
        {
            return animation;
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        public event TrackEntryEventDelegate Event;

        internal void Fire(TrackEntry entry, Event e)
        {
            Event?.Invoke(entry, e);
        }
    }

    public class Skin { }
    public class Skeleton { }
    public class RegionAttachment { }
    public class MeshAttachment { }
    public class BoundingBoxAttachment { }
    public class PathAttachment { }
    public class PointAttachment { }
    public class ClippingAttachment { }
    public class AtlasPage { }
    public class ExposedList<T> { }
}

namespace Spine.Unity
{
    /// <summary>Placeholder skeleton data: for each animation its length and its event names in order.</summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        internal readonly Dictionary<string, KeyValuePair<float, string[]>> animations = new Dictionary<string, KeyValuePair<float, string[]>>();

        public SkeletonDataAsset AddAnimation(string animation, float duration, params string[] events)
        {
            animations[animation] = new KeyValuePair<float, string[]>(duration, events);
            return this;
        }
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public bool loop;
        public float timeScale = 1f;
        public Spine.AnimationState state = new Spine.AnimationState();

        [SerializeField]
        private string animationName;
        private TrackEntry current;
        private float time;
        private int fired;

        /// <summary>Setting it starts that animation unless it already plays with the same loop flag.</summary>
        public string AnimationName
        {
            get { return current != null ? current.animation : animationName; }
            set
            {
                if (current != null && current.animation == value && current.loop == loop)
                {
                    return;
                }
                animationName = value;
                current = new TrackEntry(value, loop);
                time = 0;
                fired = 0;
            }
        }

        private void Awake()
        {
            if (!string.IsNullOrEmpty(animationName))
            {
                AnimationName = animationName;
            }
        }

        private void Update()
        {
            TrackEntry playing = current;
            // An animation missing from the data plays nothing here, whereas the Spine runtime
            // throws when asked to set an unknown animation.
            if (playing == null || skeletonDataAsset == null
                || !skeletonDataAsset.animations.TryGetValue(playing.animation, out KeyValuePair<float, string[]> data)
                || data.Value.Length == 0)
            {
                return;
            }
            time += Time.deltaTime * timeScale;
            string[] events = data.Value;
            while (current == playing && (playing.loop || fired < events.Length))
            {
                int loops = fired / events.Length, index = fired % events.Length;
                // Events fire evenly spaced here, not at their keyed times as in the Spine
                // runtime. For a 2 s animation with 4 events, they fire at 0.5, 1, 1.5 and 2 s.
                float due = data.Key * (loops + (index + 1) / (float)events.Length);
                if (time < due - 0.0001f)
                {
                    break;
                }
                fired++;
                state.Fire(playing, new Spine.Event(new EventData(events[index])));
            }
        }
    }
}
