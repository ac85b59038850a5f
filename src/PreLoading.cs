/*
 * Shows a loading screen for the game scene and reports its progress to a PreLoadingListener.
 * StartLoading picks either a chapter intro or a default screen from GameData's preloading key.
 * Either path fades in, waits and then calls the listener's PreLoadingStart. The listener calls
 * EndLoading when it is ready, which fades out, calls PreLoadingEnd and hides this object.
 */
using UnityEngine;
using System.Collections;

public class PreLoading : Context
{
    public Fade fade;
    private PreLoadingListener listener;

    private GameIntro intro;

    public void StartLoading(PreLoadingListener l)
    {
        fade.Initialize();

        listener = l;
        string x = Singleton<GameData>.Instance.GetPreLoading();

        // A key that begins with the chapter scene name loads art named from the key and suffix,
        // e.g. the key plus _intro_ plus the suffix, and plays the intro first.
        if (x.StartsWith(SCENE_CHAPTER))
        {
            GameObject temp = (GameObject)Instantiate(Resources.Load<GameObject>(SCENE_CHAPTER));
            temp.transform.SetParent(transform);
            temp.transform.localScale = Vector3.one;
            temp.transform.localPosition = Vector3.zero;

            temp.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(x + "_" + Singleton<GameData>.Instance.language_suffix);

            intro = temp.GetComponent<GameIntro>();
            intro.SetImage(Resources.Load<Sprite>(x + "_intro_" + Singleton<GameData>.Instance.language_suffix));

            StartCoroutine("IntroStart");
        }
        else
        {
            GameObject temp = (GameObject)Instantiate(Resources.Load<GameObject>("Default"));
            temp.transform.SetParent(transform);
            temp.transform.localScale = Vector3.one;
            temp.transform.localPosition = Vector3.zero;

            StartCoroutine("PreLoadingStart");
        }
    }

    IEnumerator PreLoadingStart()
    {
        yield return StartCoroutine(fade.FadeIn());

        yield return StartCoroutine(Tool.Waitamoment(Singleton<GameData>.Instance.GetPreLoadingTime()));

        listener.PreLoadingStart();
    }

    IEnumerator IntroStart()
    {
        yield return StartCoroutine(fade.FadeIn());

        // The intro stays visible for two seconds before it fades out and is hidden; the fade then
        // comes back in inside PreLoadingStart.
        yield return StartCoroutine(Tool.Waitamoment(2f));

        yield return StartCoroutine(fade.FadeOut());

        intro.SetIntro(false);

        StartCoroutine("PreLoadingStart");
    }

    public void EndLoading()
    {
        StartCoroutine("PreLoadingEnd");
    }

    IEnumerator PreLoadingEnd()
    {
        yield return StartCoroutine(fade.FadeOut());

        listener.PreLoadingEnd();
        // This object is deactivated after the listener call, so the loading screen no longer
        // covers the game.
        gameObject.SetActive(false);
    }
}
