/*
 * Displays one system award: an icon, a count text and, when the award's sub type matches a skin
 * in SkinConfig, a skin info block with editor icon, name and area. UpdateView stores the award
 * and refreshes these parts in turn. For skin awards the icon is doubled in size and the Spine
 * background effect plays its intro before a looping idle; HideBgEffect later plays its out
 * animation. The skin info block can be moved under the content transform or back under this
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;
using Spine.Unity;

public class SystemAwardItemView : MonoBehaviour
{
    [SerializeField]
    private Text _awardBottomText;

    [SerializeField]
    private Image _awardImage;

    [SerializeField]
    private GameObject _skinInfoRootView;
    /// <summary>
    /// Local position of the skin info block, recorded at the start of each UpdateView before
    /// anything else changes.
    /// </summary>
    private Vector3 _skinInfoRootViewInitPos;
    [SerializeField]
    private Image _skinInfoEditerImage;
    [SerializeField]
    private Text _skinInfoNameText;
    [SerializeField]
    private Text _skinInfoLocationText;
    [SerializeField]
    private Transform _content;

    [SerializeField]
    private SkeletonGraphic _skinBgEffect;

    public Transform content
    {
        get { return _content; }
    }

    private SystemAwardItem _awardItem;
    public SystemAwardItem AwardItem 
    { 
        get
        {
            return _awardItem;
        }
    }

    public Image AwardImage
    {
        get
        {
            return _awardImage;
        }
    }

    public void SetSkinRootParentToContent()
    {
        if (_skinInfoRootView == null)
        {
            return;
        }

        // Moves the skin block under the content transform, so it follows any movement of the
        // content.
        _skinInfoRootView.transform.SetParent(_content);
    }
    public void SetSkinRootParentOutContent()
    {
        if (_skinInfoRootView == null)
        {
            return;
        }

        // Returns the skin block to this object, so it no longer follows the content.
        _skinInfoRootView.transform.SetParent(transform);
    }

    public void HideBgEffect()
    {
        // Requires _skinBgEffect to be assigned; the out animation replaces whatever is playing on
        // track 0.
        _skinBgEffect.AnimationState.SetAnimation(0, "out", false);
    }

    public virtual void UpdateView(SystemAwardItem awardItem)
    {
      
         if (_skinInfoRootView != null)
        {
            // Taken on every call, so the recorded position is wherever the block sits at that
            // moment.
            _skinInfoRootViewInitPos = _skinInfoRootView.transform.localPosition;
        }
   
      
        // Stored before the update steps, which all read this field.
        _awardItem = awardItem;

        UpdateAwardIcon();
        UpdateAwardText();

        UpdateSkinInfo();
    }

    public virtual void HideAnim()
    {
        gameObject.SetActive(false);
    }

    private void UpdateAwardIcon()
    {
        if (_awardImage == null)
        {
            return;
        }

        // Sets the sprite for the award's type and sub type at the sprite's native size.
        ImageUtil.SetImageWithSpriteNativeSize(_awardImage, AssetUtility.CreateSystemItem(_awardItem.type, _awardItem.subType));

        // 只有皮肤添加了特效。所以，皮肤需要额外处理一下。
        if (_awardItem.type == SysteItemType.Skin)
        {
            _awardImage.transform.localScale = Vector3.one * 2f;
            // if not has skin bg effect, don't play effect;
            if(_skinBgEffect != null)
            {
                _skinBgEffect.AnimationState.SetAnimation(0, "in", false);
                // The intro plays once, then still_2 is queued to loop after it.
                _skinBgEffect.AnimationState.AddAnimation(0, "still_2", true, 0f);
            }
        }
        else
        {
            _awardImage.transform.localScale = Vector3.one;
            if(_skinBgEffect != null)
            {
                // Non-skin awards only queue one still_1 pass on the effect.
                _skinBgEffect.AnimationState.AddAnimation(0, "still_1", false, 0f);
            }
        }
    }

    private void UpdateAwardText()
    {
        if(_awardBottomText == null)
        {
            return;
        }

        // The count text comes from the award's own numToString.
        _awardBottomText.text = _awardItem.numToString();
    }

    private void UpdateSkinInfo()
    {
        if(_skinInfoRootView == null)
        {
            return;
        }
        // The sub type, as a string, is the skin key. With no matching skin the block is hidden,
        // which removes it for non-skin awards.
        SkinInfoItem skinInfo = SkinConfig.Current.GetItem(_awardItem.subType.ToString());
        if (skinInfo == null)
        {
            _skinInfoRootView.SetActive(false);
            return;
        }
        _skinInfoRootView.SetActive(true);

        // Plays the block's entry effect if the block carries one.
        UIElementEffect elementEffect = _skinInfoRootView.GetComponent<UIElementEffect>();
        if (elementEffect != null)
        {
            elementEffect.ShowAnim();
        }
    
        if (_skinInfoEditerImage != null)
        {
            _skinInfoEditerImage.sprite = AssetUtility.CreateEditorViewIcon(skinInfo.editorIcon);
        }
        if(_skinInfoNameText != null)
        {
            // The name is the localized text under skin.name. followed by the skin key.
            _skinInfoNameText.text = LangConfig.Current.GetLangByKey("skin.name." + skinInfo.GetKey());
        }
        if(_skinInfoLocationText != null)
        {
            _skinInfoLocationText.text = AreaItem.GetAreaName(skinInfo.location);
        }
    }
}
