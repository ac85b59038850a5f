/*
 * Shows the logo animation group on start, then waits until its video player reports prepared and
 * a further four seconds before the coroutine ends.
 */
using System.Collections;
using UnityEngine;

public class CI_main : MonoBehaviour
{
    public CanvasGroup LogoAnimationGroup;

    public Ncontrollar myMgr;
        
    private PlaybackRawImage videoPlayer;

    IEnumerator Start()
    {
        LogoAnimationGroup.gameObject.SetActive(true);
        videoPlayer = LogoAnimationGroup.GetComponent<PlaybackRawImage>();

        while (!videoPlayer.IsPrepared)
        {
            yield return null;
        }
        yield return new WaitForSeconds (4.0f);
    }
}
