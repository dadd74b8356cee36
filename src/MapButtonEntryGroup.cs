/*
 * A map UI group of buttons that slides horizontally into and out of view and moves vertically to
 * the slot its container gives it. It also widens or narrows its content strip to expand or
 * collapse its entries. Init finds the parent MapButtonEntryContainer, the child arrow and
 * content, and the MapButtonEntry children of the content's first child; Update and the state
 * methods depend on these references, so Init has to run first. SetState is the single place where
 * the Hide/SlideIn/Stay/SlideOut state changes, and it notifies the entries and the container.
 * Update animates the positions with curves read from the container.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using QuabeRex.UI;

public class MapButtonEntryGroup : MonoBehaviour {
    /// <summary>
    /// Checked by TryMoveUpOrDown and UnFold; Show sets it to true.
    /// </summary>
    public bool isActive;

    //排序
    [HideInInspector]
    public int index;
    protected RectTransform _rTrans;
    protected MapButtonEntryContainer _container;
    /// <summary>
    /// 箭頭
    /// </summary>
    protected MapButtonGroupArrow _arrow;
    /// <summary>
    /// 項目區 (用於展開和收起)
    /// </summary>
    protected MapButtonEntryGroupContent _content;

    /// <summary>
    /// The width of one entry: used for the content width (count × itemWidth) and for the spacing
    /// of the entries.
    /// </summary>
    public float itemWidth = 130;

    //模式
    private Vector2 _targetAnchroedPos;
    private float _posBefroreMove;
    //用於移動
    private float _slideTime = 0.6f;
    private float _slideTimeCur = 0.6f;
    private float _slideTimeOut = 0.4f;
    private float _posBefroreMoveY;
    private float _moveUpTime = 0.3f;
    /// <summary>
    /// The timer starts at its end, so Update keeps writing the final y each frame. TryMoveUpOrDown
    /// resets it to 0 to start a new vertical move.
    /// </summary>
    private float _moveUpTimeCur = 0.3f;
    /// <summary>
    /// While this is positive, Update only counts it down and runs no animation or debug input.
    /// </summary>
    public float delayTimeSlideInOut = 0f;

    bool _expanded = false;

    public AnimationCurve containerCurveIn
    {
        get { return _container.inCurveAction; }
    }
    public AnimationCurve containerCurveOut
    {
        get { return _container.outCurveAction; }
    }
    public AnimationCurve containerCurveGroupExpand
    {
        get { return _container.groupExpandCurve; }
    }

    private bool expanded
    {
        // Turns the arrow, expands the content to the active entry count or collapses it, and then
        // lays the entries out again for the new mode.
        set
        {
            _expanded = value;
            _arrow.toLeft = _expanded;

            if (_expanded)
            {
                _content.Expand(GetActiveEntriesCount());
            }
            else
            {
                _content.Collapse();
            }
            
            RefreshEntriesTargetX();
        }
        get { return _expanded; }
    }

    //這個參數意義不同 ~ 除非輸入進來的是 True，否則不代表會做任何事情 ~ 這個參數的意思是, 是不是要刪掉這個 GROUP ~ 所以如果輸入是 FALSE 的話，預設就是 DONT CARE ~ 下面都吃同樣邏輯
    public bool notRemoveFromList = false;


    protected virtual void Awake()
    {

    }
    /// <summary>
    /// The order matters: content.Init has to run before expanded = false, because the setter calls
    /// _content.Collapse. At that point entries is still empty, so the layout call in the setter
    /// has no effect, and the call at 622 lays the entries out.
    /// </summary>
    public virtual void Init(int index)
    {
        this.index = index;

        //為了 DEBUG 用的
        gameObjectName = name;

        _container = GetComponentInParent<MapButtonEntryContainer>();
        _arrow = GetComponentInChildren<MapButtonGroupArrow>();
        _content = GetComponentInChildren<MapButtonEntryGroupContent>();

        _content.Init(this, itemWidth, _container.inCurveAction, _container.groupExpandCurve);
        expanded = false;

        _rTrans = GetComponent<RectTransform>();

        // Entries come only from the direct children of the content's first child, in hierarchy
        // order.
        Transform itemContainer = _content.transform.GetChild(0);
        entries = new List<MapButtonEntry>(itemContainer.childCount);
        for (var i = 0; i < itemContainer.childCount; i++)
        {
            MapButtonEntry entry = itemContainer.GetChild(i).GetComponent<MapButtonEntry>();
            entries.Add(entry);
        }

        RefreshEntriesTargetX();
    }

    public List<MapButtonEntry> entries = new List<MapButtonEntry>();
    protected virtual void Update()
    {
        if (delayTimeSlideInOut > 0)
        {
            delayTimeSlideInOut -= Time.deltaTime;
        }
        else
        {
            //DEBUG 用ㄉ ~ 按 S or H 來顯示或隱藏 GROUP ~ 按的透過  EDITOR 出來的 DEBUG FLAG 來來判斷是不是真的要啟動這個功能
            if (_container.debug)
            {
                if (gameObjectName.Contains("Debug"))
                {
                    if (Input.GetKeyDown(KeyCode.S))
                    {
                        Show();
                    }
                    else if (Input.GetKeyDown(KeyCode.H))
                    {
                        Hide();
                    }

                    if (Input.GetKeyDown(KeyCode.A) && gameObjectName.Contains("Debug1"))
                    {
                        Hide();
                    }
                    else if (Input.GetKeyDown(KeyCode.B) && gameObjectName.Contains("Debug2"))
                    {
                        Hide();
                    }
                }
            }

            if (_moveUpTimeCur >= 0)
            {
                _moveUpTimeCur += Time.deltaTime;
                if (_moveUpTimeCur > _moveUpTime)
                    _moveUpTimeCur = _moveUpTime;

                float curPorportion = _moveUpTimeCur / _moveUpTime;
                // The y value runs from the old y toward the target along the container's up
                // curve. For example, with an old y of 0, a target of 100 and a curve value of
                // 0.5, the group is placed at y 50.
                _rTrans.anchoredPosition = new Vector2(_rTrans.anchoredPosition.x, _posBefroreMoveY + ((_targetAnchroedPos.y - _posBefroreMoveY) * _container.upCurveAction.Evaluate(curPorportion)));
            }

            switch (state)
            {
                case State.Hide:
                    break;
                case State.SlideIn:
                    _slideTimeCur += Time.deltaTime;
                    if (_slideTimeCur > _slideTime)
                        _slideTimeCur = _slideTime;
                    
                    float processValue = _slideTimeCur / _slideTime;
                    // x = before + (target − before) × (1 − curve(p)). For a curve going from 0 to
                    // 1, the group starts at the target x and ends at _posBefroreMove. For
                    // example, with before 0, target 800 and a curve value of 0.25, x is 600. The
                    // time is clamped, so p reaches 1 and the state becomes Stay.
                    _rTrans.anchoredPosition = new Vector2(((_posBefroreMove) + ((_targetAnchroedPos.x - _posBefroreMove) * (1 - containerCurveIn.Evaluate(processValue)))), _rTrans.anchoredPosition.y);
                    if (processValue > 0.9999f)
                    {
                        SetState(State.Stay);
                    }
                    break;
                case State.SlideOut:
                    _slideTimeCur += Time.deltaTime;
                    if (_slideTimeCur > _slideTimeOut)
                        _slideTimeCur = _slideTimeOut;
                    
                    processValue = _slideTimeCur / _slideTimeOut;
                    // Slide-out uses the same curve and formula but the shorter _slideTimeOut. Its
                    // target is the container's in-screen x, and when it finishes the state
                    // becomes Hide.
                    _rTrans.anchoredPosition = new Vector2(((_posBefroreMove) + ((_targetAnchroedPos.x - _posBefroreMove) * (1 - containerCurveIn.Evaluate(processValue)))), _rTrans.anchoredPosition.y);
                    if (processValue >= 0.9999f)
                    {
                        SetState(State.Hide);
                    }
                    break;
                case State.Stay:
                    break;
            }


        }
    }

    /// <summary>
    /// Y方向Group的集合 ~ Y方向移動時呼叫 ~ 如果發現現在除了他之外沒有其他GROUP,他將不會作動
    /// </summary>
    public void TryMoveUpOrDown()
    {
        if (!isActive)
            return;
        if (state == State.Hide)
            return;
        float newY = _container.GetY(this);
        if (newY != _rTrans.anchoredPosition.y)
        {
            _posBefroreMoveY = _rTrans.anchoredPosition.y;
            _targetAnchroedPos = new Vector2(_targetAnchroedPos.x, newY);
            _moveUpTimeCur = 0;
        }
    }


    /// <summary>
    /// 當group內ACTIVE ENTRY的數量發生變動
    /// </summary>
    public void RefreshAfterActiveEntriesChanged()
    {
        //告知 CONTENT ~ 調整目前顯示寬度 ( EX, 收回來或放出去 )
        _content.RefreshAfterActiveEntriesChanged(GetActiveEntriesCount());
        
        //告知 ARROW ~ 調整是否可視，以及是否打開
        _arrow.UpdataVisible(GetActiveEntriesCount());
    }

    #region GROUP與外界溝通的UI  ~ 主要溝通的對象為 CONTAINER,或是在不在 CONTAINER 控管內

	/// <summary>
	/// Only a hidden or sliding-out group is reported to the container. A manual show (fromAutoShow
	/// false) also sets notRemoveFromList and re-lays the entries.
	/// </summary>
	public void Show(bool fromAutoShow = false)
    {
        if (state == State.Hide || state == State.SlideOut)
        {
            isActive = true;
            if (!fromAutoShow)
            {
                notRemoveFromList = true;
            }
            _container.OnItemShow(this);
        }
		RefreshAfterActiveEntriesChanged();
		
		
		if (!fromAutoShow)
        {
            RefreshEntriesTargetX();
        }
	}
	
	/// <summary>
	/// Has no effect unless the group is hidden or sliding out. It then puts the group first in the
	/// container before asking for the forced show.
	/// </summary>
	public void ForceShow()
	{
		if (state == State.Hide || state == State.SlideOut)
		{
			_container.SetAsFirstItem(this);
			_container.OnItemForceShow(this);
		}
	}

    public void OnItemShow(MapButtonEntry entry)
    {
        Show();
    }

    /// <summary>
    /// The group hides itself once no entry is showing; otherwise it resizes the content and the
    /// arrow and lays out the remaining entries.
    /// </summary>
    public void OnItemHide(MapButtonEntry entry)
    {
        //確認現在有沒有任何可視的 ENTRY ~ 如果沒有，這個GROUP會自行隱藏起來 ~ 而不 SYNC  NOT REMOVE 進 GROUP 該有的行為
        if (GetActiveEntriesCount() == 0)
        {
            Hide();
        }
        else
        {
            //當item在ACTIVE狀態下被消除，要作動
            RefreshAfterActiveEntriesChanged();
            RefreshEntriesTargetX();
        }
    }

    /// <summary>
    /// When already hidden, the group only informs the container again. When shown or sliding in,
    /// it starts a slide-out. During a slide-out the flags are AND-ed: Hide(true) followed by
    /// Hide(false) leaves false. In every state the group then collapses.
    /// </summary>
    public void Hide(bool notRemoveFromList = false)
    {
        if (state == State.Hide)
        {
            this.notRemoveFromList = notRemoveFromList;
            _container.OnItemHide(this);
        }
        else if (state == State.Stay || state == State.SlideIn)
        {
            this.notRemoveFromList = notRemoveFromList;
            SetState(State.SlideOut);
        }
        else if (state == State.SlideOut)
        {
            this.notRemoveFromList &= notRemoveFromList;
        }

        expanded = false;

        //會改變 ACTIVE,以及行為
        RefreshAfterActiveEntriesChanged();
    }

    #endregion

    /// <summary>
    /// Passes the touch up to the container.
    /// </summary>
    public virtual void AnyEntryTouched()
    {
        _container.AnyEntryTouched();
    }

    #region 移動代理 ( 因為本來控制GROUP的是CONTAINER,但他會受到 CONTAINER 的移動影響，所以自己寫可以解決這個問題 ~ 平常可以不用看 )

    /// <summary>
    /// X的移動營由CONTAINER發出 ~ 作為CONTAINER向FIFO行為準則作出回應的手段。
    /// </summary>
    /// <param name="x"></param>
    public void SetMoveTargetX(float x)
    {
        _targetAnchroedPos.x = x;
        if (state == State.Hide)
        {
            Vector2 pos = _rTrans.anchoredPosition;
            pos.x = x;
            _rTrans.anchoredPosition = pos;
        }
    }


    /// <summary>
    /// Sorting uses MapButtonEntry's default ordering. Position = i × itemWidth, plus i × 170 when
    /// collapsed. For example, with an itemWidth of 130 the entry at index 2 is placed at x 260
    /// when expanded and at 600 when collapsed.
    /// </summary>
    private void RefreshEntriesTargetX()
    {
        entries.Sort();
        for (int i = 0; i < entries.Count; ++i)
        {
			entries[i].SetTargetPosX((i * itemWidth) + (expanded ? 0 : i * 170f));
        }
    }

    /// <summary>
    /// Y的位移目前採用控制的方法是 ~ X 由CONTAINER 接手獨立處理
    /// </summary>
    public void SetMoveTargetY(float y)
    {
        _targetAnchroedPos.y = y;
        if (state == State.Hide)
        {
            Vector2 pos = _rTrans.anchoredPosition;
            pos.y = y;
            _rTrans.anchoredPosition = pos;
        }
    }

    #endregion
    public void Collapse()
    {
        if (!expanded)
            return;

        expanded = false;
    }
    /// <summary>
    /// Expands only an active group that is collapsed and is neither sliding out nor hidden.
    /// </summary>
    public void UnFold()
    {
        if (!isActive)
            return;
        if (expanded)
            return;
        if (state == State.SlideOut || state == State.Hide)
            return;
        expanded = true;
    }
    /// <summary>
    /// 可視的項目數量
    /// </summary>
    /// <returns></returns>
    public int GetActiveEntriesCount()
    {
        int count = 0;
        foreach (var entry in entries)
        {
            if (entry.state == MapButtonEntry.State.Showing)
            {
                count++;
            }
        }

        return count;
    }


    /// <summary>
    /// 箭頭被點到時 ~ 會咻一下移動到空白處讓他打開
    /// </summary>
    public void ArrowClick()
    {
        arrowClicked = true;
        expanded = !expanded;
    }
    bool arrowClicked = false;

    /// <summary>
    /// Any mouse release that does not come from the arrow collapses the group; the flag is cleared
    /// each frame.
    /// </summary>
    private void LateUpdate()
    {
        if (!arrowClicked && Input.GetMouseButtonUp(0))
        {
            Collapse();
        }
        arrowClicked = false;
    }

    #region 轉換訊息 ( 通常不會在用訊息內容開始，而會用狀態傳送 ) 

    public enum State
    {
        Hide,
        SlideIn,
        SlideOut,
        Stay
    }
    /// <summary>
    /// Starts in SlideIn with its timer already at the end, so the first Update past the delay
    /// settles the group and moves it to Stay.
    /// </summary>
    public State state = State.SlideIn;
    string gameObjectName;


    /// <summary>
    /// 內部狀態 ~ 通常不會直接傳送，而是將予判斷 ~ 才進入 ChnageState
    /// </summary>
    /// <param name="s"></param>
    public void SetState(State s)
    {
        //hint:這個函數是號令,控制GROUP行為的(集中化) ~ 通常我們不會直接穿 State ,而是先判斷狀態,才使用GroupState
        //這裡如果正在滑出 ~ 又呼叫新進資料 ~ 為了調整使用者體驗，會把他變成重新進入 STATE 的狀態
        if (state == State.SlideOut)
        {
            if (s != State.SlideOut)
            {
                if (s != State.Hide)
                {
                    if (!notRemoveFromList) //由 OUTSIDE , 該指令, 不是在Force Remove 時進來的,我們為了某些AUTOSHOW的特效想要他進來時不要觸發REMOVE ~ 可是標註不是我想要的,我希望他可是正常顯示！
                        SetState(State.Hide);
                }
            }
        }

        if (state == s)
            return;
        //EX:如果是剛剛從Hide狀態進去SlideIn,回Hide時會發送OnItemHide指令,這時該GROUP才從AutoShowList 中被移除掉！
        ChangedState(state, s);

        state = s;
        // Runs after the assignment, so a group that has just become hidden does not start a
        // vertical move.
        TryMoveUpOrDown();

        switch (state)
        {
            case State.Hide:
                _container.OnItemHide(this);
                break;
            case State.SlideIn:
                // Sets the target to the off-screen x and records the current x as the slide's
                // rest point; see the formula at 679.
                SetMoveTargetX(_container.posXOutScreen);
                _posBefroreMove = _rTrans.anchoredPosition.x;
                _slideTimeCur = 0;
                break;
            case State.SlideOut:
                //當GROUP要SLIDEOUT時,要把其他項目推上去
                _container.OnItemSlideOut(this);

                SetMoveTargetX(_container.poxXInScreen);

                _posBefroreMove = _rTrans.anchoredPosition.x;
                _slideTimeCur = 0;
                break;
            case State.Stay:
                break;
        }
    }

    /// <summary>
    /// Subclasses can override this to react to state changes; by default each entry is told.
    /// </summary>
    protected virtual void ChangedState(State fromState, State toState)
    {
        for (var i = 0; i < entries.Count; i++)
        {
            entries[i].OnGroupStateChanged(fromState, toState);
        }
    }

    /// <summary>
    /// Called by the content's SetState and forwarded to each entry.
    /// </summary>
    public void OnContentStateChanged(MapButtonEntryGroupContent.State fromState,
        MapButtonEntryGroupContent.State toState)
    {
        for (int i = 0; i < entries.Count; i++)
        {
            entries[i].OnContentStateChanged(fromState, toState);
        }
    }
    
    public MapButtonEntryGroupContent.State contentState
    {
        get { return _content.state; }
    }
    #endregion
}
