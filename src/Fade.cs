/*
 * Fades a full-screen cover in and out by changing a CanvasGroup alpha each frame by scaled
 * Time.deltaTime times a speed. The cover object is active while it covers the screen, which
 * IsFading reports.
 */
using UnityEngine;
using System.Collections;

public class Fade : MonoBehaviour
{
    public GameObject cover;
    public CanvasGroup canvas;

    public int fadeInSpd;
    public int fadeOutSpd;

    public bool IsFading { get { return cover.activeInHierarchy; } }

    public void Initialize()
    {
        canvas.alpha = 1;
        cover.SetActive(true);
    }

    public IEnumerator FadeIn()
    {
        while (canvas.alpha > 0)
        {
            // E.g. a fadeInSpd of 2 clears the cover in about half a second at time scale 1.
            canvas.alpha -= Time.deltaTime * fadeInSpd;
            yield return null;
        }
        cover.SetActive(false);
        canvas.interactable = false;

        yield return null;
    }

    public IEnumerator FadeOut()
    {
        cover.SetActive(true);
        while (canvas.alpha < 1)
        {
            canvas.alpha += Time.deltaTime * fadeOutSpd;
            yield return null;
        }
        canvas.interactable = false;

        yield return null;
    }
}
