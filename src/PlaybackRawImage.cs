/*
 * Plays a video file from the streaming assets folder into a render texture that the attached
 * RawImage shows. Enabling the object starts playback when PlayOnAwake is set, and disabling it
 * tears the player down. IsPrepared becomes true only after the current player has finished
 * preparing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

[RequireComponent(typeof(RawImage))]
public class PlaybackRawImage : MonoBehaviour
{
	public string		StreamingRelativePath;
	public Vector2 		RenderTextureSize = new Vector2(1024, 1024);
	public bool			PlayOnAwake		= true;
	public bool	        VerticalFlipOnSwitch;
	public bool 		IsPrepared { get; private set; }


	private RawImage				m_RawImage;
	private VideoPlayer				m_Player;
	private AudioSource				m_Audio;

	private void Awake()
	{
		m_RawImage		= GetComponent<RawImage>();
		// This is created once, before OnEnable can call Play, so each new player can send its
		// audio to it.
		m_Audio			= gameObject.AddComponent<AudioSource>();
	}

	public bool LoopPointReached()
	{
		if (m_Player == null)
			return false;

		// Returns true once the current frame index reaches the clip's frame count, and false
		// while no player exists.
		return m_Player.frameCount <= (ulong)m_Player.frame;
	}

	private void OnEnable()
	{
		if (PlayOnAwake)
			Play();
	}

	public void Play()
	{
        string url = Application.streamingAssetsPath + "/" + StreamingRelativePath;

        // Each call replaces the previous player and its texture, so repeated Play calls do not
        // stack players.
        CleanUp();

		RenderTexture		tempTexture = new RenderTexture((int)(RenderTextureSize.x), (int)(RenderTextureSize.y), 0);

		m_Player				= gameObject.AddComponent<VideoPlayer>();
		m_Player.renderMode		= UnityEngine.Video.VideoRenderMode.RenderTexture;
		m_Player.SetTargetAudioSource(0, m_Audio);
		m_Player.source			= UnityEngine.Video.VideoSource.Url;
		m_Player.url			= url;
		m_Player.targetTexture	= tempTexture;
		m_RawImage.texture		= tempTexture;
		m_Player.Play();

		IsPrepared		= false;
		StartCoroutine(WaitForFirstFrame());
	}

	private IEnumerator WaitForFirstFrame()
	{
		while (!m_Player.isPrepared)
		{
			yield return null;
		}

		IsPrepared		= true;
	}

	private void CleanUp()
	{
		if (m_Player != null)
		{
			m_Player.Stop();
			RenderTexture oldTexture = m_Player.targetTexture;
			if (oldTexture != null)
			{
				Destroy(oldTexture);
			}
			m_Player.targetTexture = null;   
			Destroy(m_Player);
			m_Player = null;
		}
	}

	public void OnDisable()
	{
		CleanUp();
		IsPrepared		= false;
	}

	public bool IsRawImg()
	{
		if (this.m_RawImage.texture == null)
		{
			return false;
		}
		return true;
	}
}
