// Stand-in for Unity's audio and video: AudioSource, AudioClip and VideoPlayer hold their state; nothing is
// heard or shown. A video is prepared on the frame after Play.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        private bool playing;
        private float startTime;

        /// <summary>Playing from Play until Stop, or until a clip that does not loop has run its length.</summary>
        public bool isPlaying
        {
            get { return playing && enabled && (loop || clip == null || Time.time - startTime < clip.length); }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}

namespace UnityEngine.Video
{
    public enum VideoRenderMode
    {
        CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly
    }

    public enum VideoSource
    {
        VideoClip, Url
    }

    public class VideoPlayer : Behaviour
    {
        public VideoRenderMode renderMode;
        public VideoSource source;
        public string url;
        public RenderTexture targetTexture;
        public ulong frameCount = 1;
        private int playFrame = -1;

        public bool isPrepared { get { return playFrame >= 0 && Time.frameCount > playFrame; } }
        public long frame { get { return isPrepared ? (long)frameCount : 0; } }

        /// <summary>
        /// Does nothing in this stub. Unity routes the video's audio track to the given source.
        /// </summary>
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
        }

        public void Play()
        {
            playFrame = Time.frameCount;
        }

        public void Stop()
        {
            playFrame = -1;
        }
    }
}
