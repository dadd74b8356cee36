/*
 * Keeps the player's mailbox as one list of mail entries, ordered newest send time first. Entries
 * come from server replies, from config mails created locally, from finished tasks and from saved
 * JSON. Every insert and removal goes through InsertMail or RemoveMail, which copy the change into
 * the mailbox panel when one exists, recheck its accept-all state and raise MailUpdateEvent.
 * Accepting mail gathers the award items, grants them to the user, raises MAIL_ACCEPT_EVENT,
 * removes the mails and replies to the server for non-local ones. The server callbacks compare
 * full or incremental lists against the local box using the questAll flag that RequestMailList
 * sets. Saving writes only local mails plus the read-id list and the counters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using QuabeRex.Utils;
using UnityEngine;

public class MailManager
{
    #region 单例

    /// <summary>
    /// Single shared instance, created on first read of current; the constructor is private, so
    /// that getter is the only way to get one.
    /// </summary>
    static private MailManager _current;
    /// <summary>
    /// Runs once, when current first builds the instance. It creates the empty list and counter map
    /// and subscribes HandleTaskFinished to the task-finished event, so one subscription exists for
    /// the life of the instance.
    /// </summary>
    private MailManager()
    {
        MailDatas= new List<MailData>();
        MailGotNum = new Dictionary<string, int>();
        QuabeRex.EventManager.RegisterEvent<string>(TaskInfo.FinishTaskEvent, HandleTaskFinished);
    }
    static public MailManager current
    {
        get
        {
            if (_current == null)
            {
                _current = new MailManager();
            }
            return _current;
        }
    }

    #endregion

    //已显示过的弹幕邮件ids,每次打开游戏刷新/
    public List<string> hasShowImportantMsgs;
    /// <summary>
    /// Maps an important-message id to how many times CheckImportantMsg has picked it. Ids that
    /// reach 2 are never picked again. The map is saved under "ImportantMsgShowNum" and stays null
    /// until loaded or first needed.
    /// </summary>
    private Dictionary<string, int> _importantMsgShowNum;

    //条件达成前后，弹幕邮件表中的ids可能会发生变化，这边会清理掉已移除的
    //hasMsgShowNum中重复弹出的次数检查等

    public bool canShowMsg = true;

    #region 事件消息
    public const string MailUpdateEvent = "MailUpdateEvent";
    public const string MailBoxOpenEvent = "MailBoxOpenEvent";
    #endregion

    /// <summary>
    /// UTC timestamp from TimeUtil cast to int. It is stored as the box-open time and subtracted
    /// from receiveTime to give how long a mail waited before it was handled.
    /// </summary>
    private int localTime
    {
        get
        {
            return (int)QuabeRex.Utils.TimeUtil.GetUTCTimestamp(true);
        }
    }

    /// <summary>
    /// Reads MailBoxUI.current, so this is true only while a panel instance exists; every call that
    /// copies a change into the panel is guarded by it.
    /// </summary>
    private bool MailBoxIsShow
    {
        get
        {
            return mailBoxUI != null;
        }
    }

    /// <summary>
    /// Same check for the letter-paper panel through MailLetterPaper.current.
    /// </summary>
    private bool MailPaperIsShow
    {
        get
        {
            return mailLetterPaper != null;
        }
    }

    /// <summary>
    /// Largest SendTime seen among non-local mails, starting at 0. It is sent as the lower bound
    /// for incremental fetches. Local mails never move it.
    /// </summary>
    private int lastServerMailTime;

    /// <summary>
    /// Kept in descending SendTime order by InsertMail, so an index returned by an insert is also
    /// the row index passed to the panel.
    /// </summary>
    private List<MailData> MailDatas;
    /// <summary>
    /// Per config mail id, how many times AddLocalMail has delivered it; compared against the
    /// config's maxNum to cap repeats.
    /// </summary>
    private Dictionary<string,int> MailGotNum;

    /// <summary>
    /// Ids of server mails already opened. UpdateHasMailIDList rebuilds it, and the fetch callbacks
    /// use it to mark re-fetched mails as not new.
    /// </summary>
    private List<String> _hasReadMailIds;

    /// <summary>
    /// Set when the box opens and read by IsNewDay; it is 0 after Clear.
    /// </summary>
    private int _lastOpenMailBoxTime;
    public int MailCount
    {
        get
        {
            return MailDatas.Count;
        }
    }

    /// <summary>
    /// Stores the open time before raising MailBoxOpenEvent, so listeners that call IsNewDay see
    /// the new value.
    /// </summary>
    public void UpdateLastOpenMailBoxTime()
    {
        _lastOpenMailBoxTime = localTime;
        QuabeRex.EventManager.ExecuteEvent(MailBoxOpenEvent);
    }

    public bool IsNewDay()
    {
        return TimeManager.IsCrossDayLocal(_lastOpenMailBoxTime,false);
    }

    /// <summary>
    /// Version for which the update mail was last dealt with. CheckVersionUpdate compares it with
    /// CommonConfig.GameVersion, and it is saved as "mailGameUpdate".
    /// </summary>
    public string GameVersion;

    private MailBoxUI mailBoxUI
    {
        get
        {
            return MailBoxUI.current;
        }
    }

    private MailLetterPaper mailLetterPaper {
        get {
            return MailLetterPaper.current;
        }
    }

    #region API
    /// <summary>
    /// Linear scan by ID; an empty or null list gives false.
    /// </summary>
    public bool HasMail(string id)
    {
        if (MailDatas == null || MailDatas.Count == 0)
        {
            return false;
        }
        foreach (var mailData in MailDatas)
        {
            if (mailData.ID == id)
            {
                return true;
            }

        }
        return false;
    }

    /// <summary>
    /// An id that was never delivered gives 0.
    /// </summary>
    public int HasGotMailNum(string id)
    {
        if (MailGotNum == null || !MailGotNum.ContainsKey(id))
        {
            return 0;
        }
        return MailGotNum[id];
    }

    /// <summary>
    /// The first delivery of an id adds the entry at 1, and later deliveries increment it.
    /// </summary>
    public void AddGotMailNum(string id)
    {
        if (MailGotNum == null)
        {
            MailGotNum = new Dictionary<string, int>();
        }
        if (MailGotNum.ContainsKey(id))
        {
            MailGotNum[id]++;
        }
        else
        {
            MailGotNum.Add(id,1);
        }
    }

    /// <summary>
    /// Scans from the end and returns the first match it finds, or null when the id is absent.
    /// </summary>
    public MailData GetMailData(string mailId)
    {
        for (int index = MailDatas.Count - 1; index >= 0; index--)
        {
            MailData md = MailDatas[index];
            if (md.ID == mailId)
            {
                return md;
            }
        }
        return null;
    }

    /// <summary>
    /// Builds a new list for a tab and keeps the box order, newest first. FriendRequest also takes
    /// BestFriendNotify, and Other takes both MtMail and LocalMail. An unknown tab gives an empty
    /// list.
    /// </summary>
    public List<MailData> GetMailListByType(MailBoxUI.TabType type)
    {
        List<MailData> dataList = new List<MailData>();
        for (int i = 0; i < MailDatas.Count; i++)
        {
            switch (type)
            {
                case MailBoxUI.TabType.All:
                    dataList.Add(MailDatas[i]);
                    break;
                case MailBoxUI.TabType.Gift:
                    if (MailDatas[i].mailType == MailData.EMailType.ReceiveLive)
                    {
                        dataList.Add(MailDatas[i]);
                    }
                    break;
                case MailBoxUI.TabType.GiftRequest:
                    if (MailDatas[i].mailType == MailData.EMailType.AskForLive)
                    {
                        dataList.Add(MailDatas[i]);
                    }
                    break;
                case MailBoxUI.TabType.FriendRequest:
                    if (MailDatas[i].mailType == MailData.EMailType.FriendRequest || MailDatas[i].mailType == MailData.EMailType.BestFriendNotify)
                    {
                        dataList.Add(MailDatas[i]);
                    }
                    break;
                case MailBoxUI.TabType.Other:
                    if (MailDatas[i].mailType == MailData.EMailType.MtMail || MailDatas[i].mailType == MailData.EMailType.LocalMail)
                    {
                        dataList.Add(MailDatas[i]);
                    }
                    break;
                case MailBoxUI.TabType.ImportantMsg:
                    if (MailDatas[i].mailType == MailData.EMailType.ImportantMesage)
                    {
                        dataList.Add(MailDatas[i]);
                    }
                    break;
                default:
                    break;

            }
        }
        return dataList;
    }

    /// <summary>
    /// Ids for accept-all on the All tab: every AskForLive mail, plus ReceiveLive mails until
    /// acceptLive runs out, in box order. Example: acceptLive 2 with three gift mails takes the two
    /// newest gifts and leaves the oldest.
    /// </summary>
    public List<string> GetAcceptAll(int acceptLive)
    {
        List<string> dataList = new List<string>();
        foreach (var mail in MailDatas)
        {
            //索取体力请求不考虑体力
            if (mail.mailType == MailData.EMailType.AskForLive)
            {
                dataList.Add(mail.ID);
            }else if (acceptLive > 0 && mail.mailType == MailData.EMailType.ReceiveLive)
            {
                dataList.Add(mail.ID);
                acceptLive--;
            }
        }
        return dataList;
    }

    /// <summary>
    /// AcceptAll compares this count with the free energy room to decide whether to show the
    /// full-energy alert.
    /// </summary>
    public int GetAllGiftMailNum()
    {
        int num = 0;
        foreach (var mail in MailDatas)
        {
            if (mail.mailType == MailData.EMailType.ReceiveLive)
            {
                num++;
            }
        }
        return num;
    }
    
    public List<string> GetAcceptAllGiftRequest()
    {
        List<string> dataList = new List<string>();
        foreach (var mail in MailDatas)
        {
            if (mail.mailType == MailData.EMailType.AskForLive)
            {
                dataList.Add(mail.ID);
            }
        }
        return dataList;
    }

    /// <summary>
    /// Same gift cap as GetAcceptAll but ignores requests. Example: acceptLive 0 gives an empty
    /// list.
    /// </summary>
    public List<string> GetAcceptAllGift(int acceptLive)
    {
        List<string> dataList = new List<string>();
        foreach (var mail in MailDatas)
        {
            if (acceptLive > 0 && mail.mailType == MailData.EMailType.ReceiveLive)
            {
                dataList.Add(mail.ID);
                acceptLive--;
            }
        }
        return dataList;
    }
    #endregion

    #region 交互逻辑

    /// <summary>
    /// 如果questAll == true,会请求全量邮件 删除比本地多余的
    /// 否则请求最新邮件
    /// </summary>
    /// <param name="questAll"></param>
    private bool questAll;
    /// <summary>
    /// Both fetch callbacks read questAll, so it stays as set here until the next request. A full
    /// request passes -1; an incremental one passes lastServerMailTime. The important-message list
    /// is fetched in full either way.
    /// </summary>
    public void RequestMailList(bool questAll)
    {
        this.questAll = questAll;
        if (questAll)
            GameServerHelper.Instance.GetMailList(-1);
        else
            GameServerHelper.Instance.GetMailList(lastServerMailTime);
        
        RequestImportantMsgList();
    }

    /// <summary>
    /// 全量获取直播间跑马灯
    /// </summary>
    public void RequestImportantMsgList()
    {
        GameServerHelper.Instance.GetImportantMsgList();
    }
    
    /// <summary>
    /// 添加当个完全不会修改位置的本地邮件
    /// </summary>
    /// <param name="mailId"></param>
    public MailData AddLocalMail(string mailId)
    {
        // When the config sets maxNum above 0 and the id has already been delivered that often,
        // nothing is added and null is returned; maxNum 0 means no cap. Example: maxNum 1 with one
        // earlier delivery returns null. The counter goes up only after a mail is actually added.
        MailData md = MailData.CreateMailFromConfig(mailId);
        if (md != null && md.maxNum > 0)
        {
            int  hasGotNum = HasGotMailNum(mailId);
            if (hasGotNum >= md.maxNum)
            {
                return null;
            }
        }
        if (md != null)
        {
            AddMail(md);
            AddGotMailNum(mailId);
        }
        return md;
    }

    /// <summary>
    /// Inserts before the first mail with a strictly older SendTime, or appends when none is older,
    /// and returns the position. Example: times [50,30,10] and a new 30 land at index 2, after the
    /// existing 30, so equal times keep arrival order.
    /// </summary>
    private int InsertMail(MailData data)
    {
        if (MailDatas.Count == 0)
        {
            MailDatas.Add(data);
            return 0;
        }
        int index = 0;
        for (int i = 0; i <= MailDatas.Count; i++)
        {
            if (i == MailDatas.Count)
            {
                MailDatas.Add(data);
                index = i;
                break;
            }
            if (MailDatas[i].SendTime < data.SendTime)
            {
                MailDatas.Insert(i, data);
                index = i;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// Each mail is inserted and copied to the panel in turn, so every panel index matches the list
    /// at that moment; the accept-all recheck runs once at the end.
    /// </summary>
    private void InsertMail(IList<MailData> dataList)
    {
        foreach (var mail in dataList)
        {
            var insertIndex = InsertMail(mail);
            if (MailBoxIsShow)
            {
                mailBoxUI.InsertMail(insertIndex, mail);
            }
        }
        CheckAcceptAll();
    }

    /// <summary>
    /// A null mail is ignored. Only server mails can raise lastServerMailTime. The panel is updated
    /// only when shown, but the update event and received-mail tracking always happen.
    /// </summary>
    public void AddMail(MailData mailData)
    {
        if (mailData == null) return;
        int insertIndex = InsertMail(mailData);
        if (!mailData.IsLocalMail && mailData.SendTime > lastServerMailTime)
        {
            lastServerMailTime = mailData.SendTime;
        }
        if (MailBoxIsShow)
        {
            mailBoxUI.InsertMail(insertIndex, mailData);
            CheckAcceptAll();
        }
        NotifyUpdate();
        Tracker.Instance.TrackReceivedMail(mailData);
    }

    /// <summary>
    /// noTrack is true when restoring saved mails, so they are not tracked as received a second
    /// time. The panel and list are updated before lastServerMailTime moves.
    /// </summary>
    public void AddMails(IList<MailData> mailDatas, bool noTrack = false)
    {
        if (mailDatas == null || mailDatas.Count == 0)
        {
            return;
        }
        InsertMail(mailDatas);
        for (int i = 0; i < mailDatas.Count; i++)
        {
            if (!mailDatas[i].IsLocalMail && mailDatas[i].SendTime > lastServerMailTime)
            {
                lastServerMailTime = mailDatas[i].SendTime;
            }
        }
        NotifyUpdate();
        if (!noTrack)
        {
            Tracker.Instance.TrackReceivedMail(mailDatas);
        }
    }

    //因为超时/处理/好友上限等方式移除邮件
    public bool RemoveMail(string mailId,RemoveMailType type)
    {
        // Finds the last entry with this id; a missing id returns false with no tracking or event.
        // Tracking reads the entry, so it must run before RemoveAt. OverTime counts as expired;
        // other types are tracked as handled, with the type as an int and the seconds since
        // receiveTime.
        int index= -1;
        for (int i = MailDatas.Count - 1; i >= 0; i--)
        {
            if (MailDatas[i].ID == mailId)
            {
                index = i;
                break;
            }
        }
        if (index == -1)
        {
            return false;
        }
        if (type == RemoveMailType.OverTime)
        {
            Tracker.Instance.TrackPastMail(MailDatas[index]);
        }
        else
        {
            Tracker.Instance.TrackHandleMail(MailDatas[index], (int)type, localTime - MailDatas[index].receiveTime);
        }

        MailDatas.RemoveAt(index);
        if (MailBoxIsShow)
        {
            mailBoxUI.RemoveMail(mailId);
            CheckAcceptAll();                        
        }
        NotifyUpdate();
        return true;
    }

    /// <summary>
    /// Does nothing when the box is closed.
    /// </summary>
    public void SetActiveItem(string MailID)
    {
        if (MailBoxIsShow)
        {
           mailBoxUI.ScrollToItem(MailID); 
        }
    }

    /// <summary>
    /// Central guard for the panel's accept-all button state, called after every batch change.
    /// </summary>
    private void CheckAcceptAll()
    {
        if (MailBoxIsShow)
        {
            mailBoxUI.CheckAcceptAllState();
        }
    }
  
    /// <summary>
    /// Alert built from the "common.liveIsFull" text key and shown with only a close option.
    /// </summary>
    private void ShowFullEnergyAllert()
    {
        AlertInfo alertInfo = new AlertInfo();
        alertInfo.content = LangConfig.Current.GetLangByKey("common.liveIsFull");
        PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_EnergyFull,alertInfo,AlertType.Close);
    }
    #endregion

    /// <summary>
    /// The mail is marked read and the read-id list is rebuilt before any energy check, so even a
    /// blocked accept counts as read. When energy is full, a ReceiveLive mail, or a system-type
    /// mail whose award is energy, stops with an alert and stays in the box. Otherwise a mail with
    /// content opens the letter paper, and one without content is claimed at once.
    /// </summary>
    public void Accept(string id)
    {

        MailData md = GetMailData(id);
        if (md == null) return;
        UserModel user = GameManager.Instance.User;
        md.IsNew = false;
        UpdateHasMailIDList();

        if (user.EnergyStatus.IsFull)
        {
            if (md.mailType == MailData.EMailType.ReceiveLive)
            {
                ShowFullEnergyAllert();
                return;
            }
            
            if (md.mailType == MailData.EMailType.MtMail || 
                md.mailType == MailData.EMailType.LocalMail 
                || md.mailType == MailData.EMailType.ImportantMesage
                )
            {
                SystemAwardItem award = md.systemAwardItem;
                if (award != null)
                {
                    if (award.type == SysteItemType.Energy)
                    {
                        ShowFullEnergyAllert();
                        return;
                    }
                }
                
            }
            
           
        }
        
        if (md.HaveContent)
        {            
            ShowMailLetterPaper(md, false);
        }
        else
        {
            Claim(md);
        }
    }

    /// <summary>
    /// DealMail runs first, granting awards and removing the mail locally. After that, only server
    /// mails reach the server: important messages through ClaimImportantMsg and everything else
    /// through ReplyMail. Local mails never leave the client.
    /// </summary>
    public void Claim(MailData md)
    {
        if (md == null) return;
        DealMail(true,md.ID);
        if (!md.IsLocalMail)
        {
            if (md.mailType == MailData.EMailType.ImportantMesage)
            {
                GameServerHelper.Instance.ClaimImportantMsg(md.ID);
            }
            else
            {
                GameServerHelper.Instance.ReplyMail(true,md.ID);
            }
        }
    }

    /// <summary>
    /// Reads the open panel's tab, so it needs the box to be shown. Tabs other than All, Gift and
    /// GiftRequest do nothing. The alert and the accept are independent: the alert shows when gifts
    /// exceed the energy room, but the mails that fit are still accepted in one DealMail call and
    /// one ReplyMail call.
    /// </summary>
    public void AcceptAll()
    {

        switch (mailBoxUI.CurrentTab)
        {
            case MailBoxUI.TabType.All:
            {
                // Energy room is MaxEnergy minus Energy, forced to 0 while unlimited energy is
                // active so that no gift is used up. Example: max 5, energy 3, four gifts gives
                // room 2; the two newest gifts are accepted and the alert shows because 4 > 2.
                int acceptLive = GameManager.Instance.User.EnergyStatus.MaxEnergy - GameManager.Instance.User.EnergyStatus.Energy;
                if (GameManager.Instance.User.EnergyStatus.UnLimitEnergyRemainTime > 0)
                {
                    acceptLive = 0;
                }
                List<String> acceptIds = GetAcceptAll(acceptLive);
                int acceptAll = GetAllGiftMailNum();
                if (acceptAll > acceptLive)
                {
                    ShowFullEnergyAllert();
                }
                
                if (acceptIds.Count > 0)
                {
                    string[] ids = acceptIds.ToArray();
                    DealMail(true, ids);
                    GameServerHelper.Instance.ReplyMail(true, ids);
                }
                break;
            }
            case MailBoxUI.TabType.Gift:
            {
                // Same room calculation as the All tab, but only gifts are taken.
                int acceptLive = GameManager.Instance.User.EnergyStatus.MaxEnergy - GameManager.Instance.User.EnergyStatus.Energy;
                if (GameManager.Instance.User.EnergyStatus.UnLimitEnergyRemainTime > 0)
                {
                    acceptLive = 0;
                }
                List<String> acceptIds = GetAcceptAllGift(acceptLive);
                int acceptAll = GetAllGiftMailNum();
                if (acceptAll > acceptLive)
                {
                    ShowFullEnergyAllert();
                }
                
                if (acceptIds.Count > 0)
                {
                    string[] ids = acceptIds.ToArray();
                    DealMail(true, ids);
                    GameServerHelper.Instance.ReplyMail(true, ids);
                }
                break;
            }
            case MailBoxUI.TabType.GiftRequest:
            {
                // Requests cost no energy, so all of them are accepted without a cap.
                List<String> acceptIds = GetAcceptAllGiftRequest();
                
                if (acceptIds.Count > 0)
                {
                    string[] ids = acceptIds.ToArray();
                    DealMail(true,ids);
                    GameServerHelper.Instance.ReplyMail(true,ids);
                }
                break;
            }
            default:
                break;
        }
        
        
        
    }

    /// <summary>
    /// Removal is tagged HandleRemove and no award is granted; the refusal is sent for the id
    /// whatever the mail type.
    /// </summary>
    public void Refuse(string id)
    {
        DealMail(false, id);
        GameServerHelper.Instance.ReplyMail(false, id);
    }

    /// <summary>
    /// On accept, the award items of all ids are gathered before any removal, because GetMailData
    /// no longer finds a mail once it is removed. The awards are granted in one call and the event
    /// carries the full id array. Any friend request in the batch schedules one delayed friend-list
    /// refresh. Every id is then removed with an accept or remove tag, and the box closes once it
    /// is empty.
    /// </summary>
    private void DealMail(bool accept, params string[] ids)
    {
        if (accept)
        {
            bool hasFriendRequest = false;
            var awards = new List<SystemAwardItem>();
            for (int i = ids.Length - 1; i >= 0; i--)
            {
                MailData md = GetMailData(ids[i]);
                var award = md.systemAwardItem;
                if (award != null)
                {
                    awards.Add(award);
                }
                if (md.mailType == MailData.EMailType.FriendRequest)
                {
                    hasFriendRequest = true;
                }
            }
            GameManager.Instance.User.GetAward(awards);
            QuabeRex.EventManager.ExecuteEvent<string[]>(MAIL_ACCEPT_EVENT, ids);
            if (hasFriendRequest)
            {
                //1秒内合并请求
                GameServerHelper.Instance.GetFriendListDelay(1);
            }
        }
        for (int i = ids.Length - 1; i >= 0; i--)
        {
            RemoveMail(ids[i], accept ? MailManager.RemoveMailType.HandleAccept : MailManager.RemoveMailType.HandleRemove);
        }
        if (MailCount == 0)
        {
            HideMailBoxUI();
        }
    }

    /// <summary>
    /// Ids are gathered first and removed afterwards, so RemoveMail never changes MailDatas while
    /// this scan is indexing it.
    /// </summary>
    public void DelFriendsMail(string uid)
    {
        List<string> dels = new List<string>();
        for (int index = 0; index < MailDatas.Count; index++)
        {
            if (MailDatas[index].FromUid == uid)
            {
                dels.Add(MailDatas[index].ID);
            }
        }
        for (int i = dels.Count - 1; i >= 0; i--)
        {
            RemoveMail(dels[i], RemoveMailType.DelFriend);            
        }
        
    }

#region GameServerCallBack

    /// <summary>
    /// Handles only getMailList. In full mode, each non-local mail missing from the reply is
    /// removed as OverTime, except important messages, which RequestImportantMsgCallBack prunes
    /// instead. New mails are then added in either mode, and the read list is rebuilt from the
    /// merged box.
    /// </summary>
    public void RequestCallBack(int ret, GameServerRequestItem Request, MTJSONObject res)
    {
        GameServerRequestCmd Cmd = Request.baseItem.cmd;
        switch (Cmd)
        {
            case GameServerRequestCmd.getMailList:
                {
                    List<MTJSONObject> mails = res.Get("mailList").list;
                    MailData[] mailDatas = new MailData[mails.Count]; 
                    for (int i = mails.Count - 1; i >= 0; i--)
                    {
                        mailDatas[i] =  MailData.CreateMailFromServer(mails[i]);
                    }
                    if (questAll)
                    {
                        List<string> delIds = new List<string>();
                        foreach (var rightMail in MailDatas)
                        {
                            if (rightMail.IsLocalMail)
                            {
                                continue;
                            }
                            bool hasFinded = false;
                            foreach (var mail in mailDatas)
                            {
                                if (rightMail.ID == mail.ID)
                                {
                                    hasFinded = true;
                                    break;
                                }
                            }
                            if (!hasFinded && rightMail.mailType != MailData.EMailType.ImportantMesage)
                            {
                                delIds.Add(rightMail.ID);
                            }
                        }
                        foreach (var delId in delIds)
                        {
                            RemoveMail(delId,RemoveMailType.OverTime);
                        }
                        
                    }
                    
                    // Only ids not already held are added, so a repeated incremental fetch does
                    // not duplicate entries.
                    List<MailData> insertList = new List<MailData>();

                    foreach (var mail in mailDatas)
                    {
                        bool hasFinded = false;
                        foreach (var mailData in MailDatas)
                        {
                            if (mailData.ID == mail.ID)
                            {
                                hasFinded = true;
                                break;
                            }
                        }

                        if (!hasFinded)
                        {
                            insertList.Add(mail);
                            // Restores the read state of a re-fetched server mail from the saved
                            // read-id list, because only local mails are saved.
                            if (_hasReadMailIds != null && _hasReadMailIds.Contains(mail.ID))
                            {
                                mail.IsNew = false;
                            }
                        }
                    }
                    AddMails(insertList,false);
                    UpdateHasMailIDList();
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Same full/incremental handling as the mail-list callback, restricted to important messages.
    /// Show counters for ids the server no longer sends are always dropped, not only in full mode,
    /// so a message that comes back later starts its count again.
    /// </summary>
    public void RequestImportantMsgCallBack(int ret, GameServerRequestItem Request, MTJSONObject res)
    {
        List<MTJSONObject> mails = res.Get("messages").list;
        MailData[] mailDatas = new MailData[mails.Count]; 
        List<string> msgIds = new List<string>();
        for (int i = mails.Count - 1; i >= 0; i--)
        {
            mailDatas[i] =  ImportantMessageData.CreateImportantMailFromServer(mails[i]);
            msgIds.Add(mailDatas[i].ID);
        }
        //刷新需要被移除的
        if (_importantMsgShowNum != null)
        {
            List<string> removeIds =  new List<string>();
            // Keys are gathered first and removed afterwards, because a Dictionary cannot be
            // changed while it is being enumerated.
            using (var enumerator = _importantMsgShowNum.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                   if(!msgIds.Contains(enumerator.Current.Key))
                   {
                       removeIds.Add(enumerator.Current.Key);
                   }
                }
            }
            for (int i = 0; i < removeIds.Count; i++)
            {
                _importantMsgShowNum.Remove(removeIds[i]);
            }
        }
        
        
        
        // In full mode, only ImportantMesage entries missing from this reply are removed; other
        // server mails are left to RequestCallBack.
        if (questAll)
        {
            List<string> delIds = new List<string>();
            foreach (var rightMail in MailDatas)
            {
                if (rightMail.IsLocalMail)
                {
                    continue;
                }
                bool hasFinded = false;
                foreach (var mail in mailDatas)
                {
                    if (rightMail.ID == mail.ID)
                    {
                        hasFinded = true;
                        break;
                    }
                }
                if (!hasFinded && rightMail.mailType == MailData.EMailType.ImportantMesage)
                {
                    delIds.Add(rightMail.ID);
                }
            }
            foreach (var delId in delIds)
            {
                RemoveMail(delId,RemoveMailType.OverTime);
            }
        }

        List<MailData> insertList = new List<MailData>();

        foreach (var mail in mailDatas)
        {
            bool hasFinded = false;
            foreach (var mailData in MailDatas)
            {
                if (mailData.ID == mail.ID)
                {
                    hasFinded = true;
                    break;
                }
            }
            if (!hasFinded)
            {
                insertList.Add(mail);
                if (_hasReadMailIds != null && _hasReadMailIds.Contains(mail.ID))
                {
                    mail.IsNew = false;
                }
            }
        }
        AddMails(insertList,false);
        UpdateHasMailIDList();

    }
#endregion
    
    /// <summary>
    /// Cleared and rebuilt from the current box: ids of non-local mails that are no longer new. Ids
    /// of mails that have left the box drop out.
    /// </summary>
    public void UpdateHasMailIDList()
    {
        if (_hasReadMailIds == null)
        {
            _hasReadMailIds = new List<string>();
        }

        _hasReadMailIds.Clear();
        for (int i = 0; i < MailDatas.Count; i++)
        {
            if(!MailDatas[i].IsNew && !MailDatas[i].IsLocalMail)
            _hasReadMailIds.Add(MailDatas[i].ID);
        }
    }

    #region 邮箱 & 邮件系统
    /// <summary>
    /// Does nothing if the box is already open. It only asks the panel manager to open the panel;
    /// OnMailBoxUIShow pushes the list into it.
    /// </summary>
    public void ShowMailBoxUI()
    {
        if (MailBoxIsShow) return;
        PopupPanelManager.Current.ShowMailBox();
        Tracker.Instance.TrackClickMail();
    }

    /// <summary>
    /// Records the open time, loads the whole list into the panel, then updates the accept-all
    /// state.
    /// </summary>
    public void OnMailBoxUIShow()
    {
        UpdateLastOpenMailBoxTime();
        mailBoxUI.InitMail(MailDatas);
        CheckAcceptAll();
    }

    public void HideMailBoxUI()
    {
        if (!MailBoxIsShow) return;
        PopupPanelManager.Current.HideMailBox(mailBoxUI,PopupPanelCloseType.Close);
    }
	
    /// <summary>
    /// Holds the mail between asking for the letter-paper panel and OnMailPaperShowFinish
    /// initializing it.
    /// </summary>
    MailData showMailData;

    /// <summary>
    /// An already open letter paper is reinitialized in place with the new mail; otherwise the mail
    /// is stored and the panel is requested. Tracking sends "0" for an automatic popup and "1" for
    /// a manual open.
    /// </summary>
    public void ShowMailLetterPaper(MailData md, bool autoPopUp)
    {
        if (md == null)
        {
            Debug.LogError("邮件为空打不开");
            return;
        }
        
		if (MailPaperIsShow)
		{
			mailLetterPaper.Init(md);
		}
		else {
            showMailData = md;
			PopupPanelManager.Current.ShowMailLetterPaper();
		}
        Tracker.Instance.TrackMailLetterPaperPanel(md.mailType.ToString(), md.ID, autoPopUp?"0":"1");
    }

    public void OnMailPaperShowFinish()
    {
        mailLetterPaper.Init(showMailData);
    }

    /// <summary>
    /// Does nothing if the paper is closed; it is closed through the same HideMailBox call as the
    /// box.
    /// </summary>
    public void HideMailLetterPaper()
    {
        if (!MailPaperIsShow) return;
        PopupPanelManager.Current.HideMailBox(mailLetterPaper,PopupPanelCloseType.Close);
    }

    #endregion

    private void NotifyUpdate()
    {
        QuabeRex.EventManager.ExecuteEvent(MailUpdateEvent);
    }

    //下载新客户端并且在关闭邮箱后打开游戏显示邮件窗口,点XX后消失并不再显示..点链接再次弹出邮箱信
    //客户端关闭邮箱信消失
    public bool CheckVersionUpdate()
    {
        // Before unlock, the current version is stored, so no update mail is due for it. Owning
        // this version's reward also stores it and returns false. Otherwise the result is true
        // only when the stored version differs and no letter paper is open. Example: a locked
        // player stores the current version and falls through to false.
        if (!IsUnLock())
        {
            GameVersion = CommonConfig.GameVersion;
        }

        if (GameManager.Instance.User.VersionRewardsList.Contains(CommonConfig.GameVersion))
        {
            GameVersion = CommonConfig.GameVersion;
            return false;
        }
        
        if (GameVersion == null || GameVersion != CommonConfig.GameVersion)
        {
            if (!MailPaperIsShow)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Among important messages not picked in this session and picked fewer than 2 times, returns
    /// the one with the smallest Priority; on a tie it keeps the earlier, newer one. Example:
    /// priorities 3 and 1 pick the 1. The pick is recorded and its count goes up. Returns null when
    /// nothing qualifies.
    /// </summary>
    public ImportantMessageData CheckImportantMsg()
    {
        if (hasShowImportantMsgs == null)
        {
            hasShowImportantMsgs = new List<string>();
        }
        if (_importantMsgShowNum == null)
        {
            _importantMsgShowNum = new Dictionary<string, int>();
        }
        ImportantMessageData md = null;
        for (int i = 0; i < MailDatas.Count; i++)
        {
            if (hasShowImportantMsgs.Contains(MailDatas[i].ID))
            {
                continue;
            }
            //说明已经出现过2次
            if (_importantMsgShowNum.ContainsKey(MailDatas[i].ID) &&_importantMsgShowNum[MailDatas[i].ID] >= 2 )
            {
                continue;
            }
            if (MailDatas[i].mailType == MailData.EMailType.ImportantMesage)
            {
                ImportantMessageData msg = MailDatas[i] as ImportantMessageData;
                if (msg != null)
                {
                    if (md == null)
                    {
                        md = msg;
                    }
                    else if (msg.Priority < md.Priority)
                    {
                        md = msg;
                    }
                }
            }
             
        }

        if (md != null)
        {
            hasShowImportantMsgs.Add(md.ID);
            if (! _importantMsgShowNum.ContainsKey(md.ID))
            {
                _importantMsgShowNum.Add(md.ID,1);
            }
            else
            {
                _importantMsgShowNum[md.ID] += 1;
            }
            
        }
        return md;
    }

    #region 任务
    /// <summary>
    /// Adds every local mail listed for the finished task; capped ids return null from AddLocalMail
    /// and are skipped without notice.
    /// </summary>
    private void HandleTaskFinished(string taskId)
    {
        var taskItem = TaskConfig.Current.GetItem(taskId);
        if (taskItem.localMailWhenFinish != null && taskItem.localMailWhenFinish.Length > 0)
        {
            for (var i = 0; i < taskItem.localMailWhenFinish.Length; i++)
            {
                current.AddLocalMail(taskItem.localMailWhenFinish[i]);
            }
        }
    }
    #endregion

    /// <summary>
    /// True once task "T_EntranceGreetVisitor" has Finish status.
    /// </summary>
    public bool IsUnLock()
    {
        return GameManager.Instance.User.GetTaskInfo("T_EntranceGreetVisitor").Status == TaskStatus.Finish;
    }

    //重置账号调用
    public void Clear()
    {
        // The panel is emptied and the update event fires before the counters reset. Setting
        // GameVersion to null makes the next CheckVersionUpdate treat the version as not seen.
        MailDatas.Clear();
        NotifyUpdate();
        if (MailBoxIsShow){
            mailBoxUI.RemoveAll();
            CheckAcceptAll();
        }
        _lastOpenMailBoxTime = 0;
        if (_hasReadMailIds != null)
        {
            _hasReadMailIds.Clear();
        }
        GameVersion = null;
        if (_importantMsgShowNum != null)
        {
            _importantMsgShowNum.Clear();
        }
        if (MailGotNum != null)
        {
            MailGotNum.Clear();
        }
    }
    
    //登陆获取全量邮件时调取
    public void ClearServerMails()
    {
        // Walks back to front so RemoveAt does not skip entries. Unlike RemoveMail, nothing is
        // tracked, and a single update event fires at the end.
        for (int i = MailDatas.Count -1 ; i > -1; i--)
        {
            if (!MailDatas[i].IsLocalMail)
            {                
                string removedId = MailDatas[i].ID;
                MailDatas.RemoveAt(i);
                if (MailBoxIsShow)
                {
                    mailBoxUI.RemoveMail(removedId);
                    CheckAcceptAll();                        
                }
            }
        }
        NotifyUpdate();
    }

    /// <summary>
    /// Clears the box and reloads the saved mails with tracking off, then restores the open time,
    /// the read ids with duplicates removed and the show counters. MailGotNum is filled with
    /// Dictionary.Add onto the existing map, which throws on a duplicate key, so it expects an
    /// empty map, as after construction or Clear.
    /// </summary>
    public void DeserializeFromJson(MTJSONObject data)
    {
        MailDatas.Clear();
        GameVersion = data.GetString("mailGameUpdate");

        List<MTJSONObject> list = data.Get("mailList").list;
        MailData[] mailDatas = new MailData[list.Count]; 
        for (int i = 0; i < list.Count; i++)
        {
            mailDatas[i] = MailData.CreateMailFromJson(list[i]);
        }
        // Saved mails are local, so AddMails leaves lastServerMailTime unchanged here.
        AddMails(mailDatas, true);

        _lastOpenMailBoxTime = data.GetInt("lastOpenMailBoxTime");
        _hasReadMailIds = new List<string>();
        MTJSONObject j_hasreadmailids = data.Get("hasReadMailIds");
        if (j_hasreadmailids != null && j_hasreadmailids.isList)
        {
            List<MTJSONObject> ids = j_hasreadmailids.list;
            for (int i = 0; i < ids.Count; i++)
            {
                string id = ids[i].s;
                if (!_hasReadMailIds.Contains(id))
                {
                    _hasReadMailIds.Add(id);
                }
            }
        }

        _importantMsgShowNum = new Dictionary<string, int>();
        MTJSONObject j_hasReadMsgIds = data.Get("ImportantMsgShowNum");
        if (j_hasReadMsgIds != null && j_hasReadMsgIds.isDict)
        {
            Dictionary<string,MTJSONObject> dict =  j_hasReadMsgIds.dict;
            var enumerator = dict.GetEnumerator();
            while (enumerator.MoveNext())
            {
                _importantMsgShowNum.Add(enumerator.Current.Key,enumerator.Current.Value.i);
            }
        }
        
        if (MailGotNum == null)
        {
            MailGotNum = new Dictionary<string,int>();
        }
        MTJSONObject j_MailGotNum = data.Get("MailGotNum");
        if (j_MailGotNum != null && j_MailGotNum.isDict)
        {
            Dictionary<string,MTJSONObject> dict =  j_MailGotNum.dict;
            var enumerator = dict.GetEnumerator();
            while (enumerator.MoveNext())
            {
                MailGotNum.Add(enumerator.Current.Key,enumerator.Current.Value.i);
            }
        }
        
    }

    /// <summary>
    /// Produces the shape DeserializeFromJson reads, with the same keys. The read-id list and the
    /// two counter maps are written only when they are not null.
    /// </summary>
    public MTJSONObject SerializeToJson()
    {
        MTJSONObject returnObj = MTJSONObject.CreateDict();

        MTJSONObject j_mails = MTJSONObject.CreateList();
        foreach (var md in MailDatas)
        {
            // Only local mails are saved; server mails come back from the next fetch, and the read
            // list restores their read state.
            if (md.IsLocalMail)
            {
                j_mails.Add(md.SerializeToJson());
            }
        }
        returnObj.Add("mailList", j_mails);
        returnObj.Add("mailGameUpdate", GameVersion);
        returnObj.Add("lastOpenMailBoxTime", _lastOpenMailBoxTime);

        if (_hasReadMailIds != null)
        {
            MTJSONObject j_hasreadmailids = MTJSONObject.CreateList();
            for (int i = 0; i < _hasReadMailIds.Count; i++)
            {
                j_hasreadmailids.Add(_hasReadMailIds[i]);
            }
            returnObj.Add("hasReadMailIds",j_hasreadmailids);
        }
        if (_importantMsgShowNum != null)
        {
            MTJSONObject j_hasReadMsgIds = MTJSONObject.CreateDict();
            var enumerator = _importantMsgShowNum.GetEnumerator();
            while (enumerator.MoveNext())
            {
                j_hasReadMsgIds.Add(enumerator.Current.Key,enumerator.Current.Value);
            }
            returnObj.Add("ImportantMsgShowNum",j_hasReadMsgIds);
        }
        
        if (MailGotNum != null)
        {
            MTJSONObject j_MailGotNum = MTJSONObject.CreateDict();
            var enumerator = MailGotNum.GetEnumerator();
            while (enumerator.MoveNext())
            {
                j_MailGotNum.Set(enumerator.Current.Key,enumerator.Current.Value);
            }
            returnObj.Add("MailGotNum",j_MailGotNum);
        }
        return returnObj;
    }

    public static void CheatMail(string cheatTitle, string cheatContent)
    {
        // Adds a LocalMail built from the given title and content directly, bypassing the maxNum
        // cap.
        MailManager.current.AddMail(MailData.CreateMailForCheat(MailData.EMailType.LocalMail, cheatTitle, cheatContent));
    }

    public static void CheatMail(string cheatStr)
    {
        // Tries the text as a config mail id first; when that yields null (unknown id or cap
        // reached), the text becomes both the title and the content of a plain cheat mail.
        MailData md = MailManager.current.AddLocalMail(cheatStr);
        if (md == null)
        {
            MailManager.CheatMail(cheatStr, cheatStr);
        }
    }
    public static List<string> PhotoUrlChangedMails = new List<string>{"LocalMails_2","LocalMails_3"};

    /// <summary>
    /// RemoveMail passes these to TrackHandleMail as ints, so reordering them changes the tracked
    /// numbers.
    /// </summary>
    public enum RemoveMailType
    {
        HandleAccept,
        HandleRemove,
        OverTime,
        DelFriend
    }

    /// <summary>
    /// Raised by DealMail with the array of accepted ids.
    /// </summary>
    public const string MAIL_ACCEPT_EVENT = "MAIL_ACCEPT_EVENT";
}
