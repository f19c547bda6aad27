// Stand-in for the game engine's video player and clips, as the project's scripts call them.
// Written from those callers; not the engine's own code. No video is decoded.
namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
    public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }

    public sealed class VideoClip : Object
    {
        public uint width, height;
        public double length;
        public double frameRate;
        public VideoClip(string name, uint width, uint height, double length, double frameRate)
        {
            this.name = name; this.width = width; this.height = height; this.length = length; this.frameRate = frameRate;
        }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;
        public VideoClip clip;
        public RenderTexture targetTexture;
        public bool playOnAwake = true, isLooping, waitForFirstFrame, skipOnDrop, sendFrameReadyEvents;
        public VideoSource source;
        public VideoRenderMode renderMode;
        public VideoAudioOutputMode audioOutputMode;
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public long frame { get; private set; } = -1;
        int preparedAfterFrame = -1;
        double playTime;

        /// <summary>The clip is ready on a later frame.</summary>
        public void Prepare() => preparedAfterFrame = Time.frameCount;
        public void Play() { isPlaying = clip != null; playTime = 0; }
        public void Stop() { isPlaying = false; frame = -1; }

        /// <summary>Frames count up at the clip's rate; the loop point comes once its length has played.</summary>
        void Update()
        {
            if (preparedAfterFrame >= 0 && Time.frameCount > preparedAfterFrame) { isPrepared = true; preparedAfterFrame = -1; }
            if (!isPlaying) return;
            frame = (long)(playTime * clip.frameRate);
            playTime += Time.deltaTime;
            if (playTime < clip.length) return;
            if (isLooping) playTime = 0; else isPlaying = false;
            loopPointReached?.Invoke(this);
        }
    }
}
