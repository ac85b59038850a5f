/*
 * Plays two splash screens in turn, a fading image and then a video, and loads the Title scene
 * once both have finished.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class LogoManager : MonoBehaviour
{
	[SerializeField]
	private Image						eldarelGameImage;

	[SerializeField]
	private PlaybackRawImage			welmeraLogoAnimation;

	private bool						isSkip		= false;

	private IEnumerator Start()
	{
		yield return StartCoroutine(Splash(eldarelGameImage, 2));
		yield return StartCoroutine(Splash(welmeraLogoAnimation, 2));
		SceneManager.LoadScene("Title");
	}

	private IEnumerator Splash(Image logo, float duration)
	{
		// Moving the logo last among its siblings makes it draw over the others.
		logo.transform.SetAsLastSibling();

		logo.gameObject.SetActive(true);
		logo.color	= Color.black;
		// The fade from black to white takes half the duration; for a duration of 2, the fade
		// takes 1 second and the hold after it another 1.
		for (float i = 0; i <= duration / 2.0f; i += Time.deltaTime)
		{
			logo.color = Color.Lerp(Color.black, Color.white, i / (duration / 2.0f));

			if (isSkip)
				break;

			yield return null;
		}
		logo.color	= Color.white;

		// 스킵되었으면 기다리지않음
		if (isSkip == false)
			yield return new WaitForSeconds(duration / 2);

		// Clearing the flag here means a skip affects only the current splash.
		isSkip = false;
	}

	private IEnumerator Splash(PlaybackRawImage logo, float duration)
	{
		logo.transform.SetAsLastSibling();

		logo.gameObject.SetActive(true);
		while (!logo.IsPrepared)
		{
			yield return null;
		}
		for (float i = 0; i <= duration; i += Time.deltaTime)
		{
			if (isSkip)
				break;

			yield return null;
		}

		isSkip = false;
	}

	private void Update()
	{
	}
}
