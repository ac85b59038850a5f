using UnityEngine;

/// <summary>
/// 씬에 하나만 존재하는 매니저의 부모 클래스
/// </summary>
/// <typeparam name="T">매니저 타입</typeparam>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    /// <summary>
    /// 씬에 있는 객체, 없으면 타입 이름으로 새로 만들고 씬 전환에도 유지
    /// </summary>
    public static T Instance
    {
        get
        {
            // Unity's == null is also true for a destroyed object, so a destroyed instance is
            // looked up again.
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    GameObject obj = new GameObject(typeof(T).Name);
                    instance = obj.AddComponent<T>();
                    // Only an object created here survives scene loads. One found in the scene is
                    // not marked.
                    DontDestroyOnLoad(obj);
                }
            }
            return instance;
        }
    }
}
