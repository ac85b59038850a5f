/*
 * Swaps on-screen button sprites. Action icons follow the controller type that Controller reports,
 * and the direction image shows a sprite chosen by index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 버튼 매니저
/// </summary>
public class ButtonManager : MonoBehaviour
{
    [Header("Direction Button")]
    public Image sprite;
    public Sprite[] buttons;

    [Header("Action Button")]
    public Image[] actionImage;

    public Sprite[] keyboardSprites;
    public Sprite[] xboxSprites;

    private void Start()
    {
        // Subscribing and then applying the current state sets the icons right away and again on
        // every later pad/keyboard switch.
        Controller.Instance.OnChangedToPad += ChangeSprites;
        ChangeSprites(Controller.Instance.IsPad);
    }

    private void OnDestroy()
    {
        Controller.Instance.OnChangedToPad -= ChangeSprites;
    }

    private void ChangeSprites(bool isPad)
    {
        var changedSprites = isPad ? xboxSprites : keyboardSprites;

        for (int i = 0; i < actionImage.Length; i++)
        {
            // Each sprite array needs at least as many entries as actionImage, since both are
            // indexed by i.
            actionImage[i].sprite = changedSprites[i];
        }
    }

    public void Direction(int type)
    {
        // The index comes from GameManager as a NextDirectionType value.
        sprite.sprite = buttons[type];
    }
}
