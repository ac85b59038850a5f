/*
 * Starts focus on the language button that matches GameData's language_suffix instead of the
 * inspector's first button. The rest of the focus behaviour comes from FocusController.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageFocus : FocusController
{
    [Header("Lang")]
    [SerializeField]
    private Button koreanButton;
    [SerializeField]
    private Button englishButton;
    [SerializeField]
    private Button chineseButton;
    [SerializeField]
    private Button japaneseButton;

    protected override void SetFirstFocused()
    {
        // Maps E, J, K and C to their buttons; any other suffix, including the initial empty one,
        // falls back to English.
        switch(Singleton<GameData>.Instance.language_suffix)
		{
            case "E":
                Current = englishButton;
                break;
            case "J":
                Current = japaneseButton;
                break;
            case "K":
                Current = koreanButton;
                break;
            case "C":
                Current = chineseButton;
                break;
            default:
                Current = englishButton;
                break;
		}

        originalScale = Current.transform.localScale;
    }
}
