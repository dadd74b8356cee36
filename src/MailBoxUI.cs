/*
 * A popup that lists mail for one tab at a time in a virtualized scroll list. A tab toggle calls
 * OnTabClick, which fetches that tab's mail from MailManager and rebuilds the list through
 * InitMail, which also refreshes the new-mail dots and the accept-all button. Only rows near the
 * visible window have item objects: UpdateItemByPos, run every frame and after each list change,
 * binds rows for indices in the window and pools the rest, keyed by list index in mailItemDic.
 * Inserting or removing releases every row from the changed index onward so they rebind to the
 * shifted data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MailBoxUI : PopupPanel
{
    [Serializable]
    public enum TabType
    {
        All = 0,
        Gift,
        GiftRequest,
        FriendRequest,
        Other,
        ImportantMsg,

    }
	
    /// <summary>
    /// Static handle to the live panel, set in Awake and cleared in OnDestroy; callers such as the
    /// close event check it for null.
    /// </summary>
    public static MailBoxUI current;
    
    public GameObject MailItemBase;
    public RectTransform T_Grid;
    public ScrollRect scrollRect;
    public Button AcceptAllButton;
    
    [SerializeField]
    private Toggle _allToggle;
    [SerializeField]
    private GameObject _allCheckedObj;
    
    [SerializeField]
    private Toggle _giftToggle;
    [SerializeField]
    private GameObject _giftTip;
    [SerializeField]
    private GameObject _giftCheckedObj;
    
    [SerializeField]
    private Toggle _giftRequestToggle;
    [SerializeField]
    private GameObject _giftRequestTip;
    [SerializeField]
    private GameObject _giftRequestCheckedObj;
    
    [SerializeField]
    private Toggle _friendRequestToggle;
    [SerializeField]
    private GameObject _friendRequestTip;
    [SerializeField]
    private GameObject _friendRequestCheckedObj;
    
    [SerializeField]
    private Toggle _otherToggle;
    [SerializeField]
    private GameObject _otherTip;
    [SerializeField]
    private GameObject _otherCheckedObj;

    [SerializeField]
    private Toggle _importantMsgToggle;
    [SerializeField]
    private GameObject _importantMsgTip;
    [SerializeField]
    private GameObject _importantMsgCheckedObj;
    
    private TabType _currentTab;
    /// <summary>
    /// Setting the tab refreshes the checked markers but does not reload the list; OnTabClick does
    /// that separately.
    /// </summary>
    public TabType CurrentTab
    {
        set
        {
            _currentTab = value;
            UpdateTabCheckedVisiable();
        }

        get { return _currentTab; }
    }

    /// <summary>
    /// ID of the mail that ScrollToItem locked the view on. While it is set, vertical scrolling is
    /// off, and removing that mail or clearing the list turns scrolling back on.
    /// </summary>
    private string _aimTarget;

    private List<MailData> mailDataList;
    /// <summary>
    /// Maps a list index to the row object currently showing it; only indices inside the current
    /// window have an entry.
    /// </summary>
    private Dictionary<int, MailItemInfo> mailItemDic;
    /// <summary>
    /// Released rows, reused before any new row is instantiated. Pooled rows stay active and are
    /// only moved aside.
    /// </summary>
    private Queue<MailItemInfo> mailItemPool;
    
    /// <summary>
    /// Row height used for both the grid's content height and each row's offset, so 10 mails give a
    /// grid 1570 high.
    /// </summary>
    private int itemHeight = 157;
    /// <summary>
    /// Window index from the last layout pass; -1 makes sure the first pass runs.
    /// </summary>
    private int lastCenterIndex = -1;
    
    #region override

    protected override void Awake()
    {
        base.Awake();
        current = this;

        // The template row stays hidden; each clone is activated when it is created.
        MailItemBase.SetActive(false);
        
        mailDataList = new List<MailData>();
        mailItemDic = new Dictionary<int, MailItemInfo>();

        mailItemPool = new Queue<MailItemInfo>();

        CurrentTab = TabType.All;
    }

    /// <summary>
    /// Toggles report both switching on and switching off. Each handler acts only when its toggle
    /// is on, so the previous tab's off event is ignored.
    /// </summary>
    public void OnAllTabClick()
    {
        if(_allToggle.isOn)
            OnTabClick(TabType.All);
    }

    public void OnGiftTabClick()
    {
        if (_giftToggle.isOn)
            OnTabClick(TabType.Gift);
    }
    
    public void OnGiftRequestTabClick()
    {
        if (_giftRequestToggle.isOn)
            OnTabClick(TabType.GiftRequest);
    }

    public void OnFriendRequestTabClick()
    {
        if (_friendRequestToggle.isOn)
            OnTabClick(TabType.FriendRequest);
    }

    public void OnOtherTabClick()
    {
        if (_otherToggle.isOn)
            OnTabClick(TabType.Other);
    }

    public void OnImportantMsgTabClick()
    {
        if (_importantMsgToggle.isOn)
            OnTabClick(TabType.ImportantMsg);
    }

    public void OnTabClick(TabType type)
    {
        // Picking the current tab again does nothing, so the list is not rebuilt.
        if (type == CurrentTab)
            return;

        CurrentTab = type;
        
        InitMail(MailManager.current.GetMailListByType(CurrentTab));
    }

    private void UpdateTabCheckedVisiable()
    {
        _allCheckedObj.SetActive(CurrentTab == TabType.All);
        _giftCheckedObj.SetActive(CurrentTab == TabType.Gift);
        _giftRequestCheckedObj.SetActive(CurrentTab == TabType.GiftRequest);
        _friendRequestCheckedObj.SetActive(CurrentTab == TabType.FriendRequest);
        _otherCheckedObj.SetActive(CurrentTab == TabType.Other);
        _importantMsgCheckedObj.SetActive(CurrentTab == TabType.ImportantMsg);
    }
    
    void Update()
    {
        UpdateItemByPos(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        current = null;
    }

    protected override void OnShowEffectStart()
    {
        MailManager.current.OnMailBoxUIShow();
        
        // We registered escape action in base class' OnShowEffectStart function.
        // So we must right this line after base.OnShowEffectStart();
        base.OnShowEffectStart();
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        
        OnClose();
        return true;
    }

    #endregion

    #region MainContent
    
    public void InitMail(IList<MailData> datas)
    {
        // Clearing first keeps mailDataList indices in line with an empty mailItemDic.
        RemoveAll();

        for (int i = 0; i < datas.Count; i++)
        {
            mailDataList.Add(datas[i]);
        }

        // Content height grows with the count, e.g. 4 mails give 628, so the scroll range covers
        // every row.
        T_Grid.sizeDelta = new Vector2(T_Grid.sizeDelta.x, mailDataList.Count * itemHeight);
        UpdateItemByPos(true);
        
        // Mail listed in a specific tab loses its new flag, while the All tab leaves the flags
        // alone. Rows built in the pass above were initialized before the flags are cleared here.
        if (CurrentTab != TabType.All)
        {
            for (int i = 0; i < mailDataList.Count; i++)
            {
                mailDataList[i].IsNew = false;
            }
        }
        
        MailManager.current.UpdateHasMailIDList();
        
        UpdateTabTips();

        CheckAcceptAllState();
    }

    public void InsertMail(int index, MailData data)
    {
        // Rows at and after the insert point are released because their indices shift by one, and
        // the layout pass then rebinds the window. Example: inserting at 2 while rows 0 to 6 are
        // shown releases rows 2 to 6, and the pass rebinds them from the pool.
        for (int i = index; i < mailDataList.Count; i++)
        {
            DestroyItem(i);
        }

        mailDataList.Insert(index, data);
        UpdateItemByPos(true);
        T_Grid.sizeDelta = new Vector2(T_Grid.sizeDelta.x, mailDataList.Count * itemHeight);
    }

    public void RemoveMail(string mailID)
    {
        int index = -1;
        // Searches from the end, so when IDs repeat only the last match is removed.
        for (int i = mailDataList.Count - 1; i >= 0; i--)
        {
            if (mailDataList[i].ID == mailID)
            {
                index = i;
                break;
            }
        }

        if (index != -1)
        {
            // Releases rows from the removed index up to the old last index before the list
            // shrinks, then rebinds the window.
            for (int i = index; i < mailDataList.Count; i++)
            {
                DestroyItem(i);
            }
            mailDataList.RemoveAt(index);
            UpdateItemByPos(true);

            T_Grid.sizeDelta = new Vector2(T_Grid.sizeDelta.x, mailDataList.Count * itemHeight);

            if (mailID == _aimTarget)
            {
                _aimTarget = null;
                scrollRect.vertical = true;
            }
        }

        UpdateTabTips();
    }

    public void RemoveAll()
    {
        // Unlike DestroyItem, clearing destroys both the bound rows and the pooled rows instead of
        // pooling them.
        Dictionary<int, MailItemInfo>.Enumerator enumerator = mailItemDic.GetEnumerator();
        while (enumerator.MoveNext())
        {
            DestroyImmediate(enumerator.Current.Value.gameObject);
        }

        // Pooled rows left over from earlier are destroyed as well.
        foreach (MailItemInfo pooled in mailItemPool)
        {
            DestroyImmediate(pooled.gameObject);
        }
        mailItemPool.Clear();
        mailItemDic.Clear();

        // Back to the top, so the next forced layout pass starts at index 0.
        T_Grid.anchoredPosition = new Vector2(0, 0);
        _aimTarget = null;
        scrollRect.vertical = true;
        mailDataList.Clear();
        T_Grid.sizeDelta = new Vector2(T_Grid.sizeDelta.x, mailDataList.Count * itemHeight);
    }

    /// <summary>
    /// Which mails count depends on the tab. All and Gift pass the remaining energy room, e.g. max
    /// 30 and current 25 passes 5, and GiftRequest passes nothing. FriendRequest, Other and any tab
    /// not listed, such as ImportantMsg, leave the button off.
    /// </summary>
    public bool IsEnableAcceptAlBtn()
    {
        bool isEnable = false;
        switch (CurrentTab)
        {
            case TabType.All:
                List<string> acceptIDs =
                    MailManager.current.GetAcceptAll(QuabeRex.Singleton<GameManager>.Instance.User.EnergyStatus.MaxEnergy -
                                                     QuabeRex.Singleton<GameManager>.Instance.User.EnergyStatus.Energy);
                isEnable = acceptIDs.Count > 0;
                break;
            case TabType.Gift:
                List<string> acceptGiftIDs =
                    MailManager.current.GetAcceptAllGift(QuabeRex.Singleton<GameManager>.Instance.User.EnergyStatus.MaxEnergy -
                                                         QuabeRex.Singleton<GameManager>.Instance.User.EnergyStatus.Energy);
                isEnable = acceptGiftIDs.Count > 0;
                break;
            case TabType.GiftRequest:
                List<string> giftRequestIDs = MailManager.current.GetAcceptAllGiftRequest();
                isEnable = giftRequestIDs.Count > 0;
                break;
            case TabType.FriendRequest:
                isEnable = false;
                break;
            case TabType.Other:
                isEnable = false;
                break;
        }

        return isEnable;
    }

    public void CheckAcceptAllState()
    {
        AcceptAllButton.interactable = IsEnableAcceptAlBtn();
    }

    public void AcceptAll()
    {
        MailManager.current.AcceptAll();
    }
    
    public void OnClose()
    {
        MailManager.current.HideMailBoxUI();
    }
    #endregion

    #region Tabs

    /// <summary>
    /// The All tab has no dot. Every other tab shows its dot when any of its mail is flagged new,
    /// whichever tab is open.
    /// </summary>
    private void UpdateTabTips()
    {   
        UpdateTabTip(TabType.FriendRequest, _friendRequestTip);
        UpdateTabTip(TabType.Gift, _giftTip);
        UpdateTabTip(TabType.GiftRequest, _giftRequestTip);
        UpdateTabTip(TabType.Other, _otherTip);
        UpdateTabTip(TabType.ImportantMsg, _importantMsgTip);
    }

    /// <summary>
    /// Fetches the tab's full list from MailManager on each call and stops at the first new mail. A
    /// missing dot object is logged and skipped.
    /// </summary>
    private void UpdateTabTip(TabType tab, GameObject tabTip)
    {
        if (tabTip == null)
        {
            MTDebug.LogError("The tabTip's obj is null!");
            return;
        }
        
        List<MailData> datas = MailManager.current.GetMailListByType(tab);
        bool isNew = false;
        for (int i = 0; i < datas.Count; i++)
        {
            if (datas[i].IsNew)
            {
                isNew = true;
                break;
            }
        }

        tabTip.SetActive(isNew);
    }
    
    #endregion
    
    #region Position
    
    private void UpdateItemByPos(bool force)
    {
        // Window index from the scroll offset: an offset of 500 with height 157 gives 3, and the
        // window then covers indices 2 to 8, one row above and five below.
        int centerIndex = (int)(T_Grid.anchoredPosition.y / itemHeight);
        // Skips the pass while the window has not moved. List changes pass force to rebind anyway.
        if (lastCenterIndex == centerIndex && !force)
            return;
        lastCenterIndex = centerIndex;

        int startIndex = centerIndex - 1;
        int endIndex = centerIndex + 5;
        // Every index outside the window is released, so each pass walks the whole list.
        for (int i = 0; i < mailDataList.Count; i++)
        {
            // Show item
            if (i >= startIndex && i <= endIndex)
            {
                if (!mailItemDic.ContainsKey(i))
                    CreateItem(i);
            }
            else
            {
                DestroyItem(i);
            }
        }
    }

    private void CreateItem(int index)
    {
        MailData data = mailDataList[index];
        // An index that is already bound is just initialized again with its current data.
        if (mailItemDic.ContainsKey(index))
        {
            mailItemDic[index].Init(data);
            return;
        }
        
        MailItemInfo item = null;

        // A pooled row gets its position set again below, which also undoes the sideways shift
        // from DestroyItem.
        if (mailItemPool.Count > 0)
        {
            item = mailItemPool.Dequeue();
        }
        else
        {
            GameObject obj = GameObject.Instantiate(MailItemBase);
            obj.SetActive(true);
            obj.transform.SetParent(T_Grid, false);
            
            RectTransform trans = obj.GetComponent<RectTransform>();
            // Anchoring at top-center makes each row's y offset count downward from the top of the
            // grid.
            trans.anchorMin = new Vector2(0.5f, 1);
            trans.anchorMax = new Vector2(0.5f, 1);
            item = obj.GetComponent<MailItemInfo>();
        }

        item.transform.localPosition = CalculateItemPos(index);
        item.gameObject.name = data.ID;
        item.Init(data);
        mailItemDic.Add(index, item);
    }

    private void DestroyItem(int index)
    {
        if (mailItemDic.ContainsKey(index))
        {
            MailItemInfo item = mailItemDic[index];
            // A released row is shifted 1300 units sideways rather than deactivated; CreateItem
            // sets its position again when it is reused.
            item.transform.localPosition +=new Vector3(1300, 0);
            mailItemDic.Remove(index);
            mailItemPool.Enqueue(item);
        }
    }

    public void ScrollToItem(string mailid)
    {
        int index = -1;
        for (int i = mailDataList.Count - 1; i >= 0; i--)
        {
            if (mailDataList[i].ID == mailid)
            {
                index = i;
                break;
            }
        }

        if (index != -1)
        {
            _aimTarget = mailid;
            // Puts the target row at the top of the grid, e.g. index 4 gives an offset of 628, and
            // locks scrolling until the lock is cleared.
            T_Grid.anchoredPosition = new Vector2(0, index * itemHeight);
            scrollRect.vertical = false;
            // Prevent the grid's position over the bounds when scroll is diabled.
            if (scrollRect.verticalNormalizedPosition > 1)
            {
                scrollRect.verticalNormalizedPosition = 1;
            }
            else if (scrollRect.verticalNormalizedPosition < 0)
            {
                scrollRect.verticalNormalizedPosition = 0;
            }
            UpdateItemByPos(true);
        }
    }
    
    private Vector3 CalculateItemPos(int index)
    {
        // Row i sits i times the row height below the top with a small fixed x offset, e.g. index
        // 3 at y -471.
        return new Vector3(-3, -index * itemHeight);
    }
    
    #endregion
}
