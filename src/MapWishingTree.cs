/*
 * Drives a wishing tree on the map: picks the tree skin and how many ribbons it shows from the
 * visit count, and animates a newly earned ribbon onto the tree. Visit-count changes and refresh
 * events call ExecRefresh. ExecRefresh asks the config for the stage matching the count and
 * selects the skin and its MapWishingTreeItem; on the owner's map with a new visitor, it holds
 * back the newest ribbon as _targetRibbon. LateUpdate then waits until the whole tree is inside
 * the camera view, plays the ribbon animation and resets the last-visible count. Map loading
 * clears the visibility flag so the check runs again.
 */
using UnityEngine;
using QuabeRex.Actions;
using QuabeRex;
using QuabeRex.Utils;

public class MapWishingTree : MapEnviromentObject
{
    public const string WISHTREE_REFRUSH_EVENT = "WishingTree_ReFrush_Event";
    public WishingTreeModel.WishTreeType wishTreeType = WishingTreeModel.WishTreeType.House;

    /// <summary>
    /// Index of the last shown ribbon; SetRibbonIndex shows ribbons 0 through this index.
    /// </summary>
    public int curRibbonIndex;
    public bool isInTutorial = false;
    public bool wishingTreeCouldBeTap = true;
    public MapWishingTreeItem CurTree;

    /// <summary>
    /// Ribbon still waiting to be animated onto the tree; LateUpdate does nothing while it is null.
    /// </summary>
    protected Transform _targetRibbon;

    /// <summary>
    /// Set once the tree has been fully on screen; it stops LateUpdate from replaying the animation
    /// until a map load or the cheat override clears it.
    /// </summary>
    [SerializeField]
    private bool _treeIsTotalVisible;

