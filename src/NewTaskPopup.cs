/*
 * Shows newly available task icons in a fixed ring of popup items. Task ids arrive through an
 * event and wait in a queue. Once pleaseShow is set, Update hands ids to ring items after 0.5
 * seconds free of overlay boxes and blocking cutscenes. showingFirst is the newest displayed item
 * and showingLast the oldest, and the window runs forward from first to last with Next, wrapping
 * around the ring. Items drive their own animations and call back into this window, and HideAll
 * slides everything out.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Actions;
using UnityEngine;

public class NewTaskPopup : MonoBehaviour
{
    public const string HIDE_NEW_TASK_POPUP = "HIDE_NEW_TASK_POPUP";

    [SerializeField] private NewTaskPopupItem _itemPrefab;

    /// <summary>
    /// Ring of maxCount items with the serialized prefab first; Next and Pre wrap at both ends.
    /// </summary>
    public LinkedList<NewTaskPopupItem> itemsAll = new LinkedList<NewTaskPopupItem>();

    private float _waitBeforeShow = DEFAULT_WAIT_TIME;
    private const float DEFAULT_WAIT_TIME = 0.5f;

    /// <summary>
    /// Task ids waiting for a free item, shown oldest first.
    /// </summary>
    private LinkedList<string> _neadToShowTaskIds = new LinkedList<string>();
    private bool _pleaseShow;
    public int maxCount;
    public LinkedListNode<NewTaskPopupItem> showingFirst;
    public LinkedListNode<NewTaskPopupItem> showingLast;
    public int showCount = 1;
    [HideInInspector] public float itemDefaultLocalPosY;
    /// <summary>
    /// Number of running cutscenes whose start type is in CutsceneStartType.Block; while it is
    /// above zero nothing new appears.
    /// </summary>
    public int cutSceneCount;
    private bool beginCheck;

    /// <summary>
    /// Wraps past the end to the first item, so with three items Next(last) is the first.
    /// </summary>
    public LinkedListNode<NewTaskPopupItem> Next(LinkedListNode<NewTaskPopupItem> node)
    {
        if (node.Next == null)
        {
            return itemsAll.First;
        }
        return node.Next;
    }

    public LinkedListNode<NewTaskPopupItem> Pre(LinkedListNode<NewTaskPopupItem> node)
    {
        if (node.Previous == null)
        {
            return itemsAll.Last;
        }
        return node.Previous;
    }

    public void OnCutsceneFinished(CinemaDirector.Cutscene cutscene, CutsceneStartType startType)
    {
        // Counted only for blocking start types, matching the increment in OnCutsceneStart so the
        // count returns to zero.
        if (CutsceneStartType.Block.Has(startType))
        {
            --cutSceneCount;
        }

        // The end of a Task cutscene starts the display of queued ids. With none queued, whatever
        // is showing is hidden.
        if (startType == CutsceneStartType.Task)
        {
            if (_neadToShowTaskIds.Count > 0)
            {
                pleaseShow = true;
            }
            else
            {
                HideAll();
            }
        }
    }

    public void OnCutsceneStart(CinemaDirector.Cutscene cutscene, CutsceneStartType startType)
    {
        if (CutsceneStartType.Block.Has(startType))
        {
            ++cutSceneCount;
        }
    }

    public bool pleaseShow
    {
        get { return _pleaseShow; }
        set
        {
            _pleaseShow = value;
            if (_pleaseShow)
            {
                // Restarts the 0.5 s delay each time showing is requested.
                _waitBeforeShow = DEFAULT_WAIT_TIME;
            }
        }
    }

    public void NewTaskComming(string id)
    {
        // Only queues the id; display starts once pleaseShow is set.
        Singleton<GameManager>.Instance.User.NewTaskAvailable = true;
        _neadToShowTaskIds.AddLast(id);
    }

    void OnDestroy()
    {
        // Unregisters exactly what Awake registered, so the handlers do not outlive the object.
        EventManager.UnregisterEvent<string>(TaskInfo.NewTaskEvent, NewTaskComming);
        EventManager.UnregisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
        EventManager.UnregisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneStartEvent, OnCutsceneStart);
        EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
        ModelBinder<string>.Unbind(HIDE_NEW_TASK_POPUP, HideAll);
    }

    void Awake()
    {
        EventManager.RegisterEvent<string>(TaskInfo.NewTaskEvent, NewTaskComming);
        EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
        EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneStartEvent, OnCutsceneStart);
        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
        ModelBinder<string>.Bind(HIDE_NEW_TASK_POPUP, HideAll);
        // The prefab's y is the resting position that every item returns to when reset to None.
        itemDefaultLocalPosY = _itemPrefab.transform.localPosition.y;
        _itemPrefab.SetState(NewTaskPopupItem.State.None);
        _itemPrefab.container = this;
        // The scene's prefab instance is the first ring item, followed by maxCount-1 clones. Each
        // item's pre points at its ring predecessor and the first's at the last, so pre matches
        // Pre(). With maxCount 0 or 1 the ring holds only the prefab, whose pre is itself.
        itemsAll.AddLast(_itemPrefab);

        NewTaskPopupItem pre = _itemPrefab;
        for (int i = 1; i < maxCount; ++i)
        {
            NewTaskPopupItem newItem = Instantiate(_itemPrefab);
            newItem.transform.SetParent(transform);
            newItem.transform.localScale = _itemPrefab.transform.localScale;
            newItem.transform.localPosition = _itemPrefab.transform.localPosition;
            newItem.transform.localRotation = _itemPrefab.transform.localRotation;
            newItem.name = "item" + (i + 1);
            newItem.pre = pre;
            newItem.container = this;
            newItem.SetState(NewTaskPopupItem.State.None);
            itemsAll.AddLast(newItem);
            pre = newItem;
        }

        itemsAll.First.Value.pre = itemsAll.Last.Value;
    }

    public void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        if (status == HopEnvStatus.Editer)
        {
            HideAll();
        }
    }

    void Update()
    {
        if (!pleaseShow)
        {
            return;
        }

        // When the user flag has been cleared, as an item click does, everything is hidden.
        if (!Singleton<GameManager>.Instance.User.NewTaskAvailable)
        {
            HideAll();
            return;
        }
        //宝箱和赏金等超出界面打开后 新任务栏发生位移的问题 暂时没有有更好的方法
        if (UIBoxOverlay.HasBox())
        {
            // An expired timer means items are already on screen, so they are hidden. Otherwise
            // the timer keeps resetting, and display begins 0.5 s after the box closes.
            if (_waitBeforeShow <= 0)
            {
                HideAll();
                return;
            }
            _waitBeforeShow = DEFAULT_WAIT_TIME;
            return;
        }

        // Blocking cutscenes follow the same rule as an overlay box.
        if (this.cutSceneCount > 0)
        {
            if (_waitBeforeShow <= 0)
            {
                HideAll();
                return;
            }
            _waitBeforeShow = DEFAULT_WAIT_TIME;
            return;
        }

        // Counts down only on frames with no blocker; at 60 fps about 30 frames pass before items
        // appear.
        _waitBeforeShow -= Time.deltaTime;
        if (_waitBeforeShow > 0)
        {
            return;
        }

        // The oldest item has slid out back to None, so the window shrinks by one. If it was the
        // only item, showing stops.
        if (showingLast != null && showingLast.Value.TestState(NewTaskPopupItem.State.None))
        {
            if (showingLast == showingFirst)
            {
                //确实可以隐藏了
                pleaseShow = false;
                showingFirst = null;
                showingLast = null;
            }
            else
            {
                showingLast = Pre(showingLast);
            }
        }

        // FillFirst adds the next queued id at the front, then UpdateLast moves older items to
        // make room.
        FillFirst();
        UpdateLast();
    }

    private void FillFirst()
    {
        //有新的消息
        if (_neadToShowTaskIds.Count > 0)
        {
            // An empty window starts with the ring's first item sliding in. If another id is still
            // queued, the recursive call puts it into the ring predecessor as a Waiting item.
            if (showingFirst == null)
            {
                showingFirst = itemsAll.First;
                showingLast = showingFirst;
                showingFirst.Value.SetState(NewTaskPopupItem.State.SlideIn);
                string id = _neadToShowTaskIds.First.Value;
                showingFirst.Value.SetIcon(id);
                _neadToShowTaskIds.RemoveFirst();
                FillFirst();

            }
            else if (showingFirst.Value.IsStill() || showingFirst.Value.TestState(NewTaskPopupItem.State.SlideIn))
            {
                // Adds only while a free ring slot remains in front and the front item is Still or
                // sliding in, so at most one item waits. With items A, B and C and A sliding in, C
                // becomes the Waiting front.
                if (Pre(showingFirst) != showingLast)
                {
                    showingFirst = Pre(showingFirst);
                    showingFirst.Value.SetState(NewTaskPopupItem.State.Waiting);
                    string id = _neadToShowTaskIds.First.Value;
                    showingFirst.Value.SetIcon(id);
                    _neadToShowTaskIds.RemoveFirst();
                }
            }
        }
    }

    private void UpdateLast()
    {
        if (showingFirst == null)
        {
            return;
        }
        if (showingFirst == showingLast)
        {
            return;
        }
        // Older items start moving only once a Waiting item sits at the front and every item from
        // there to the oldest is Still.
        if (showingFirst.Value.TestState(NewTaskPopupItem.State.Waiting))
        {
            for (var node = Next(showingFirst); node != showingLast; node = Next(node))
            {
                if (!node.Value.IsStill())
                {
                    return;
                }
            }

            if (showingLast.Value.IsStill())
            {
                // When the window covers the whole ring, the oldest item has no slot below it and
                // slides out; otherwise it moves down. With C Waiting and A Still in a ring of
                // three, A moves down because Next(A) is B.
                if (Next(showingLast) == showingFirst)
                {
                    showingLast.Value.SetState(NewTaskPopupItem.State.SlideOutBeforeEvent);
                }
                else
                {
                    showingLast.Value.SetState(NewTaskPopupItem.State.MoveDownBeforeEvent1);
                }
            }
        }
    }

    public void HideAll()
    {
        // Clears the queue as well, so ids not yet shown are dropped.
        pleaseShow = false;
        _neadToShowTaskIds.Clear();
        if (showingFirst == null)
        {
            return;
        }
        // A Waiting front item was never visible, so it goes straight to None, which also hides
        // its root.
        if (showingFirst.Value.TestState(NewTaskPopupItem.State.Waiting))
        {
            showingFirst.Value.SetState(NewTaskPopupItem.State.None);
        }
        if (showingFirst == showingLast)
        {
            showingFirst.Value.SetState(NewTaskPopupItem.State.SlideOutBeforeEvent);
            showingFirst = null;
            showingLast = null;
            return;
        }

        var node = showingLast;
        var waitDelay = 0.07f;
        var preShowFirst = Pre(showingFirst);
        // Walks from the oldest item back to showingFirst, inclusive. Moving items slide out now,
        // and Still items get staggered remaining times. With three Still items, the oldest leaves
        // after 0.07 s, the next after 0.14 s and the newest after 0.21 s.
        do
        {
            if (node.Value.CouldSlideOut())
            {
                node.Value.SetState(NewTaskPopupItem.State.SlideOutBeforeEvent);
            }
            else if (node.Value.IsStill())
            {
                node.Value.SetRemainShowTime(waitDelay);
                waitDelay += 0.07f;
            }
            node = Pre(node);
        } while (node != preShowFirst);
        showingFirst = null;
        showingLast = null;
    }
}
