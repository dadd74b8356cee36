/*
 * Shows a user's head image: the avatar placeholder first, and the downloaded picture once it is
 * available. SetFaceBookId stores the id and location; later picture changes, received through
 * ModelBinder, update the image only for that same id. Awake and OnDestroy register and unregister
 * the listeners in pairs.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// 頭像。
/// </summary>
public class HeadIcon : MonoBehaviour
{
    [SerializeField]
    private Image _iconImgFaceBook;

    [SerializeField]
    private Image _iconImgFaceBookEmpty;

    [SerializeField]
    private Image _iconImgMM;

    private string facebookId;

    public Text _fbIdText;

    private Tracker.GetFacebookPicLocation _facebookLocation;

    private void Awake()
    {
        facebookId = string.Empty;
        // The Picture property listener calls FaceBookIconDownloaded with the changed id.
        ModelBinder.BindProp(ModelPropKey.Picture.ToString(), new ModelBinder.PropChangedListener(FaceBookIconDownloaded));
        EventManager.RegisterEvent(UserModel.FACEBOOK_TAG_CHANGED, new System.Action(FaceBookTagChanged));
    }

    private void OnDestroy()
    {
        // New delegates work for removal here because delegates compare equal when they share a
        // target and a method.
        ModelBinder.UnbindProp(ModelPropKey.Picture.ToString(), new ModelBinder.PropChangedListener(FaceBookIconDownloaded));
        EventManager.UnregisterEvent(UserModel.FACEBOOK_TAG_CHANGED, new System.Action(FaceBookTagChanged));
    }

    /// <summary>
    /// 頭像を設定。
    /// </summary>
    public void SetFaceBookId(string facebookId, Tracker.GetFacebookPicLocation location, int avataId = 0)
    {
        if (_fbIdText != null)
        {
            _fbIdText.text = facebookId;
        }

        this.facebookId = facebookId;

        // Ids outside 1 to AVATAR_COUNT become 0, so for example -2 loads "Avata0".
        if (avataId <= 0 || avataId > GameConfig.AVATAR_COUNT)
        {
            avataId = 0;
        }

        _iconImgFaceBookEmpty.sprite = AssetUtility.CreateIconImage("Avata" + avataId, string.Empty);
        // Both fallback images use the same avatar sprite.
        _iconImgMM.sprite = _iconImgFaceBookEmpty.sprite;
        _facebookLocation = location;

        Sprite picture = Singleton<GameManager>.Instance.User.GetPicture(facebookId, location);
        // With no picture yet, the avatar placeholder shows, and FaceBookIconDownloaded swaps in
        // the picture once it arrives. The third image is always hidden here.
        if (picture == null)
        {
            _iconImgFaceBook.gameObject.SetActive(false);
            _iconImgFaceBookEmpty.gameObject.SetActive(true);
            _iconImgMM.gameObject.SetActive(false);
        }
        else
        {
            _iconImgFaceBook.gameObject.SetActive(true);
            _iconImgFaceBookEmpty.gameObject.SetActive(false);
            _iconImgMM.gameObject.SetActive(false);
            UpdateHeadImage(picture);
        }
    }

    private void UpdateHeadImage(Sprite newImage)
    {
        _iconImgFaceBook.sprite = newImage;
    }

    private void FaceBookIconDownloaded(object changeValue)
    {
        // Changes are ignored before an id is set or while this object is inactive.
        if (string.IsNullOrEmpty(facebookId) || !gameObject.activeSelf)
        {
            return;
        }

        // The changed value is cast to a string and compared with the stored id, so only a
        // matching picture is applied.
        string changedId = (string)changeValue;
        if (changedId == facebookId)
        {
            Sprite picture = Singleton<GameManager>.Instance.User.GetPicture(facebookId, _facebookLocation);
            _iconImgFaceBookEmpty.gameObject.SetActive(false);
            _iconImgFaceBook.gameObject.SetActive(true);
            UpdateHeadImage(picture);
        }
    }

    private void FaceBookTagChanged()
    {
    }
}
