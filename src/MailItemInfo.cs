/*
 * Shows one mail in the mailbox list and forwards its buttons to MailManager. Awake wires the
 * buttons once, Init fills every view from the MailData it keeps, and the click handlers pass that
 * mail's ID on. Before Init, the handlers do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

/// <summary>
/// One row of the mailbox: sender head, title, how long ago it came, its reward, and the buttons
/// to take it (which opens the letter for mails with a body) or to refuse a request.
/// </summary>
public class MailItemInfo : MonoBehaviour
{
    public HeadIcon headIcon;
    public Text titleText;
    public Text timeText;
    public Image awardIcon;
    public Text awardNum;
    public GameObject newMark;
    public Button acceptButton;
    public Button refuseButton;

    private MailData _data;

    void Awake()
    {
        if (acceptButton != null)
        {
            acceptButton.onClick.AddListener(OnAccept);
        }
        if (refuseButton != null)
        {
            refuseButton.onClick.AddListener(OnRefuse);
        }
    }

    public MailData Data
    {
        get { return _data; }
    }

    public void Init(MailData data)
    {
        // Kept so the button handlers act on the mail shown now; calling Init again rebinds the
        // row to another mail.
        _data = data;
        if (headIcon != null)
        {
            headIcon.SetFaceBookId(data.FromFbId, Tracker.GetFacebookPicLocation.None, data.AvatarId);
        }
        if (titleText != null)
        {
            titleText.text = data.title;
        }
        if (timeText != null)
        {
            // Seconds since the mail was sent; a send time ahead of the local clock would give a
            // negative number, so it is clamped to 0.
            int seconds = (int)TimeUtil.GetUTCTimestamp() - data.SendTime;
            timeText.text = StringUtil.FormatTime(Mathf.Max(0, seconds));
        }
        SystemAwardItem award = data.systemAwardItem;
        if (awardIcon != null)
        {
            // A mail without a reward hides the icon and number rather than leaving those of a
            // mail shown earlier.
            awardIcon.gameObject.SetActive(award != null);
            if (award != null)
            {
                awardIcon.sprite = AssetUtility.CreateSystemItem(award.type, award.subType);
            }
        }
        if (awardNum != null)
        {
            awardNum.gameObject.SetActive(award != null);
            if (award != null)
            {
                awardNum.text = award.numToString();
            }
        }
        if (newMark != null)
        {
            newMark.SetActive(data.IsNew);
        }
        if (refuseButton != null)
        {
            // Only friend requests and life requests can be refused; other mails show just the
            // accept button.
            refuseButton.gameObject.SetActive(data.mailType == MailData.EMailType.FriendRequest || data.mailType == MailData.EMailType.AskForLive);
        }
    }

    public void OnAccept()
    {
        if (_data != null)
        {
            MailManager.current.Accept(_data.ID);
        }
    }

    public void OnRefuse()
    {
        if (_data != null)
        {
            MailManager.current.Refuse(_data.ID);
        }
    }
}
