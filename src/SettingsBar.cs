/*
 * Runs the settings panel, whose state rests on btSetting: when isOn is true the panel is closed,
 * and when it is false it is open. Awake registers the static instance and caches animator hashes.
 * Start copies the user's sound and music flags into the toggles and silently closes the panel.
 * Clicks, escape and level win all switch state through SwitchActiveState or SetToggle.
 * IsAnimation always returns false, so its guards never block.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

/// <summary>
/// 设置窗口
/// </summary>
public class SettingsBar : MonoBehaviour, IEscape
{
    #region Fields

    private int _animHashClosed;

    private int _animHashClosing;

    private int _animHashOpened;

    /// <summary>
    /// Hashed from "Openning", matching the state name used in Play.
    /// </summary>
    private int _ainmHashOpening;

    public GameObject bg;
    public GameObject uid;

    public Button btExit;
    public Toggle btSetting;
    public Toggle btBGM;
    public Toggle btSounds;

    private Animator _animator;

    #endregion

	public static SettingsBar Current;

    #region Messages

	void Awake(){
		Current = this;

		// The tag is set at runtime so the object carries "IEscape" whatever the scene set.
		gameObject.tag = "IEscape";

		_animator = GetComponent<Animator>();
		_animHashClosed = Animator.StringToHash("Closed");
		_animHashClosing = Animator.StringToHash("Closing");
		_animHashOpened = Animator.StringToHash("Opened");
		_ainmHashOpening = Animator.StringToHash("Openning");
	}

    private void Start()
    {
        // Without a user, the toggles keep their scene values and btExit stays interactable.
        if (GameManager.Instance.User == null){
            return;
		}

        //初始化声音的开关
        SoundAble(GameManager.Instance.User.SoundEnabled);
        MusicAble(GameManager.Instance.User.MusicEnabled);

        //初始化窗口
        SetToggle(btSetting, true, false);
        
        //更新SettingWindow中声音开关的状态
        //初始化按钮状态
        btBGM.isOn = GameManager.Instance.User.MusicEnabled;
        btSounds.isOn = GameManager.Instance.User.SoundEnabled;

        // The exit button is disabled only inside a level that forbids quitting; outside a level
        // it stays usable.
        if (LevelController.Current != null && !LevelController.Current.CanQuitLevel()){
            btExit.interactable = false;
        }
    }

    #endregion

    #region Methods

    private void SoundAble(bool able){
        GameManager.Instance.User.SoundEnabled = able;
    }

    private void MusicAble(bool able){
        GameManager.Instance.User.MusicEnabled = able;
    }

    /// <summary>
    /// The branch depends on btSetting.isOn as it stands at the call: false runs the opening
    /// animation, brings the panel's parent to the front and shows bg and uid, while true does the
    /// reverse.
    /// </summary>
    private void SwitchActiveState(bool playSound = true){

        if (IsAnimation){
            return;
		}

        if (!btSetting.isOn){
            ShowButtons(true);
            SetToTop(true);
            this.bg.SetActive(true);
            if (this.uid != null){
                this.uid.SetActive(true);
            }
            if (playSound){
                SoundManager.Instance.SetButtonOn();
			}
        }else{
            ShowButtons(false);
            SetToTop(false);
            this.bg.SetActive(false);
            if (this.uid != null){
                this.uid.SetActive(false);
            }
            if (playSound){
                SoundManager.Instance.SetButtonOff();
			}
        }
    }

    #endregion

    #region Callbacks

    public bool IsAnimation {
        get{
			return false;
        }
    }

    public void OnTouchOverlay(){
        this.btSetting.isOn = true;
    }

    public void OnSound(){
        if (IsAnimation){
            return;
		}
        SoundAble(this.btSounds.isOn);
        // The click sound plays only while the panel is open.
        if (!btSetting.isOn){
            SoundManager.Instance.ToggleButtonOn();
		}
    }


    public void OnMusic(){
        if (IsAnimation){
            return;
		}
        MusicAble(this.btBGM.isOn);
        if (!btSetting.isOn){
            SoundManager.Instance.ToggleButtonOn();
		}
    }

    public void OnBtSettingClick(){

        if (IsAnimation){
            return;
        }
        LevelController course = LevelController.Current;
        // When the level cannot be operated, the toggle's value is inverted without callbacks and
        // the panel does not change.
        if (course == null || course.IsOperatable(true)){
            SwitchActiveState();
        } else {
            SetToggle(btSetting, !btSetting.isOn, false);
        }
    }

    public void OnBtExitClick(){

        if (IsAnimation){
            return;
		}
        // The panel is marked closed before leaving; a map scene goes to the launcher, and any
        // other scene only closes the panel.
        this.btSetting.isOn = true;
        GameManager manager = GameManager.Instance;
        if (manager.isLevelScene()){
            LevelController.Current.UserChoseQuitLevel();
        } else if (manager.isMapScene()){
            manager.GotoLauncherScene();
        }
    }

    /// <summary>
    /// Returns true only if escape closed an open panel, so an already closed panel lets the escape
    /// pass through.
    /// </summary>
    public bool CanEscape(){
        if (!this.btSetting.isOn){
            this.btSetting.isOn = true;
            return true;
        }
        return false;
    }

    #endregion

    #region Animator Methods

    private void ShowButtons(bool show){
        if (show){
            // Playing at normalized time 0 restarts the animation even if that state is already
            // running.
            _animator.Play(_ainmHashOpening, 0, 0);
        } else {
            _animator.Play(_animHashClosing, 0, 0);
        }
    }

    private void SetToTop(bool show){
        if (show){
            // In a UI hierarchy the last sibling draws on top, so the open panel covers its
            // siblings and the closed one goes behind them.
            base.transform.parent.SetAsLastSibling();
        } else {
            base.transform.parent.SetAsFirstSibling();
        }
    }

    #endregion

    #region Toggle Methods

    /// <summary>
    /// Swaps in an empty event while setting isOn, then puts the original back, so listeners do not
    /// see the change.
    /// </summary>
    private static void SetToggle(Toggle t, bool value, bool invokeCallback){
        if (invokeCallback){
            t.isOn = value;
        } else{
            Toggle.ToggleEvent e = t.onValueChanged;
            t.onValueChanged = new Toggle.ToggleEvent();
            t.isOn = value;
            t.onValueChanged = e;
        }
    }

    #endregion

    public void OnLevelWin () {
        // Disabling the toggle component stops the player from opening the panel again after the
        // win.
        btSetting.enabled = false;
        bool wasOpen = !btSetting.isOn;
		SetToggle (btSetting, true, false);
        // If the panel was open before the toggle was set, run the close branch now.
        if (wasOpen) {
            SwitchActiveState (true);
        }
	}
}
