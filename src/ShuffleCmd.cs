/*
 * Animates a shuffle in which every listed element flies out from the viewport centre, circles it
 * at least one full turn, and lands on its cell's new position. Start begins two centre effects at
 * 0.2 and 0.45 seconds and schedules Done after the longest per-element sequence. Each element is
 * unmasked and raised in sorting order while it flies, and its sorting and grid mask are restored
 * when it lands.
 */
using QuabeRex.Actions;
using QuabeRex.Utils;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 混乱指令
/// </summary>
public class ShuffleCmd : BaseCommand
{
    List<CellModel> shuffleList;
    public ShuffleCmd(List<CellModel> cellList)
    {
        // The list is kept by reference, so changes made to it before Start reach the animation.
        shuffleList = cellList;
    }

    public override void Start()
    {
        base.Start();
        var anim = ShuffleAnim(shuffleList);

        MTSequence seqEffect = new MTSequence(new MTDelayTime(0.2f), new MTCallFunc(delegate ()
        {
            EffectController.Current.ShowShuffleElim(new Vector3(LevelController.Current.gridCamera.viewport.centerX, LevelController.Current.gridCamera.viewport.centerY, 0f));
        }), new MTDelayTime(0.25f), new MTCallFunc(delegate ()
        {
            EffectController.Current.ShowShuffleHoleElim(new Vector3(LevelController.Current.gridCamera.viewport.centerX, LevelController.Current.gridCamera.viewport.centerY, 0f));
        }));
        MTActionManager.RunActions(seqEffect);

        // Done waits for the longest element sequence; an empty list, or one whose cells all lack
        // elements, gives a delay of 0.
        MTSequence seq = new MTSequence(new MTDelayTime(anim), new MTCallFunc(Done));
        MTActionManager.RunActions(seq);

        SoundManager.Instance.Shuffle();
    }

