/*
 * Plays one looping background track on its own AudioSource, and one-shot or looping effects on a
 * pool of extra AudioSources on the same GameObject, loading each clip from Resources by name.
 * Idle effect sources are reused, and a new one is added only when all are busy, so the pool only
 * grows. Stopping an effect by name, or stopping all loops, leaves those sources free for the next
 * Play.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 배경음과 효과음 재생, 클립은 Resources 에서 이름으로 로드
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
    // 배경음
    private AudioSource bgSource;

    // 효과음
    private List<AudioSource> effectSources = new List<AudioSource>();

    private void Awake()
    {
        bgSource = gameObject.AddComponent<AudioSource>();
        bgSource.loop = true;
    }

    /// <summary>
    /// 배경음 재생, 한 번에 하나
    /// </summary>
    /// <param name="name">클립 이름</param>
    public void PlayBGSound(string name)
    {
        AudioClip clip = Resources.Load<AudioClip>(name);
        // When the same clip is already playing this returns early, so repeated calls don't
        // restart the track; a stopped track with the same clip is restarted.
        if (bgSource.clip == clip && bgSource.isPlaying)
        {
            return;
        }
        bgSource.clip = clip;
        bgSource.Play();
    }

    public void StopBGSound()
    {
        bgSource.Stop();
    }

    /// <summary>
    /// 효과음 한 번 재생
    /// </summary>
    /// <param name="name">클립 이름</param>
    public void PlayEffectSound(string name)
    {
        Play(name, false);
    }

    public void PlayEffectSound(string name, Vector3 position)
    {
        Play(name, false);
    }

    /// <summary>
    /// 효과음 반복 재생, 이미 반복 중이면 그대로
    /// </summary>
    /// <param name="name">클립 이름</param>
    public void LoopEffectSound(string name)
    {
        foreach (AudioSource source in effectSources)
        {
            // Only a looped source that is still playing counts as a duplicate, so a loop stopped
            // earlier is started again on a free source.
            if (source.loop && source.isPlaying && source.clip.name == name)
            {
                return;
            }
        }
        Play(name, true);
    }

    public void StopEffectSound(string name)
    {
        foreach (AudioSource source in effectSources)
        {
            if (source.clip != null && source.clip.name == name)
            {
                source.Stop();
            }
        }
    }

    public void StopAllLoopSound()
    {
        foreach (AudioSource source in effectSources)
        {
            if (source.loop)
            {
                source.Stop();
            }
        }
    }

    private void Play(string name, bool loop)
    {
        // Takes the first idle source; with three sources where only the second has finished, that
        // one is reused and no component is added.
        AudioSource source = effectSources.Find(s => !s.isPlaying);
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            effectSources.Add(source);
        }
        source.clip = Resources.Load<AudioClip>(name);
        source.loop = loop;
        source.Play();
    }
}
