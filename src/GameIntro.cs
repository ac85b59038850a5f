/*
 * Shows or hides the chapter intro object and sets the sprite it displays.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;

public class GameIntro : MonoBehaviour
{
    public GameObject intro;
    public Image introImg;

    public void SetIntro(bool t)
    {
        intro.SetActive(t);
    }

    public void SetImage(Sprite s)
    {
        introImg.sprite = s;
    }
}
