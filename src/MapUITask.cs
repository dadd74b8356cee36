/*
 * Lays out task cards on the map as a horizontal row of MapUITaskItem objects, with a video ad
 * card after them and a coming-soon panel when no tasks are left. allItems is a pool of cards:
 * every node up to lastActiveItem is shown and the rest are hidden, with clones of _itemPrefab
 * added when the pool runs short. Show snapshots and clears the user's last-completed and
 * new-unlocked state, then builds the row with the completed task still in its old place. After a
 * 0.5 s delay, Update starts the completion sequence: that card fades out, and the remaining and
 * newly unlocked cards move into their new slots. Info changes that arrive during this are held in
 * _updateView and applied once the sequence ends.
 */
using QuabeRex.Actions;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapUITask : MapUIBase
{
	/// <summary>
	/// Horizontal space between adjacent cards, in holder units.
	/// </summary>
	private const float ITEM_GAP = 4f;

	public MapUIGift mapUIGift;

	public Transform commingsoon;

	[SerializeField]
	private MapUITaskItem _itemPrefab;

	[SerializeField]
	private GameObject _itemVideoAds;

	[SerializeField]
	private AdsButtonTask _adsButton;

	/// <summary>
	/// Countdown before the completion sequence starts; Show resets it to 0.5 s and Update
	/// subtracts frame time from it.
	/// </summary>
	private float _actionTime = 0.5f;

	private CurveTemplate _commingSoonCurveIn;

	private CurveTemplate _commingSoonCurveOut;

	/// <summary>
	/// The last visible card node; nodes after it are pooled and hidden. Null means no card is
	/// shown.
	/// </summary>
	public LinkedListNode<MapUITaskItem> lastActiveItem;

	private RectTransform _itemsHolder;

	private float _itemWidth;

	public bool itemClicked;

	/// <summary>
	/// Set by OnInfoChanged; Update rebuilds the view from it only when _isAction is false.
	/// </summary>
	private bool _updateView;

	/// <summary>
	/// True while the completion sequence is pending or running; deferred rebuilds wait until it is
	/// cleared.
	/// </summary>
	private bool _isAction;

	/// <summary>
	/// Snapshot taken in Show and read for the whole sequence, because the user's own copy is
	/// cleared right after copying.
	/// </summary>
	public TaskLastAndNewState taskLastAndNewState;

	public LinkedList<MapUITaskItem> allItems = new LinkedList<MapUITaskItem>();

	/// <summary>
	/// Set by Hide, so neither a pending countdown nor a fade callback starts a relayout
	/// afterwards.
	/// </summary>
	private bool _hided;

	private MapUITaskItem _fadeAwayTask;

	[SerializeField]
	private TutorialedObj _adsTutorial;

	private bool _isPlayingAdsTuto;

	public MapUITaskItem itemToRemove;

	public int newAddCount;

	public bool IsAction
	{
		get
		{
			return _isAction;
		}
		set
		{
			_isAction = value;
		}
	}

	public override void Show()
	{
		base.Show();
		itemClicked = false;
		_hided = false;
		_fadeAwayTask = null;
		_adsButton.CheckVisibleAndSetActive(true);
		AdsButtonTask.forceShow = false;
		// The state is copied before the user's copy is cleared, so each completion is animated on
		// one Show only.
		taskLastAndNewState = QuabeRex.Singleton<GameManager>.Instance.User.taskLastAndNewState.Copy();
		QuabeRex.Singleton<GameManager>.Instance.User.taskLastAndNewState.ClearTaskLastAndNewState();
		_itemVideoAds.SetActive(_adsButton.gameObject.activeSelf);
		ClearCurveTemplates();
		lastActiveItem = null;
		_isAction = true;
		_actionTime = 0.5f;
		UpdateView();
		if (commingsoon.gameObject.activeSelf)
		{
			// The panel is placed 3000 units to the right; the in-curve, with distanceX -3000,
			// moves it back into view.
			float offScreenDistance = 3000f;
			_commingSoonCurveIn.target.localPosition = Vector3.right * offScreenDistance;
			_commingSoonCurveIn.isExecute = true;
		}
		else if (lastActiveItem != null)
		{
			// Slides in every card from the first through lastActiveItem with a rising index, then
			// the ad card at the next index.
			int slideIndex = 0;
			LinkedListNode<MapUITaskItem> node = allItems.First;
			do
			{
				node.Value.SlideIn(slideIndex, _itemWidth);
				slideIndex++;
				node = node.Next;
			}
			while (node != null && node != lastActiveItem.Next);
			if (_adsButton.gameObject.activeSelf)
			{
				_adsButton.SlideIn(slideIndex, _itemWidth);
			}
		}
		mapUIGift.Show();
		foreach (MapUITaskItem card in allItems)
		{
			card.flyAnimationTargetWorld = Vector3.zero;
		}
		// Fly targets are computed only when more than one card is visible; otherwise they stay at
		// Vector3.zero.
		if (lastActiveItem == null || lastActiveItem.Value == allItems.First.Value)
		{
			return;
		}
		UserModel user = QuabeRex.Singleton<GameManager>.Instance.User;
		List<string> tasks = user.GetTasks(TaskStatus.Active, TaskStatus.Build);
		int slotCount = _adsButton.gameObject.activeSelf ? 1 : 0;
		slotCount += tasks.Count;
		int slotIndex = 0;
		foreach (MapUITaskItem card in allItems)
		{
			if (!(card.taskKey == taskLastAndNewState.LastCompleteTask))
			{
				Vector3 localPosition = card.transform.localPosition;
				// Each card except the completed one gets its final centred slot. Example: card
				// width 200, two tasks plus the ad card gives slotCount 3, so slot 0 is at -300 +
				// 100 = -200, slot 1 at 4 and slot 2 at 208.
				localPosition.x = (0f - _itemWidth) * (float)slotCount * 0.5f + _itemWidth * 0.5f + (float)slotIndex * (_itemWidth + ITEM_GAP);
				card.flyAnimationTargetWorld = _itemsHolder.TransformPoint(localPosition);
				slotIndex++;
			}
			if (card == lastActiveItem.Value)
			{
				break;
			}
		}
	}

	public override void Hide(float delay, HopEnvStatus status = HopEnvStatus.destroyed, string cutscene = null, CutsceneStartType type = CutsceneStartType.settingFlySeqenceEnded)
	{
		_hided = true;
		if (_fadeAwayTask != null)
		{
			// Stops the fading card; because _hided is now set, its completion callback will not
			// relayout either.
			_fadeAwayTask.gameObject.StopAllActions();
		}
		_fadeAwayTask = null;
		ClearCurveTemplates();
		if (commingsoon.gameObject.activeSelf)
		{
			_commingSoonCurveOut.isExecute = true;
		}
		else if (lastActiveItem != null)
		{
			int slideIndex = 0;
			LinkedListNode<MapUITaskItem> node = allItems.First;
			do
			{
				node.Value.SlideOut(slideIndex, _itemWidth);
				slideIndex++;
				node = node.Next;
			}
			while (node != null && node != lastActiveItem.Next);
			if (_adsButton.gameObject.activeSelf)
			{
				_adsButton.SlideOut(slideIndex, _itemWidth);
			}
		}
		lastActiveItem = null;
		mapUIGift.Hide();
		base.Hide(delay, status, cutscene, type);
	}

	private void OnAdsTutoBegin()
	{
		_isPlayingAdsTuto = true;
		UpdateHolderSize();
	}

	private void OnAdsTutoEnd()
	{
		_isPlayingAdsTuto = false;
	}

	protected override void Awake()
	{
		base.Awake();
		_adsTutorial.onBegin += OnAdsTutoBegin;
		_adsTutorial.onEnd += OnAdsTutoEnd;
		// The prefab itself is the first pooled card and a clone is the second. The prefab's
		// parent is the row holder and its width is the card width. The prefab is parked at x 4000
		// until UpdateView places it.
		_itemPrefab.mapUiTask = this;
		_itemsHolder = _itemPrefab.transform.parent.GetComponent<RectTransform>();
		_itemWidth = _itemPrefab.GetComponent<RectTransform>().sizeDelta.x;
		CreateCommingSoonCurve();
		allItems.AddLast(_itemPrefab);
		allItems.AddLast(CreateItem());
		_itemPrefab.transform.localPosition = new Vector3(4000f, _itemPrefab.transform.localPosition.y, _itemPrefab.transform.localPosition.z);
		QuabeRex.EventManager.RegisterEvent("ADS_BUTTON_HIDE", OnRewardBoxAdsButtonHide);
	}

	private void CreateCommingSoonCurve()
	{
		float offScreenDistance = 3000f;
		CurveTemplate curve = AssetUtility.CreateCurveTemplate("window2_in");
		curve.target = commingsoon.GetChild(0);
		curve.info.duration = 0.7666667f;
		curve.info.distanceX = 0f - offScreenDistance;
		curve.info.autoDestroy = false;
		_commingSoonCurveIn = curve;
		curve = AssetUtility.CreateCurveTemplate("window2_out");
		curve.target = commingsoon.GetChild(0);
		curve.info.duration = 1f / 3f;
		curve.info.distanceX = 0f - offScreenDistance;
		curve.info.autoDestroy = false;
		_commingSoonCurveOut = curve;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		_adsTutorial.onBegin -= OnAdsTutoBegin;
		_adsTutorial.onEnd -= OnAdsTutoEnd;
		QuabeRex.EventManager.UnregisterEvent("ADS_BUTTON_HIDE", OnRewardBoxAdsButtonHide);
	}

	private void ShowNextActiveItem(string taskKey, int animIndex)
	{
		// Advances to the next pooled node, or the first when none is active, and adds a fresh
		// card when the pool is used up. The card is reset to the task and moved off screen by
		// animIndex, ready to slide in.
		LinkedListNode<MapUITaskItem> node = (lastActiveItem == null) ? allItems.First : (lastActiveItem = lastActiveItem.Next);
		if (node == null)
		{
			MapUITaskItem newItem = CreateItem();
			allItems.AddLast(newItem);
			node = allItems.Last;
		}
		MapUITaskItem item = node.Value;
		item.gameObject.SetActive(true);
		item.ResetView(taskKey);
		item.SetContentOutScreenPos(animIndex, _itemWidth);
		lastActiveItem = node;
	}

	private void Update()
	{
		if (_isAction && _actionTime > 0f && !_hided)
		{
			_actionTime -= Time.deltaTime;
			if (_actionTime <= 0f)
			{
				// When the countdown runs out, a recorded completion (UI index 0 or more) starts
				// the fade and relayout; otherwise the sequence simply ends.
				if (taskLastAndNewState.LastCompleteTaskUiIndex >= 0)
				{
					TaskCompleteKey(taskLastAndNewState.LastCompleteTask);
				}
				else
				{
					_isAction = false;
				}
			}
		}
		if (!_isAction && _updateView)
		{
			UpdateView();
		}
		if (Input.GetKeyDown(KeyCode.Space))
		{
			TaskComplete(itemToRemove);
		}
	}

	/// <summary>
	/// Counts the cards before item, skipping the completed task's card because that card leaves
	/// the row; returns -1 if item is not in the list.
	/// </summary>
	public int GetItemIndex(MapUITaskItem item)
	{
		List<string> tasks = QuabeRex.Singleton<GameManager>.Instance.User.GetTasks(TaskStatus.Active, TaskStatus.Build);
		int index = 0;
		foreach (MapUITaskItem card in allItems)
		{
			if (item == card)
			{
				return index;
			}
			if (card.taskKey != taskLastAndNewState.LastCompleteTask)
			{
				index++;
			}
		}
		return -1;
	}

	private void RefreshViewListWithAnimation(MapUITaskItem taskNeadRemove)
	{
		_isAction = false;
		// A completed task that is in a group but is not the group's last keeps its card, so
		// nothing is removed.
		if (taskNeadRemove != null && TaskConfig.Current.IsInGroup(taskNeadRemove.taskKey) && !TaskConfig.Current.IsGroupLast(taskNeadRemove.taskKey))
		{
			taskNeadRemove = null;
		}
		if (taskNeadRemove != null)
		{
			taskNeadRemove.gameObject.SetActive(false);
		}
		List<string> newUnlockedTask = taskLastAndNewState.NewUnlockedTask;
		for (int i = 0; i < newUnlockedTask.Count; i++)
		{
			// Only standalone tasks, or the first task of a group, get a new card.
			if (!TaskConfig.Current.IsInGroup(newUnlockedTask[i]) || TaskConfig.Current.IsGroupFirst(newUnlockedTask[i]))
			{
				ShowNextActiveItem(newUnlockedTask[i], i);
			}
		}
		LinkedListNode<MapUITaskItem> leftNode = null;
		LinkedListNode<MapUITaskItem> rightNode = null;
		if (taskNeadRemove != null)
		{
			// The removed card moves to the end of the list as a spare. Its former neighbours are
			// kept so movement spreads out from the gap, and lastActiveItem first steps back if it
			// pointed at that card.
			if (taskNeadRemove == lastActiveItem.Value)
			{
				lastActiveItem = lastActiveItem.Previous;
			}
			LinkedListNode<MapUITaskItem> removedNode = allItems.Find(taskNeadRemove);
			allItems.AddLast(taskNeadRemove);
			leftNode = removedNode.Previous;
			rightNode = removedNode.Next;
			allItems.Remove(removedNode);
		}
		else
		{
			// With nothing removed, every card moves in order from the left.
			rightNode = allItems.First;
		}
		// World positions are cached before the holder is resized and new slot x values are set.
		// Each card then gets its cached world position back, and MoveContent takes it from there.
		foreach (MapUITaskItem card in allItems)
		{
			card.CacheWorldPosition();
		}
		if (_adsButton.gameObject.activeSelf)
		{
			_adsButton.CacheWorldPosition();
		}
		UpdateHolderSize();
		int index = 0;
		foreach (MapUITaskItem card in allItems)
		{
			UpdateItemX(card.GetComponent<RectTransform>(), index);
			card.RestoreCachedWorldPosition();
			index++;
		}
		if (_adsButton.gameObject.activeSelf)
		{
			UpdateItemX(_itemVideoAds.GetComponent<RectTransform>(), (lastActiveItem == null) ? 0 : (GetItemIndex(lastActiveItem.Value) + 1));
			_adsButton.RestoreCachedWorldPosition();
		}
		int moveIndex = 0;
		// moveIndex is the distance from the gap on each side; the ad card takes the next index
		// after the right-hand cards.
		while (leftNode != null)
		{
			leftNode.Value.MoveContent(moveIndex);
			leftNode = leftNode.Previous;
			moveIndex++;
		}
		moveIndex = 0;
		while (rightNode != null)
		{
			rightNode.Value.MoveContent(moveIndex);
			rightNode = rightNode.Next;
			moveIndex++;
		}
		if (_adsButton.gameObject.activeSelf)
		{
			_adsButton.MoveContent(moveIndex);
		}
		List<string> tasks = QuabeRex.Singleton<GameManager>.Instance.User.GetTasks(TaskStatus.Active, TaskStatus.Build);
		// When no Active or Build task remains and no card was clicked, the coming-soon panel
		// slides in from 3000 units to the right.
		if (tasks.Count == 0 && !itemClicked)
		{
			commingsoon.gameObject.SetActive(true);
			float offScreenDistance = 3000f;
			_commingSoonCurveIn.target.localPosition = Vector3.right * offScreenDistance;
			_commingSoonCurveIn.isExecute = true;
		}
	}

	private void TaskCompleteKey(string taskKey)
	{
		if (string.IsNullOrEmpty(taskKey))
		{
			TaskComplete(null);
			return;
		}
		foreach (MapUITaskItem card in allItems)
		{
			// Matches the first card that has a taskItem and this key; with no match the relayout
			// still runs, with nothing removed.
			if (!(card.taskItem == null) && !(taskKey != card.taskKey))
			{
				TaskComplete(card);
				return;
			}
		}
		TaskComplete(null);
	}

	private void TaskComplete(MapUITaskItem task)
	{
		if (task == null)
		{
			RefreshViewListWithAnimation(task);
			return;
		}
		_fadeAwayTask = task;
		// The relayout waits for the fade to finish and is skipped if the panel was hidden in the
		// meantime.
		task.FadeAway(delegate
		{
			_fadeAwayTask = null;
			if (!_hided)
			{
				RefreshViewListWithAnimation(task);
			}
		});
	}

	public void OnInfoChanged(object changeValue)
	{
		// Changes that arrive after a card was clicked do not schedule a rebuild.
		if (!itemClicked)
		{
			_updateView = true;
		}
	}

	private void ClearCurveTemplates()
	{
		foreach (MapUITaskItem card in allItems)
		{
			card.StopCurves();
		}
		_commingSoonCurveIn.isExecute = false;
		_commingSoonCurveOut.isExecute = false;
	}

	private MapUITaskItem CreateItem()
	{
		// Clones the prefab under the same holder, resets it to unit scale, zero position and
		// rotation, and links it back to this panel.
		GameObject itemObject = UnityEngine.Object.Instantiate(_itemPrefab.gameObject);
		itemObject.transform.SetParent(_itemPrefab.transform.parent);
		itemObject.transform.localScale = Vector3.one;
		itemObject.transform.localPosition = Vector3.zero;
		itemObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
		MapUITaskItem item = itemObject.GetComponent<MapUITaskItem>();
		item.mapUiTask = this;
		item.flyAnimationTargetWorld = Vector3.zero;
		return item;
	}

	public void UpdateView()
	{
		UserModel user = QuabeRex.Singleton<GameManager>.Instance.User;
		List<string> tasks = user.GetTasks(TaskStatus.Active, TaskStatus.Build);
		List<string> newUnlockedTask = taskLastAndNewState.NewUnlockedTask;
		// Newly unlocked cards are left out here; RefreshViewListWithAnimation adds them later
		// through ShowNextActiveItem so they slide in.
		foreach (string item in newUnlockedTask)
		{
			if (!TaskConfig.Current.IsInGroup(item) || TaskConfig.Current.IsGroupFirst(item))
			{
				tasks.Remove(item);
			}
		}
		// If the completed task owns a card, it goes back at its old UI index, clamped to the end,
		// so the row first looks as it did before completion. Example: tasks [A, B] with index 1
		// gives [A, X, B].
		if (!string.IsNullOrEmpty(taskLastAndNewState.LastCompleteTask) && (!TaskConfig.Current.IsInGroup(taskLastAndNewState.LastCompleteTask) || TaskConfig.Current.IsGroupLast(taskLastAndNewState.LastCompleteTask)))
		{
			if (taskLastAndNewState.LastCompleteTaskUiIndex > tasks.Count)
			{
				tasks.Insert(tasks.Count, taskLastAndNewState.LastCompleteTask);
			}
			else
			{
				tasks.Insert(taskLastAndNewState.LastCompleteTaskUiIndex, taskLastAndNewState.LastCompleteTask);
			}
			if (taskLastAndNewState.LastCompleteTaskUiIndex == 0)
			{
				allItems.Remove(_itemPrefab);
				allItems.AddAfter(allItems.First, _itemPrefab);
			}
			else if (taskLastAndNewState.LastCompleteTaskUiIndex > 0)
			{
				allItems.Remove(_itemPrefab);
				allItems.AddFirst(_itemPrefab);
			}
		}
		UpdateHolderSize(tasks.Count);
		lastActiveItem = null;
		int i;
		for (i = 0; i < tasks.Count; i++)
		{
			MapUITaskItem mapUITaskItem = null;
			// Walks the pool, showing reused cards and cloning one when the end is reached, so
			// card i shows tasks[i] in slot i.
			if (lastActiveItem == allItems.Last)
			{
				mapUITaskItem = CreateItem();
				allItems.AddLast(mapUITaskItem);
				lastActiveItem = allItems.Last;
			}
			else
			{
				lastActiveItem = ((lastActiveItem == null) ? allItems.First : lastActiveItem.Next);
				lastActiveItem.Value.gameObject.SetActive(true);
			}
			lastActiveItem.Value.ResetView(tasks[i]);
			UpdateItemX(lastActiveItem.Value.GetComponent<RectTransform>(), i);
		}
		// The ad card takes the slot after the last task; pooled cards past lastActiveItem are
		// hidden.
		UpdateItemX(_itemVideoAds.GetComponent<RectTransform>(), i);
		for (LinkedListNode<MapUITaskItem> node = ((lastActiveItem == null) ? allItems.First : lastActiveItem.Next); node != null; node = node.Next)
		{
			node.Value.gameObject.SetActive(false);
		}
		// Coming soon shows only when there are no tasks and nothing new is about to slide in.
		commingsoon.gameObject.SetActive(tasks.Count == 0 && newUnlockedTask.Count == 0);
		_updateView = false;
	}

	private void UpdateHolderSize(int itemsCount)
	{
		// The holder width is one card width per item, plus one for an active ad card. Above 1920
		// the holder shifts by half the overflow: right normally, left while the ad tutorial
		// plays. Example: card width 200 and 11 items give 2200, a shift of ±140.
		if (_itemVideoAds.activeSelf)
		{
			itemsCount++;
		}
		float width = _itemWidth * (float)itemsCount;
		_itemsHolder.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
		if (width > 1920f)
		{
			_itemsHolder.anchoredPosition = ((!_isPlayingAdsTuto) ? new Vector2((width - 1920f) * 0.5f, _itemsHolder.anchoredPosition.y) : new Vector2((0f - (width - 1920f)) * 0.5f, _itemsHolder.anchoredPosition.y));
		}
	}

	public void UpdateHolderSize()
	{
		// Counts the visible cards, from the first through lastActiveItem inclusive; the count is
		// zero when none is active.
		int count = 0;
		if (lastActiveItem != null)
		{
			foreach (MapUITaskItem card in allItems)
			{
				count++;
				if (card == lastActiveItem.Value)
				{
					break;
				}
			}
		}
		UpdateHolderSize(count);
	}

	private void UpdateItemX(RectTransform itemTrans, int index)
	{
		Vector2 anchoredPosition = itemTrans.anchoredPosition;
		// Slot 0 sits half a card in from the holder's left edge, and each later slot adds one
		// card width plus ITEM_GAP. Example: holder 600 and card 200 put slot 0 at -200 and slot 1
		// at 4.
		anchoredPosition.x = (0f - _itemsHolder.rect.width) * 0.5f + _itemWidth * 0.5f + (float)index * (_itemWidth + ITEM_GAP);
		itemTrans.anchoredPosition = anchoredPosition;
	}

	public void OnRewardBoxAdsButtonHide()
	{
		// The reward box's ad button has gone, so the ad card is hidden and the row is rebuilt
		// without its slot.
		_itemVideoAds.SetActive(false);
		UpdateView();
	}
}
