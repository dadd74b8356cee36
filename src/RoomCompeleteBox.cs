/*
 * Popup panel shown after a room is completed. It displays the screenshot passed in through the
 * static screenShot field and offers to share it on Facebook. On show it reads the area name from
 * the panel's animation data, scales the character art by aspect ratio, and shows a login prompt
 * when the player is logged out. Sharing needs network access and encoded bytes in _screenshot; it
 * logs in first if needed, then uploads with a localized caption. When hiding completes, the panel
 * destroys the shared texture and raises the closed event.
 */
using QuabeRex;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RoomCompeleteBox : PopupPanel
{
    public const string ROOM_COMPELETE_BOX_COLOSED = "ROOM_COMPELETE_BOX_COLOSED";
    public GameObject share;
    public GameObject close;
    public GameObject downObj;

    public RawImage showScreenShot;
    /// <summary>
    /// Set before the panel is shown, then destroyed and cleared when hiding finishes, so it holds
    /// one capture at a time.
    /// </summary>
    public static Texture2D screenShot;
    public Image blurBg;
    public RawImage screenShotImg;
    private Material _blurMaterial;
    private string _areaName = string.Empty;
    private string uploadedImageUrl;
    public RectTransform _charactor;
    /// <summary>
    /// Encoded upload bytes filled by the capture coroutines; OnShare stops while this is null.
    /// </summary>
    private byte[] _screenshot;

    protected override void Awake()
    {
        base.Awake();
        Vector2 tmp = screenShotImg.rectTransform.sizeDelta;
        // Keeps the preview at the screen's aspect ratio: a 400-wide image on a 1920x1080 screen
        // gets a height of 400*1080/1920 = 225.
        tmp.y = tmp.x * Screen.height / Screen.width;
        screenShotImg.rectTransform.sizeDelta = tmp;

        ModelBinder.BindProp(ModelPropKey.FacebookLoginLogout.ToString(), FBLogStateChanged);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        ModelBinder.UnbindProp(ModelPropKey.FacebookLoginLogout.ToString(), FBLogStateChanged);
    }

    private void FBLogStateChanged(object obj = null)
    {
        // The binding can fire after the panel is destroyed or hidden; Unity's overloaded equality
        // makes this == null true for a destroyed object.
        if (this == null || gameObject == null || !gameObject.activeInHierarchy)
            return;

        downObj.SetActive(!FacebookHelper.Instance.IsLoggedIn);
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        share.SetActive(false);
        if (_popupPanelAnimInfo != null && _popupPanelAnimInfo.data != null) _areaName = _popupPanelAnimInfo.data.ToString();
        float targetAspectRatio = 16f / 9f;
        float minAspectRation = 4f / 3f;
        float currentAspectRatio = Screen.width * 1f / Screen.height;
        // Gives 1.0 at 16:9 and 1.2 at 4:3. Screens wider than 16:9 are held at 1.0, while screens
        // narrower than 4:3 go above 1.2.
        float scaleRatio = 1.0f + (targetAspectRatio - currentAspectRatio) / (targetAspectRatio - minAspectRation) * 0.2f;
        if (currentAspectRatio > targetAspectRatio)
        {
            scaleRatio = 1.0f;
        }
        _charactor.localScale = new Vector3(scaleRatio, scaleRatio, 1.0f);
        RectTransform rect = screenShotImg.GetComponent<RectTransform>();
        Vector2 tmp = rect.sizeDelta;
        tmp.y = tmp.x * Screen.height / Screen.width;
        rect.sizeDelta = tmp;
        screenShotImg.texture = screenShot;
        uploadedImageUrl = null;
        downObj.transform.GetChild(0).gameObject.SetActive(false);
        downObj.SetActive(!FacebookHelper.Instance.IsLoggedIn);
        if (!FacebookHelper.Instance.IsLoggedIn)
        {
            Tracker.Instance.StartFbLogin(SocialTrackSource.RoomCompletePanel, FBLoginTrackAction.ShowEntry);
            downObj.GetComponent<CanvasGroupFade>().FadeInAnim();
        }
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        GetComponent<Animator>().SetTrigger("Hide");
        if (!FacebookHelper.Instance.IsLoggedIn)
        {
            downObj.GetComponent<CanvasGroupFade>().FadeOutAnim();
        }
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        screenShotImg.texture = null;
        Destroy(screenShot);
        screenShot = null;
        _screenshot = null;
        EventManager.ExecuteEvent(ROOM_COMPELETE_BOX_COLOSED);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
            return false;
        OnClose();
        return true;
    }

    /// <summary>
    /// The login click is tracked before the network and screenshot checks, so it is recorded even
    /// when sharing stops there. When the player is logged out, a login listener is bound and the
    /// upload continues in OnLogin.
    /// </summary>
    public void OnShare()
    {
        if (!FacebookHelper.Instance.IsLoggedIn)
        {
            Tracker.Instance.StartFbLogin(SocialTrackSource.RoomCompletePanel, FBLoginTrackAction.ClickEntry);
        }

        if (!Singleton<NetworkStatus>.Instance.IsConnectivityWithFailedNotice()) return;
        if (_screenshot == null) return;
        Tracker.Instance.Share(SocialTrackSource.RoomCompletePanel, ShareAction.ShowEntry);
        if (!FacebookHelper.Instance.IsLoggedIn)
        {
            ModelBinder.BindProp(ModelPropKey.FacebookLoginLogout.ToString(), OnLogin);
            FacebookHelper.Instance.LogIn(SocialTrackSource.RoomCompletePanel, false);
        }
        else
        {
            UploadImage();
        }
    }
    /// <summary>
    /// Unbinds on the first login-state change, so a failed login requires another tap on share.
    /// The upload is skipped if the panel is no longer active.
    /// </summary>
    private void OnLogin(object changeValue)
    {
        ModelBinder.UnbindProp(ModelPropKey.FacebookLoginLogout.ToString(), OnLogin);
        if (!isActiveAndEnabled) return;
        if (FacebookHelper.Instance.IsLoggedIn)
        {
            UploadImage();
        }
    }

    /// <summary>
    /// The caption stays empty without an area name. Otherwise [room] is replaced in both localized
    /// strings, which are joined with a space. A non-empty URL closes the panel; an empty one shows
    /// the failure alert and leaves the panel open.
    /// </summary>
    private void UploadImage()
    {
        string title = string.Empty;
        if (!string.IsNullOrEmpty(_areaName))
        {
            string homeStyle = LangConfig.Current.GetLangByKey("FB.share.areaComplete.Title").Replace("[room]", _areaName);
            string message = LangConfig.Current.GetLangByKey("FB.share.areaComplete.Description").Replace("[room]", _areaName);
            title = homeStyle + " " + message;
        }

        FacebookHelper.Instance.UpLoadImage(_screenshot, SocialTrackSource.RoomCompletePanel, title, delegate(string url)
        {
            uploadedImageUrl = url;
            if (!string.IsNullOrEmpty(uploadedImageUrl))
            {
                Tracker.Instance.Share(SocialTrackSource.RoomCompletePanel, ShareAction.ShareSucc);
                OnClose();
            }
            else
            {
                AlertInfo info = new AlertInfo();
                info.content = LangConfig.Current.GetLangByKey("notice.fb.connectFailed");
                PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_FBFailed, info, AlertType.Close);
            }
            
        });
    }

    public void OnClose()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        PopupPanelManager.Current.HideRoomCompeleteBox(this);
    }

    public IEnumerator TakeScreenShot()
    {
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 0);
        Camera cam = Camera.main;
        cam.targetTexture = rt;
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
      
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();
        if (cam != null && cam.targetTexture == rt) cam.targetTexture = null;
        Destroy(rt);
        Destroy(tex);
        _screenshot = tex.EncodeToPNG();
    }

    //noneui截图方法
    public IEnumerator CaptureScreenAtPosRoutine()
    {
        //关闭共享按钮
        RenderTexture rtFull = RenderTexture.GetTemporary(Screen.width, Screen.height);
        // Renders the main camera into a temporary render texture. Share, close and the login
        // prompt are hidden for the captured frame, then close and, when the player is logged out,
        // the prompt are shown again. The pixels are JPG-encoded into _screenshot, and the
        // previous render targets are restored.
        rtFull.isPowerOfTwo = false;
        //将指定相机拍摄的内容绘制到目标贴图
        Camera _camera = Camera.main;
        _camera.targetTexture = rtFull;
        share.SetActive(false);
        close.SetActive(false);
        downObj.SetActive(false);
        yield return new WaitForEndOfFrame();
        share.SetActive(false);
        close.SetActive(true);
        if (!FacebookHelper.Instance.IsLoggedIn)
        {
            downObj.SetActive(true);
        }
        RenderTexture currentActiveRT = RenderTexture.active;
        RenderTexture.active = rtFull;
        Texture2D regionTex = new Texture2D(rtFull.width, rtFull.height, TextureFormat.RGB24, false);
        regionTex.ReadPixels(new Rect(0, 0, regionTex.width, regionTex.height), 0, 0);
        regionTex.Apply();
        _screenshot = regionTex.EncodeToJPG();
        RenderTexture.active = currentActiveRT;
        _camera.targetTexture = null;
        RenderTexture.ReleaseTemporary(rtFull);
        DestroyImmediate(regionTex);
    }

    /// <summary>
    /// Escape closes the panel only when the connecting overlay is hidden and no show or hide
    /// animation is running.
    /// </summary>
    private void Update()
    {
        //如果加载动效有显示那么忽略按键事件
        if (ConnectingServerCanvas.instance.IsShowing) return;
        if (IsShowingOrHiding()) return;

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnClose();
        }
    }
}
