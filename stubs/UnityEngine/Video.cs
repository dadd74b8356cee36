// Stand-in for Unity's engine: UnityEngine.Video. Nothing is shown: a VideoPlayer is plain state
// that, once playing, reaches its loop point after the clip's length on the game clock.
using System;

namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1,
    }

    public enum VideoRenderMode
    {
        CameraFarPlane = 0,
        CameraNearPlane = 1,
        RenderTexture = 2,
        MaterialOverride = 3,
        APIOnly = 4,
    }

    public sealed class VideoClip : Object
    {
        // Clips are not here; a placeholder lasts five seconds unless the prefab says otherwise.
        public double length { get; internal set; } = 5.0;
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        [SerializeField] private VideoClip m_Clip;
        [SerializeField] private string m_Url = string.Empty;
        [SerializeField] private VideoSource m_Source;
        [SerializeField] private bool m_Looping;
        [SerializeField] private bool m_PlayOnAwake = true;
        private bool m_Playing;
        private bool m_Prepared;
        private bool m_Ticking;

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        public VideoClip clip { get { return m_Clip; } set { m_Clip = value; m_Prepared = false; } }
        public string url { get { return m_Url; } set { m_Url = value; m_Prepared = false; } }
        public VideoSource source { get { return m_Source; } set { m_Source = value; } }
        public bool isLooping { get { return m_Looping; } set { m_Looping = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public VideoRenderMode renderMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool isPlaying { get { return m_Playing; } }
        public bool isPrepared { get { return m_Prepared; } }
        public double time { get; set; }

        // The clip's length; a url source has no clip here and is taken as a placeholder clip.
        public double length { get { return m_Source == VideoSource.VideoClip && m_Clip != null ? m_Clip.length : 5.0; } }

        internal override void OnAddedToGameObject()
        {
            if (m_Ticking || m_GameObject.m_IsAsset) return;
            m_Ticking = true;
            PlayerLoop.s_FrameTicks.Add(Tick);
        }

        internal override void OnRemoved()
        {
            PlayerLoop.s_FrameTicks.Remove(Tick);
            m_Ticking = false;
        }

        private bool HasMedia { get { return m_Source == VideoSource.VideoClip ? m_Clip != null : !string.IsNullOrEmpty(m_Url); } }

        public void Prepare()
        {
            if (!HasMedia)
            {
                if (errorReceived != null) errorReceived(this, "No video to prepare");
                return;
            }
            m_Prepared = true;
            if (prepareCompleted != null) prepareCompleted(this);
        }

        public void Play()
        {
            if (!m_Prepared) Prepare();
            if (!m_Prepared) return;
            m_Playing = true;
            if (started != null) started(this);
        }

        public void Pause() { m_Playing = false; }

        public void Stop()
        {
            m_Playing = false;
            time = 0.0;
        }

        private void Tick()
        {
            if (!m_Playing || !isActiveAndEnabled) return;
            time += Time.deltaTime;
            if (time < length) return;
            if (m_Looping) time -= length;
            else
            {
                m_Playing = false;
                time = length;
            }
            if (loopPointReached != null) loopPointReached(this);
        }
    }
}