    public float ShuffleAnim(List<CellModel> shuffleList)
    {
        var timeMax = 0f;
        var vpCenterX = LevelController.Current.gridCamera.viewport.centerX;
        var vpCenterY = LevelController.Current.gridCamera.viewport.centerY;
        var randomRange = 3f;
        var moveSpeed = 3f;
        var minCenterRadius = 2f;

        var rotateCenter = new Vector3(vpCenterX, vpCenterY, 0);
        Grid gridView = LevelController.Current.currGridView;
        for (int i = 0; i < shuffleList.Count; i++)
        {
            var cellModel = shuffleList[i];
            Element obj = gridView.GetElement(cellModel.element);
            if (obj == null)
                continue;
            LevelController.Current.gridMask.UnmaskGameObject(obj.gameObject);
            obj.SetSortingLayer("Grid");
            obj.SetSortingOrder(20);
            obj.SetChildLayerAndOrder("Grid", 20);
            var curPos = new Vector3((obj.transform.localPosition).x, (obj.transform.localPosition).y, 0);
            float curRadius = Vector3.Distance(rotateCenter, curPos);
            // A zero distance is replaced by 1 so that the division below never divides by zero.
            curRadius = curRadius == 0.0f ? 1.0f : curRadius;
            // The factor is randomRange over the distance, for example 0.5 for an element 6 units
            // from the centre.
            var radiusLerp = (MathUtil.Lerp(rotateCenter, curPos, randomRange / curRadius));
            // The offset from the centre is turned 30 degrees about Vector3.back before the centre
            // is added back.
            radiusLerp = Quaternion.AngleAxis(30f, Vector3.back) * (radiusLerp - rotateCenter) + rotateCenter;
            var targetPos = new Vector3(cellModel.col, cellModel.row, 0);
            Vector3 tempPos = Vector3.zero;
            var tTarget = 0.25f;

            float target = Vector3.Distance(rotateCenter, targetPos);
            if (target == 0)
            {
                target = 1;
            }
            // Near targets use a floor of 1.4 and a slower 0.4 second move; for example, a
            // distance of 1 gives a factor of max(1, 1.4) / 1 * 1.1 = 1.54. Far targets always get
            // 1.1, because their distance is at least 2.
            if (target < minCenterRadius)
            {
                tempPos = MathUtil.Lerp(rotateCenter, targetPos, Mathf.Max(Vector3.Distance(rotateCenter, targetPos), minCenterRadius * 0.7f) / target * 1.1f);
                tTarget = 0.4f;
            }
            else
            {
                tempPos = MathUtil.Lerp(rotateCenter, targetPos, Mathf.Max(Vector3.Distance(rotateCenter, targetPos), minCenterRadius) / target * 1.1f);
            }
            // The landing goes to 1.05 of the target, then 0.95, then the target itself, which
            // gives a short bounce.
            var closeMidPos = MathUtil.Lerp(rotateCenter, targetPos, 0.95f);
            var telescopePos = MathUtil.Lerp(rotateCenter, targetPos, 1.05f);


            MTEaseIn moveToRandomPosAction = new MTEaseIn(new MTMoveTo(0.25f, radiusLerp), 1);

            float deltaAngle = Mathf.Atan2(radiusLerp.y - rotateCenter.y, radiusLerp.x - rotateCenter.x) * 180f / Mathf.PI - Mathf.Atan2(tempPos.y - rotateCenter.y, tempPos.x - rotateCenter.x) * 180f / Mathf.PI;
            // C# % keeps the sign, so negative results are moved up by 360, and the extra 360
            // forces at least one full turn. For example, a start at 90 and an end at 30 gives 60,
            // then 420, which is passed as -420.
            deltaAngle = deltaAngle % 360;
            if (deltaAngle < 0)
            {
                deltaAngle = deltaAngle + 360f;
            }
            deltaAngle = deltaAngle + 360f;

            // The start angle is kept in 0 to 360, for example -45 becomes 315.
            float sAngle = Mathf.Atan2(radiusLerp.y - rotateCenter.y, radiusLerp.x - rotateCenter.x) * 180f / Mathf.PI;
            if (sAngle < 0)
            {
                sAngle = sAngle + 360f;
            }
            MTRotateMoveRoundTo moveAndRotateAction = new MTRotateMoveRoundTo(1.4f, moveSpeed * 0.3f, moveSpeed, rotateCenter, sAngle, -deltaAngle);

            MTRotateTo disableAdjustAction = new MTRotateTo(0.12f, Vector3.zero);
            MTMoveTo toSoloPlaceAction = new MTMoveTo(tTarget, tempPos);
            MTSpawn spawnDisableRotateAndMove = new MTSpawn(disableAdjustAction, toSoloPlaceAction);

            MTMoveTo tele1MoveAction = new MTMoveTo(0.06f, telescopePos);
            MTMoveTo tele2MoveAction = new MTMoveTo(0.23f, closeMidPos);
            MTMoveTo tele3MoveAction = new MTMoveTo(0.23f, targetPos);

            MTCallFuncO finalCellAndReEnableGridMask = new MTCallFuncO(delegate (object obj1)
            {
                if (obj == null)
                    return;
                // obj1 is the same element captured as obj and is passed as the callback argument.
                var element = (Element)obj1;
                element.transform.localRotation = Quaternion.Euler(Vector3.zero);
                element.ResetPosition();
                element.SetSortingLayer("Default");
                element.SetSortingOrder(0);
                element.SetChildLayerAndOrder("Default", 0);
                // The grid mask is put back only for elements flagged as masked, matching the
                // unmask done before the flight.
                if (element.isGridMasked)
                {
                    LevelController.Current.gridMask.MaskGameObject(element.gameObject);
                } 
            }, obj);

            MTSequence seq = new MTSequence(new MTDelayTime(0.6f), moveToRandomPosAction, moveAndRotateAction, spawnDisableRotateAndMove, tele1MoveAction, tele2MoveAction, tele3MoveAction, finalCellAndReEnableGridMask);
            // The longest sequence is kept so that Start can time Done after the last landing.
            timeMax = Mathf.Max(timeMax, seq.Duration);
            obj.RunAction(seq);

        }
        return timeMax;
    }

    public override string ToString()
    {
        return "ShuffleCmd";
    }
}
