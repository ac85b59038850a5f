/*
 * Gives scenes coroutines that load a level asynchronously with activation held back, so the
 * switch happens only once loading reaches the point where Unity waits. The second overload also
 * fades the screen out before the new scene is activated.
 */
using UnityEngine;
using System.Collections;
using TORLATIA.Lang;
using TORLATIA.Net.JsonBase;

public class DefaultScene : Context
{
    [HideInInspector]
    public SoundManager soundMgr;

    public IEnumerator ChangeScene(string scene)
    {
        AsyncOperation async = Application.LoadLevelAsync(scene);
        if (async == null)
        {
            Debug.LogError(" Err> AsyncOperation is null");
            yield break;
        }
        async.allowSceneActivation = false;
        // With allowSceneActivation false, Unity stops progress at 0.9, so this loop ends when the
        // load is ready but not yet shown.
        while (async.progress < 0.9f)
        {
            yield return 0;
        }
        async.allowSceneActivation = true;
        yield return async;
    }

    public IEnumerator ChangeScene(string scene, Fade fade)
    {
        AsyncOperation async = Application.LoadLevelAsync(scene);
        if (async == null)
        {
            Debug.LogError(" Err> AsyncOperation is null");
            yield break;
        }
        async.allowSceneActivation = false;
        while (async.progress < 0.9f)
        {
            yield return null;
        }
        yield return StartCoroutine(fade.FadeOut());

        async.allowSceneActivation = true;
        yield return async;
    }
}
