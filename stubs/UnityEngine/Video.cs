// Stand-in for Unity's engine: UnityEngine.Video. Nothing is shown: a VideoPlayer is plain state
// that, once playing, reaches its loop point (loopPointReached) after the clip's length on the game clock.
namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1,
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
        private bool m_Playing;
        private bool m_Prepared;
        private bool m_Ticking;
        private double m_Time;

        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        public string url { get { return m_Url; } set { m_Url = value; m_Prepared = false; } }
        public VideoSource source { get { return m_Source; } set { m_Source = value; m_Prepared = false; } }

        // The clip's length; a url source has no clip here and is taken as a placeholder clip.
        private double Length { get { return m_Source == VideoSource.VideoClip ? m_Clip.length : 5.0; } }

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

        // Without a clip or a url there is nothing to play: errorReceived, as Unity reports it.
        public void Prepare()
        {
            bool hasMedia = m_Source == VideoSource.VideoClip ? m_Clip != null : !string.IsNullOrEmpty(m_Url);
            if (!hasMedia)
            {
                if (errorReceived != null) errorReceived(this, "No video to prepare");
                return;
            }
            m_Prepared = true;
        }

        public void Play()
        {
            if (!m_Prepared) Prepare();
            if (!m_Prepared) return;
            m_Playing = true;
            m_Time = 0.0;
        }

        private void Tick()
        {
            if (!m_Playing || !isActiveAndEnabled) return;
            m_Time += Time.deltaTime;
            if (m_Time < Length) return;
            m_Playing = false;
            if (loopPointReached != null) loopPointReached(this);
        }
    }
}