    protected override void Awake()
    {
        base.Awake();
        EventManager.RegisterEvent<int>(WishingTreeModel.WISHING_TREE_TAPS_COUNT_CHANGE_EVENT, WishingTreeTapsCountChanged);
        EventManager.RegisterEvent(CinemaDirector.CutSceneSendEvent.CutSceneEvent_RefreshWishingTree.ToString(), Refresh);
        EventManager.RegisterEvent(WISHTREE_REFRUSH_EVENT, Refresh);
        EventManager.RegisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, OnMapLoaded);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.UnregisterEvent<int>(WishingTreeModel.WISHING_TREE_TAPS_COUNT_CHANGE_EVENT, WishingTreeTapsCountChanged);
        EventManager.UnregisterEvent(CinemaDirector.CutSceneSendEvent.CutSceneEvent_RefreshWishingTree.ToString(), Refresh);
        EventManager.UnregisterEvent(WISHTREE_REFRUSH_EVENT, Refresh);
        EventManager.UnregisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, OnMapLoaded);
    }

    private void WishingTreeTapsCountChanged(int visits)
    {
        ExecRefresh(visits);
    }

    /// <summary>
    /// Left empty so outside calls cannot change the skin; ExecRefresh sets the skin through
    /// base.SetSkin.
    /// </summary>
    public override void SetSkin(int index)
    {
        
    }

    public void Refresh()
    {
        if (MapManager.Current != null && MapManager.Current.User != null)
        {
            ExecRefresh(WishingTreeTapsCount());
        }
    }

    protected int WishingTreeTapsCount()
    {
        return MapManager.Current.User.GetDataModel<WishingTreeModel>().GetVisitsNum(wishTreeType);
    }

    protected WishingTreeConfig GetConfig()
    {
        return WishingTreeModel.GetWishingTreeConfig(wishTreeType);
    }

    private void OnMapLoaded(bool changeScene)
    {
        _treeIsTotalVisible = false;
    }

    private void ExecRefresh(int tapsCount)
    {
        if (MapManager.Current == null)
        {
            return;
        }
        // 设置许愿树拜访人数
        if (CheatPanel.wishingTapsCount >= 0)
        {
            tapsCount = CheatPanel.wishingTapsCount;
            _treeIsTotalVisible = false;
        }

        WishingTreeConfigItem item = null;
        int treeVersion = 0;
        if (MapManager.Current.IsSelfMap())
        {
            if (!WishingTreeModel.IsUnlock(wishTreeType))
            {
                base.SetSkin(-1);
                return;
            }
            //检查当前许愿树解锁的配置信息
            item = GetConfig().GetCurTreeConfigItem(tapsCount);
            if (item == null)
            {
                return;
            }
            treeVersion = item.treeVersion;
            base.SetSkin(item.treeVersion);
            CurTree = GetSkin(treeVersion).GetComponent<MapWishingTreeItem>();
            // Integer division gives one ribbon per tapsPerRibbon visits above the stage start:
            // realRibbonCountMin 2, minTaps 10, tapsPerRibbon 3 and 17 taps give 2 + 7 / 3 = 4.
            curRibbonIndex = item.realRibbonCountMin + (tapsCount - item.minTaps) / item.tapsPerRibbon;

            if (GameManager.Instance.User.GetDataModel<WishingTreeModel>().HasNewVisitorWishingTree(wishTreeType))
            {
                // With a new visitor the newest ribbon becomes the target and the index drops by
                // one, so SetRibbonIndex keeps that ribbon hidden until the animation reveals it.
                _targetRibbon = CurTree.GetRibbon(curRibbonIndex);
                curRibbonIndex--;
            }
            else
            {
                _targetRibbon = null;
            }

            CurTree.SetFlyNodeVisiable(false);
            CurTree.SetRibbonIndex(curRibbonIndex);
        }
        else
        {
            // Another user's map checks that user's unlock state and shows the count's ribbons
            // directly, with no fly setup.
            if (!WishingTreeModel.IsUnlock(MapManager.Current.User, wishTreeType))
            {
                base.SetSkin(-1);
                return;
            }

            item = GetConfig().GetCurTreeConfigItem(tapsCount);
            if (item == null)
            {
                return;
            }
            treeVersion = item.treeVersion;
            curRibbonIndex = item.realRibbonCountMin + (tapsCount - item.minTaps) / item.tapsPerRibbon;
            base.SetSkin(item.treeVersion);
            CurTree = GetSkin(treeVersion).GetComponent<MapWishingTreeItem>();
            CurTree.SetFlyNodeVisiable(false);
            CurTree.SetRibbonIndex(curRibbonIndex);
        }
    }

    protected virtual void PlayRibbonAnimation()
    {
        // The fly ribbon copies the target's flip and takes its sprite name as the skin, so it
        // looks like the ribbon it will become.
        var ribbonFlipped = _targetRibbon.Find("Ribbon").GetComponent<SpriteRenderer>().flipX;
        CurTree.ResetFlyRibbonTrans(ribbonFlipped);
        CurTree.ribbonNeadToShow = _targetRibbon.gameObject;
        CurTree.SetFlyRibbonAnimation(_targetRibbon.Find("Ribbon").GetComponent<SpriteRenderer>().sprite.name);
        CurTree.SetFlyNodeVisiable(true);

        CurveTemplate flyCurve = AssetUtility.CreateCurveTemplate("Sidai_flying");
        if (CurTree.flyNode == null)
        {
            MTDebug.LogError("flyNode为空！！curTree.name : " + CurTree.name);
            return;
        }
        flyCurve.target = CurTree.flyNode;
        // The curve distances are the offset from the fly node to the target ribbon, both measured
        // in the fly node's parent space.
        Vector3 to = flyCurve.target.parent.InverseTransformPoint(_targetRibbon.position);
        flyCurve.info.distanceX = to.x - flyCurve.target.localPosition.x;
        flyCurve.info.distanceY = to.y - flyCurve.target.localPosition.y;
        flyCurve.info.distanceZ = to.z - flyCurve.target.localPosition.z;
        flyCurve.info.scaleX = 1f;
        flyCurve.info.scaleY = 1f;
        flyCurve.info.path = -1;
        // Rotation is taken relative to the flyer's start angle and wrapped into -180..180: a
        // ribbon at 30° gives 30 - 60 = -30, then (-30 % 360 + 360) % 360 = 330, then 330 - 360 =
        // -30.
        float f = _targetRibbon.Find("Ribbon").localRotation.eulerAngles.z - MapWishingTreeItem.ROTATION_FORM_ANIM;
        f %= 360f; f += 360f; f %= 360f;
        if(f > 180f)
        {
            f -= 360f;
        }
        flyCurve.info.rotationZ = (int)f;
        flyCurve.isExecute = true;
        // On arrival the fly node snaps onto the ribbon and the real ribbon fades in; clearing
        // _targetRibbon ends the LateUpdate polling.
        flyCurve.endCallBack += delegate ()
        {
            if (_targetRibbon == null) {
                MTDebug.LogError("_targetRibbon is null");
                return;
            }
            if (CurTree == null) {
                MTDebug.LogError("CurTree is null");
                return;
            }
            if (CurTree.ribbonNeadToShow == null) {
                MTDebug.LogError("CurTree.ribbonNeadToShow is null");
                return;
            }
            if (flyCurve == null)
            {
                MTDebug.LogError("_flyCurve is null!");
                return;
            }
            flyCurve.target.position = _targetRibbon.position;
            CurTree.ShowRibbon();
            _targetRibbon = null;
        };
    }
    
    private void ResetAddCount()
    {
        GameManager.Instance.User.GetDataModel<WishingTreeModel>().ResetWishingTreeLastVisibleCount(wishTreeType);
    }

    private void LateUpdate()
    {
        if (GameManager.Instance.IsActiveMapScene() == false)
        {
            return;
        }
        if(_treeIsTotalVisible)
        {
            return;
        }
        if(_targetRibbon == null)
        {
            return;
        }
        var camera = Camera.main;
        var orthographicSize = camera.orthographicSize;
        // The view's half-width is the orthographic size times the aspect ratio: size 5 on a
        // 1920×1080 screen gives about 8.89.
        var orthographicSizeX = orthographicSize * Screen.width / Screen.height;
        var minOrthoX = camera.transform.localPosition.x - orthographicSizeX;
        var maxOrthoX = camera.transform.localPosition.x + orthographicSizeX;
        var minOrthoY = camera.transform.localPosition.y - orthographicSize;
        var maxOrthoY = camera.transform.localPosition.y + orthographicSize;
        // The tree position is converted into the camera's parent space so it can be compared with
        // the camera's local position.
        var pos = camera.transform.parent.InverseTransformPoint(CurTree.transform.position);
        // The tree counts as visible only if its whole treeWidth by treeHeight box, centred on its
        // position, lies strictly inside the view.
        _treeIsTotalVisible = (pos.x - CurTree.treeWidth * 0.5f > minOrthoX && pos.x + CurTree.treeWidth * 0.5f < maxOrthoX
            && pos.y - CurTree.treeHeight * 0.5f > minOrthoY && pos.y + CurTree.treeHeight * 0.5f < maxOrthoY);
        if (_treeIsTotalVisible)
        {
            PlayRibbonAnimation();
            ResetAddCount();
        }
    }
}
