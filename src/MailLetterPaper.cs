/*
 * Shows one mail as a letter popup. Init takes a MailData and patches its photo URLs from config
 * when MailManager lists the mail ID as changed. It then fills the reward badge and button text,
 * splits the content into salutation, body and signature, picks a stamp, and starts the
 * DownLoadPhoto coroutine. That coroutine loads each URL from the web or from local resources into
 * one photo slot or several. OnClaim hands the mail to MailManager, tracks it, and then hides the
 * panel; for a diamond reward it hides only after the fly animation ends.
 */
using System.Collections;
using I2.Loc;
using QuabeRex;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MailLetterPaper : PopupPanel
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it refers to the most recently awakened panel
    /// until that panel is destroyed.
    /// </summary>
    public static MailLetterPaper current;

    public GameObject reward;
    public Transform[] photoParent;
    public RawImage[] photo;
    public RawImage singlePhoto;


    [SerializeField]
    private GameObject _singlePhotoObj,_doublePhotoObj;
    [SerializeField]
    private Text _noPhotoText;

    private MailData _mailData;
    private FlyProp flyProp;
    [SerializeField]
    private Text _salutationText;
    [SerializeField]
    private Shadow _salutationTextShadow;
    [SerializeField]
    public Text Text_Content;
    [SerializeField]
    private Text _signatureText;
    [SerializeField]
    private GameObject _MTMailLetterStamp;
    [SerializeField]
    private GameObject _localMailLetterStamp;
    [SerializeField]
    private Text _claimBtnText;

    /// <summary>
    /// True only while a diamond reward is flying; OnClaim returns early meanwhile, so a second tap
    /// cannot claim the same mail again before the panel hides.
    /// </summary>
    private bool _goldIsFlying = false;

    protected override void Awake()
    {
        base.Awake();
        current = this;

        // Photo slots start hidden; DownLoadPhoto shows only the slots whose image actually
        // loaded.
        for (int i = 0; i < photoParent.Length; ++i)
        {
            photoParent[i].gameObject.SetActive(false);
        }

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        current = null;
    }

    protected override void OnShowEffectStart()
    {
        MailManager.current.OnMailPaperShowFinish();
        base.OnShowEffectStart();
    }

    /// <summary>
    /// 对邮件数据初始化
    /// </summary>
    /// <param name="mailData"></param>
    public void Init(MailData mailData)
    {
        _mailData = mailData;

        // Replaces entries of the mail's urlList in place, so the coroutine started at the end of
        // Init reads the corrected URLs.
        RefixMailUrl(ref _mailData);

        SystemAwardItem item = _mailData.systemAwardItem;


        if (item != null)
        {
            var icon = reward.transform.Find("Image").GetComponent<Image>();
            icon.sprite = AssetUtility.CreateSystemItem(item.type, item.subType);
            icon.SetNativeSize();
            Text rewardcoin = reward.GetComponentInChildren<Text>();

            rewardcoin.text = item.numToString();

            rewardcoin.resizeTextForBestFit = true;
            // The FlyProp added here is what OnClaim animates; with no reward it stays null and
            // OnClaim just hides the panel.
            flyProp = icon.gameObject.AddComponent<FlyProp>();
            flyProp.item = item;
            flyProp.labelCoinReward = rewardcoin;

            RectTransform rw = reward.transform.GetComponent<RectTransform>();

            float iconPreferedTextPadding = rewardcoin.GetComponent<RectTransform>().anchoredPosition.x;
            UITextAutoUpdateArabic titleCompo = rewardcoin.GetComponent<UITextAutoUpdateArabic>();
            if (titleCompo != null)
            {
                titleCompo.UpdateForArabic();
            }
            // The badge grows to fit the amount text but never shrinks below its current width
            // before the 30 is subtracted, e.g. width 200, padding 40, text 150 gives max(200, 60
            // + 150) - 30 = 180.
            float width = Mathf.Max(rw.sizeDelta.x ,
                iconPreferedTextPadding * 1.5f + rewardcoin.preferredWidth) - 30;
            rw.sizeDelta = new Vector2(width, rw.sizeDelta.y);
            _claimBtnText.text = LangConfig.Current.GetLangByKey("claimbutton");
        }
        else
        {
            reward.gameObject.SetActive(false);
            _claimBtnText.text = LangConfig.Current.GetLangByKey("common.ok");
        }

        // The content is split on '|' as salutation|body|signature, e.g. "Dear|Hello|Team"; a
        // single part becomes the body with salutation and signature blanked, and any other part
        // count leaves all three texts unchanged.
        string[] mailTitle = _mailData.content.Split('|');

        if (mailTitle.Length == 1)
        {
            Text_Content.text = mailTitle[0];
            _signatureText.text = string.Empty;
            _salutationText.text = string.Empty;
        }

        else if (mailTitle.Length == 3)
        {
            Text_Content.text = mailTitle[1];
            _signatureText.text = mailTitle[2];
            _salutationText.text = mailTitle[0];

            // Important messages get an orange salutation and shadow, others grey; channels are
            // 0–255 values divided by 255.
            if (_mailData.mailType == MailData.EMailType.ImportantMesage)
            {
                _salutationText.color = new Color(249.0f / 255.0f, 120.0f / 255.0f, 26.0f / 255.0f, 255.0f / 255.0f);
                _salutationTextShadow.effectColor = new Color(249.0f / 255.0f, 120.0f / 255.0f, 26.0f / 255.0f, 255.0f / 255.0f);
            }

            else
            {
                _salutationText.color = new Color(131.0f / 255.0f, 128.0f / 255.0f, 118.0f / 255.0f, 255.0f / 255.0f);
                _salutationTextShadow.effectColor = new Color(131.0f / 255.0f, 128.0f / 255.0f, 118.0f / 255.0f, 255.0f / 255.0f);
            }
        }

        // The Arabic updates run before the preferred heights below are read, so the sizes are
        // measured after them.
        UITextAutoUpdateArabic titleCom = Text_Content.GetComponent<UITextAutoUpdateArabic>();
        if (titleCom != null)
        {
            titleCom.UpdateForArabic();
        }

        UITextAutoUpdateArabic titleCom1 = _signatureText.GetComponent<UITextAutoUpdateArabic>();
        if (titleCom1 != null)
        {
            titleCom1.UpdateForArabic();
        }

        // The body box is made tall enough for its own text plus one signature height, e.g. 120 +
        // 30 = 150.
        RectTransform rw1 = Text_Content.transform.GetComponent<RectTransform>();
        // 设置文本长度，让纯文本TEXT子节点的widht=preferwidth，heigth=textpreferheight+1行文字高
        rw1.sizeDelta = new Vector2(rw1.sizeDelta.x, Text_Content.preferredHeight + _signatureText.preferredHeight);
        RectTransform rw2 = _signatureText.transform.GetComponent<RectTransform>();
        // 设置文本长度，让纯文本TEXT子节点的widht=preferwidth，heigth=textpreferheight+1行文字高
        rw2.sizeDelta = new Vector2(rw2.sizeDelta.x, _signatureText.preferredHeight);

        // 设置样式（也付值图片显示）
        if (_mailData.IsLocalMail)
        {
            // Exactly one of the two stamps is active: the local stamp for local mails, the other
            // stamp for the rest.
            _localMailLetterStamp.SetActive(true);
            _MTMailLetterStamp.SetActive(false);
        }
        else
        {
            _localMailLetterStamp.SetActive(false);
            _MTMailLetterStamp.SetActive(true);
        }

        // Photos load asynchronously, so the letter is already filled in while images arrive.
        StartCoroutine(DownLoadPhoto(mailData));

    }

    // 对已有的老mail图片修正
    private void RefixMailUrl(ref MailData mail)
    {
        // Only mails whose ID is listed in PhotoUrlChangedMails are patched, using a fresh copy
        // built from config.
        if (mail == null)
        {
            return ;
        }

        if (!MailManager.PhotoUrlChangedMails.Contains(mail.ID))
        {
            return ;
        }

        MailData newMail = MailData.CreateMailFromConfig(mail.ID);
        // URLs are copied index by index up to the shorter list, e.g. 3 old and 2 new URLs replace
        // the first two and keep the third.
        int correctCount = Mathf.Min(mail.urlList.Length, newMail.urlList.Length);

        for (int i = 0; i < correctCount; i++)
        {
            mail.urlList[i] = newMail.urlList[i];
        }
    }


    public void OnClaim()
    {
        if (_goldIsFlying)
        {
            return ;
        }
        // The claim and the tracking event with action "2" happen before any animation, so hiding
        // the panel early never skips the claim.
        MailManager.current.Claim(_mailData);

        Tracker.Instance.TrackMailLetterPaperPanel(_mailData.mailType.ToString(), _mailData.ID, "2");

        if (flyProp != null)
        {
            // 金币飞行需要单独处理
            if (flyProp.item.type != SysteItemType.Diamond)
            {
                flyProp.Fly();
                MailManager.current.HideMailLetterPaper();
            }
            else
            {
                _goldIsFlying = true;
                flyProp.Fly(() => { _goldIsFlying = false; MailManager.current.HideMailLetterPaper(); }, null);
            }
        }
        else
        {
            MailManager.current.HideMailLetterPaper();
        }

    }



    private IEnumerator DownLoadPhoto(MailData mailData)
    {
        string[] urls = mailData.urlList;
        // Null, empty, or a single empty string all count as no photo: both photo groups are
        // hidden and only the no-photo text shows.
        if (urls == null || (urls.Length == 0 || (urls.Length == 1 && urls[0] == string.Empty)))
        {
            _doublePhotoObj.SetActive(false);
            _singlePhotoObj.SetActive(false);
            _noPhotoText.gameObject.SetActive(true);
            yield break;
        }

        // One URL uses the standalone singlePhoto; two or more use the photo and photoParent
        // arrays by index.
        bool isSinglePhoto = urls.Length == 1;

        if (isSinglePhoto)
        {
            _doublePhotoObj.SetActive(false);
            _singlePhotoObj.SetActive(true);
            _noPhotoText.gameObject.SetActive(true);
            singlePhoto.gameObject.SetActive(false);
            
        }
        else
        {
            _doublePhotoObj.SetActive(true);
            _singlePhotoObj.SetActive(false);
            _noPhotoText.gameObject.SetActive(true);

            for (int i = 0; i < urls.Length && i < photoParent.Length; ++i)
            {
                photoParent[i].gameObject.SetActive(false);
            }
        }

        // Images load one after another, each awaited before the next; URLs beyond the shorter of
        // the two slot arrays are ignored, e.g. 3 URLs with 2 slots loads only two.
        for (int i = 0; i < urls.Length; ++i)
        {
            if (i >= photo.Length || i >= photoParent.Length) break;

            string url = urls[i];
            url = url.Trim();
            // URLs starting with "http" in any letter case are downloaded; anything else is
            // treated as a local resource name. A download error leaves the slot hidden.
            if (url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                WWW www = new WWW(url);

                yield return www;

                if (string.IsNullOrEmpty(www.error))
                {
                    if (isSinglePhoto)
                    {
                        singlePhoto.texture = www.texture;
                        singlePhoto.gameObject.SetActive(true);
                    }
                    else
                    {
                        photo[i].texture = www.texture;
                        photoParent[i].gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                ResourceRequest rr = AssetUtility.CreateLocalMailPhoto(url);
                yield return rr;

                Texture tex = null;
                // A missing asset, or one that is not a Texture, leaves the slot hidden.
                if (rr.isDone)
                {
                    tex = rr.asset as Texture;
                }
                if (tex != null)
                {
                    if (isSinglePhoto)
                    {
                        singlePhoto.texture = tex;
                        singlePhoto.gameObject.SetActive(true);
                    }
                    else
                    {
                        photo[i].texture = tex;
                        photoParent[i].gameObject.SetActive(true);    
                    }
                }
            }
            
        }
    }
}
