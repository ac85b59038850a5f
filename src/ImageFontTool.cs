using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 숫자를 이미지 폰트로 표시
/// </summary>
public class ImageFontTool : MonoBehaviour
{
    // 0 ~ 9 숫자 스프라이트
    public Sprite[] numberSprites;

    // 자릿수 이미지, 일의 자리부터
    public Image[] digitImages;

    /// <summary>
    /// 숫자 표시
    /// </summary>
    /// <param name="number">표시할 숫자</param>
    public void SetNumber(int number)
    {
        string digits = number.ToString();
        for (int i = 0; i < digitImages.Length; i++)
        {
            // Slot i shows the i-th digit from the right. For 305, i = 0 gives index 2, which is
            // '5'.
            int index = digits.Length - 1 - i;
            // Slots past the number's length are hidden. If the number is longer than digitImages,
            // its highest digits are not shown.
            digitImages[i].gameObject.SetActive(index >= 0);
            if (index >= 0)
            {
                digitImages[i].sprite = numberSprites[digits[index] - '0'];
            }
        }
    }
}
