/*
 * Cutscene event that pauses the cutscene, fades a full-screen white GUITexture along a curve,
 * then captures the screen and opens the room-complete box showing the localized area name.
 * Trigger sets up the fade state, and Update advances it each frame until the fade completes and
 * the capture coroutine starts. The captured texture reaches RoomCompeleteBox through that class's
 * static field. The box's closed event resumes the cutscene and removes its own listener. On
 * low-memory devices the whole sequence is skipped and the cutscene keeps playing.
 */
using System.Collections;
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("UI", "RoomCompleteFacebookShare", CutsceneItemGenre.GlobalItem)]
    public class RoomCompleteShare : CinemaGlobalEvent
    {
        /// <summary>
        /// Broadcast with the area key from Trigger, before the fade begins, and only when that key
        /// is not empty.
        /// </summary>
        public const string ROOM_COMPLETE_EVENT = "RoomCompleted";

        [SerializeField]
        private string areaNameKey;

        [SerializeField]
        private AnimationCurve _whiteScreenFadeCurve;
        [SerializeField]
        private float _whiteScreenFadeTime = 1.0f;

        [SerializeField]
        private GUITexture _guiTexture;

        private State _state;

        private float _passedTime;
        private enum State
        {
            None = 0,
            ShowingWhiteScreen = 1,
            ShowingDailog = 2
        }

        private void Awake()
        {
            // When no GUITexture is attached, this builds a hidden, fully transparent 1x1 overlay
            // sized to the screen so Trigger can tint it. The texture check also covers a
            // GUITexture that is attached but has no texture.
            _guiTexture = gameObject.GetComponent<GUITexture>();
            if (_guiTexture == null)
            {
                _guiTexture = gameObject.AddComponent<GUITexture>();
                gameObject.transform.position = Vector3.zero;
                gameObject.transform.localScale = new Vector3(100, 100, 100);
                _guiTexture.texture = new Texture2D(1, 1);
                _guiTexture.enabled = false;
                _guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
                _guiTexture.color = new Color(1f, 1f, 1f, 0f);
            }
            if (_guiTexture.texture == null)
            {
                _guiTexture.texture = new Texture2D(1, 1);
            }
        }

        public override void Trigger()
        {
            if (GameConfig.IsLowMemoryDevice())
            {
                return;
            }

            this.Cutscene.Pause();
            _guiTexture.color = new Color(1f, 1f, 1f, 0f);
            _guiTexture.enabled = true;
            _state = State.ShowingWhiteScreen;
            _passedTime = 0;

            if (!string.IsNullOrEmpty(areaNameKey))
            {
                QuabeRex.EventManager.ExecuteEvent<string>(ROOM_COMPLETE_EVENT, areaNameKey);
            }
        }

        private void Update()
        {
            switch (_state)
            {
                case State.ShowingWhiteScreen:
                    _passedTime += Time.deltaTime;

                    var color = _guiTexture.color;
                    // Normalized fade progress: with a 1.0 s fade time and 0.5 s elapsed this is
                    // 0.5, which is passed to the curve to get the alpha.
                    var deltaTime = _passedTime / _whiteScreenFadeTime;
                    color.a = _whiteScreenFadeCurve.Evaluate(deltaTime);
                    _guiTexture.color = color;
                    if (deltaTime >= 1f)
                    {
                        _guiTexture.color = new Color(1f, 1f, 1f, 0f);
                        _state = State.ShowingDailog;
                        _guiTexture.enabled = false;
                        // If there is no popup manager, the capture never runs and nothing here
                        // resumes the paused cutscene.
                        if (PopupPanelManager.Current != null)
                            StartCoroutine(TakeScreenShot());
                    }
                    break;
                case State.ShowingDailog:
                    break;
            }
        }

        private void Quit()
        {
            this.Cutscene.Play();
        }

        public IEnumerator TakeScreenShot()
        {
            // Waiting for the end of the frame makes ReadPixels read a fully rendered frame taken
            // after the white overlay was disabled.
            yield return new WaitForEndOfFrame();
            int width = Screen.width;
            int height = Screen.height;

            Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();
            // The texture is handed to the box, which destroys it and clears the static field when
            // it finishes hiding.
            RoomCompeleteBox.screenShot = tex;
            // The listener is registered before the box is shown, so its closed event cannot be
            // raised before anyone is listening.
            QuabeRex.EventManager.RegisterEvent(RoomCompeleteBox.ROOM_COMPELETE_BOX_COLOSED, RoomCompeleteBoxClosed);
            if (string.IsNullOrEmpty(areaNameKey))
            {
                PopupPanelManager.Current.ShowRoomCompeleteBox(string.Empty);
            }
            else
            {
                PopupPanelManager.Current.ShowRoomCompeleteBox(LangConfig.Current.GetLangByKey(areaNameKey));
            }

        }

        private void RoomCompeleteBoxClosed()
        {
            QuabeRex.EventManager.UnregisterEvent(RoomCompeleteBox.ROOM_COMPELETE_BOX_COLOSED, RoomCompeleteBoxClosed);
            this.Cutscene.Play();
        }
    }
}
