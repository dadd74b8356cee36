/*
 * Plays music and effects from one lazily created object that survives scene loads. Awake adds a
 * looping music source and an effect source and binds to the user's music and sound switches.
 * Music is picked by name from Sounds/Music/ and restarts only when another track is asked for or
 * the current one is not playing. Effects come from Sounds/ or the asset bundles and all pass
 * through PlayClip, which checks the sound switch and handles delay and looping. With no user,
 * both switches count as on.
 */
global using SoundManager = QuabeRex.Sounds.SoundManager;

using System.Collections;
using UnityEngine;

namespace QuabeRex.Sounds
{
    /// <summary>
    /// Background music and sound effects. One source plays the music of the current scene or map,
    /// another the effects; clips are loaded from Resources (Sounds/...) or, for bundle paths, through
    /// the asset bundles. The user's music and sound switches are followed as they change.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        private const string SOUND_ROOT = "Sounds/";
        private const string MUSIC_ROOT = "Sounds/Music/";

        private static SoundManager _instance;
        public static SoundManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    InitInstance();
                }
                return _instance;
            }
        }

        public static void InitInstance()
        {
            if (_instance != null)
            {
                return;
            }
            GameObject go = new GameObject("SoundManager");
            DontDestroyOnLoad(go);
            // AddComponent runs Awake at once, so the sources and bindings exist before _instance
            // is set.
            _instance = go.AddComponent<SoundManager>();
        }

        private AudioSource _musicSource;
        private AudioSource _effectSource;
        private string _currMusic;

        private void Awake()
        {
            _musicSource = gameObject.AddComponent<AudioSource>();
            _musicSource.loop = true;
            _effectSource = gameObject.AddComponent<AudioSource>();
            // The handlers ignore the value they are passed and read the switch again from the
            // user.
            ModelBinder.BindProp(ModelPropKey.UserMusic.ToString(), OnMusicSwitched);
            ModelBinder.BindProp(ModelPropKey.UserSound.ToString(), OnSoundSwitched);
        }

        private void OnDestroy()
        {
            ModelBinder.UnbindProp(ModelPropKey.UserMusic.ToString(), OnMusicSwitched);
            ModelBinder.UnbindProp(ModelPropKey.UserSound.ToString(), OnSoundSwitched);
            if (_instance == this)
            {
                _instance = null;
            }
        }

        private static UserModel User
        {
            // Going through Singleton creates a GameManager object if none exists yet.
            get { return QuabeRex.Singleton<GameManager>.Instance.User; }
        }

        private bool MusicEnabled
        {
            get { return User == null || User.MusicEnabled; }
        }

        private bool SoundEnabled
        {
            get { return User == null || User.SoundEnabled; }
        }

        private void OnMusicSwitched(object changeValue)
        {
            if (MusicEnabled)
            {
                ResumeBGMusic();
            }
            else
            {
                // Pause rather than Stop, so that turning music back on continues the track where
                // it was.
                _musicSource.Pause();
            }
        }

        private void OnSoundSwitched(object changeValue)
        {
            if (!SoundEnabled)
            {
                // Turning sound back on replays nothing; only effects played afterwards are heard.
                _effectSource.Stop();
            }
        }

        #region Music
        public void OnSceneSwitched(SceneType sceneType)
        {
            switch (sceneType)
            {
                case SceneType.MapScene:
                    // The House map music is chosen when there is no user.
                    PlayMapBGM(User != null ? User.CurrentMap : MapType.House);
                    break;
                case SceneType.LevelScene:
                    PlayMusic("Level");
                    break;
                default:
                    StopBGMusic();
                    break;
            }
        }

        public void PlayMapBGM(MapType mapType)
        {
            // Example: MapType.House loads Sounds/Music/Map_House.
            PlayMusic("Map_" + mapType);
        }

        public void PlaySocialBGM()
        {
            PlayMusic("Social");
        }

        public void PlayAdd5MovesBGM()
        {
            PlayMusic("Add5Moves");
        }

        /// <summary>
        /// Pauses the music; ResumeBGMusic goes on where it stopped.
        /// </summary>
        public void StopBGMusic()
        {
            // _currMusic is kept, so a later PlayMusic of the same name finds it not playing and
            // starts it over.
            _musicSource.Pause();
        }

        public void ResumeBGMusic()
        {
            if (MusicEnabled && _musicSource.clip != null && !_musicSource.isPlaying)
            {
                // UnPause continues a paused track. A track that was loaded but never started,
                // such as one loaded while music was off, stays silent, so Play starts it from the
                // beginning.
                _musicSource.UnPause();
                if (!_musicSource.isPlaying)
                {
                    _musicSource.Play();
                }
            }
        }

        private void PlayMusic(string name)
        {
            // The same track that is already playing continues; a paused or stopped one is loaded
            // again and starts from the beginning.
            if (_currMusic == name && _musicSource.isPlaying)
            {
                return;
            }
            _currMusic = name;
            _musicSource.Stop();
            // A missing clip leaves the source without a clip, so the music stays silent and
            // ResumeBGMusic does nothing.
            _musicSource.clip = Resources.Load<AudioClip>(MUSIC_ROOT + name);
            if (MusicEnabled && _musicSource.clip != null)
            {
                _musicSource.Play();
            }
        }
        #endregion

        #region Effects
        /// <summary>
        /// Plays the Resources clip at path after delay seconds.
        /// </summary>
        public void PlaySound(string path, float delay, float volume, bool loop)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            PlayClip(Resources.Load<AudioClip>(path), delay, volume, loop);
        }

        /// <summary>
        /// Plays a clip kept in the asset bundles (an Assets/... path) after delay seconds.
        /// </summary>
        public void PlaySoundBundle(string assetPath, float delay, float volume)
        {
            if (string.IsNullOrEmpty(assetPath))
            {
                return;
            }
            // Going through Singleton creates an AssetBundleManager if none exists; bundle effects
            // never loop.
            PlayClip(QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<AudioClip>(assetPath), delay, volume, false);
        }

        public void PlayGuitarSound(float delay = 0f)
        {
            PlayEffect("Guitar", delay);
        }

        public void AddFiveStep() { PlayEffect("AddFiveStep"); }
        public void ButtonOn() { PlayEffect("ButtonOn"); }
        public void ButtonOff() { PlayEffect("ButtonOff"); }
        public void SetButtonOn() { PlayEffect("SetButtonOn"); }
        public void SetButtonOff() { PlayEffect("SetButtonOff"); }
        public void ToggleButtonOn() { PlayEffect("ToggleButtonOn"); }
        public void MapLevelButtonOn() { PlayEffect("MapLevelButtonOn"); }
        public void PropButtonSelect() { PlayEffect("PropButtonSelect"); }
        public void PopupWindowUp() { PlayEffect("PopupWindowUp"); }
        public void PopupWindowDown() { PlayEffect("PopupWindowDown"); }
        public void GainCoins() { PlayEffect("GainCoins"); }
        public void GainGold() { PlayEffect("GainGold"); }
        public void GainLife() { PlayEffect("GainLife"); }
        public void GainStar() { PlayEffect("GainStar"); }
        public void Hammering() { PlayEffect("Hammering"); }
        public void PlayLevelContinue() { PlayEffect("LevelContinue"); }
        public void PlaySnowBallDrop() { PlayEffect("SnowBallDrop"); }
        public void PlaySnowBallPower() { PlayEffect("SnowBallPower"); }
        public void PlaySoundPlanks() { PlayEffect("Planks"); }
        public void Shuffle() { PlayEffect("Shuffle"); }
        public void TargetCompleted() { PlayEffect("TargetCompleted"); }
        public void WallPaperTransition() { PlayEffect("WallPaperTransition"); }

        private void PlayEffect(string name, float delay = 0f)
        {
            // Example: "Guitar" plays Sounds/Guitar at full volume, not looped.
            PlaySound(SOUND_ROOT + name, delay, 1f, false);
        }

        private void PlayClip(AudioClip clip, float delay, float volume, bool loop)
        {
            if (clip == null || !SoundEnabled)
            {
                return;
            }
            if (delay > 0f)
            {
                // The delayed call comes back through PlayClip with delay 0, so the sound switch
                // is checked when the clip plays, not when it was asked for.
                StartCoroutine(PlayClipLater(clip, delay, volume, loop));
                return;
            }
            if (loop)
            {
                // Only one looped effect can play at a time, since each one replaces the source's
                // clip; one-shots play alongside it.
                _effectSource.clip = clip;
                _effectSource.volume = volume;
                _effectSource.loop = true;
                _effectSource.Play();
            }
            else
            {
                _effectSource.PlayOneShot(clip, volume);
            }
        }

        private IEnumerator PlayClipLater(AudioClip clip, float delay, float volume, bool loop)
        {
            // WaitForSeconds counts scaled time, so the delay does not run out while
            // Time.timeScale is 0, and the wait ends early if this object is destroyed.
            yield return new WaitForSeconds(delay);
            PlayClip(clip, 0f, volume, loop);
        }
        #endregion
    }
}
