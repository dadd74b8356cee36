/*
 * Fetches the balloon event's user model on each show and picks one of two views by its period.
 * Period 0 shows the bomb count toward the base award; any later period refreshes the model's rank
 * list and fills reused row objects. Update polls the model's time left every frame. A null model,
 * the event's close notice or a timer at zero ends the panel through ClosePanel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// Main panel of the balloon event. Before the base reward it shows the balloons collected toward
/// it; afterwards the ranking: one row per player (rank, picture, name, balloons) made from the
/// row template, the player's own row marked. Closes itself when the event ends or its time runs
/// out.
/// </summary>
public class BalloonActivityMainUI : PopupPanel
{
    public Text timeLabel;
    public GameObject baseAwardsView;
    public Text bombCountLabel;
    public ProgressBar bombProgressBar;
    public GameObject rankView;
    public Transform rankListContent;
    public GameObject rankItemTemplate;

    private BalloonActivityUserModel _userModel;
    private double _lastTimeLeft = -1;
    private List<GameObject> _rankItems = new List<GameObject>();

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _userModel = Singleton<ActivityManager>.Instance.GetUserModel<BalloonActivityUserModel>(ActivityType.DailyEvent_Balloon_A);
        if (_userModel == null)
        {
            return;
        }
        EventManager.RegisterEvent<ActivityType>(ActivityManager.EVT_ACTIVITY_CLOSE, OnActivityClosed);

        // Only Period0 shows the base-award progress; every other period counts as ranking.
        bool ranking = _userModel.period != (int)Period.Period0;
        baseAwardsView.SetActive(!ranking);
        rankView.SetActive(ranking);
        if (ranking)
        {
            _userModel.RefreshRankList();
            ShowRankList();
        }
        else
        {
            // Example: 3 bombs of a needed 5 shows "3/5" and a bar at 0.6. With 7 of 5 the bar
            // clamps to 1, and a need of 0 gives an empty bar instead of a division by zero.
            int needCount = BalloonActivityConfig.Current.baseAwawrdBombCount;
            bombCountLabel.text = _userModel.bombCount + "/" + needCount;
            bombProgressBar.SetValueImmedia(needCount > 0 ? Mathf.Clamp01((float)_userModel.bombCount / needCount) : 0f);
        }
    }

    private void ShowRankList()
    {
        rankItemTemplate.SetActive(false);
        List<BalloonActivityUserModel.RankListItemData> rankList = _userModel.rankList;
        for (int i = 0; i < rankList.Count; i++)
        {
            // Row objects are kept between shows and cloned only when the list is longer than
            // before; leftover rows are hidden by the loop below, not destroyed.
            if (i >= _rankItems.Count)
            {
                _rankItems.Add(Instantiate(rankItemTemplate, rankListContent));
            }
            GameObject item = _rankItems[i];
            item.SetActive(true);
            BalloonActivityUserModel.RankListItemData data = rankList[i];
            // Each row clone needs children named Rank, Score, Self, Head and Name for these
            // lookups.
            item.transform.Find("Rank").GetComponent<Text>().text = data.rank.ToString();
            item.transform.Find("Score").GetComponent<Text>().text = data.bombCount.ToString();
            item.transform.Find("Self").gameObject.SetActive(data.isSelf);
            data.SetHeadIconAndName(item.transform.Find("Head").GetComponent<Image>(), item.transform.Find("Name").GetComponent<Text>());
        }
        for (int i = rankList.Count; i < _rankItems.Count; i++)
        {
            _rankItems[i].SetActive(false);
        }
    }

    private void Update()
    {
        if (_userModel == null)
        {
            ClosePanel();
            return;
        }
        // _lastTimeLeft starts at -1, so the first frame always writes the label; after that the
        // label is rebuilt only when the value changes.
        if (_lastTimeLeft != _userModel.timeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;
            if (_lastTimeLeft <= 0)
            {
                ClosePanel();
            }
        }
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        EventManager.UnregisterEvent<ActivityType>(ActivityManager.EVT_ACTIVITY_CLOSE, OnActivityClosed);
    }

    private void OnActivityClosed(ActivityType type)
    {
        // The listener hears every activity that closes, so only this event's type closes the
        // panel, and only while it is visible and not already hiding.
        if (type == ActivityType.DailyEvent_Balloon_A && gameObject.activeInHierarchy && !IsHiding())
        {
            ClosePanel();
        }
    }

    public void ClosePanel()
    {
        // Stops repeat hide requests, since Update keeps calling this every frame once the time is
        // up.
        if (IsHiding())
        {
            return;
        }
        PopupPanelManager.Current.HideBalloonActivityMainUI(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        ClosePanel();
        return true;
    }
}
