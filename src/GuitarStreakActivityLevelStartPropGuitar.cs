/*
 * Drives the pre-level auto start props for the guitar streak activity. The MonoBehaviour picks a
 * serialized PropGroup by prop count and fills it with copies of a Spine bomb animation. Fly then
 * moves each copy in two curved flights onto a board cell and swaps that cell's element for a bomb
 * of the matching type. The arrays propTargets and propAnims and the command's gsActivityAward and
 * availableCells are read at the same index, so each i pairs one target, one animation, one prop
 * type and one cell. GetGroup must run before Fly, and the command's Over is called once after
 * every prop's sequence ends.
 */
using QuabeRex.Actions;
using QuabeRex.Utils;
using Spine.Unity;
using System;
using UnityEngine;

public class GuitarStreakActivityLevelStartPropGuitar : MonoBehaviour
{
    [Serializable]
    public class PropGroup
    {
        public UseGuitarStartPropCmd guitarCmd;
        
        public Transform[] propTargets;

        [HideInInspector] public SkeletonAnimation[] propAnims;

        /// <summary>
        /// Makes one copy per target. Each copy starts at the origin of its target's parent rather
        /// than at the target itself, and Fly later curves it out to the target's local position.
        /// </summary>
        public void CreateAnim(SkeletonAnimation bombAnim)
        {
            propAnims = new SkeletonAnimation[propTargets.Length];
            for (var i = 0; i < propTargets.Length; i++)
            {
                propAnims[i] = Instantiate(bombAnim);
                propAnims[i].transform.SetParent(propTargets[i].parent);
                propAnims[i].transform.localPosition = Vector3.zero;
            }
        }

        public void Fly()
        {
            // Shared by every prop's closures below. The last sequence to finish brings it to
            // propAnims.Length and triggers OverAllCurve once; with three props, the third
            // completion makes it 3 and calls Over.
            var overCurveCount = 0;
            
            for (var i = 0; i < propAnims.Length; i++)
            {
                var propAnim = propAnims[i];
                var targetProp = propTargets[i];
                
                var propType = guitarCmd.gsActivityAward[i];
                SetSkin(i, guitarCmd.gsActivityAward[i]);
                
                var targetCell = guitarCmd.availableCells[i];
                
                LevelController.Current.levelLog.AddAutoStartPropUsed(propType, 1);
                // Reports the count of this type in the award list minus one, so awards Square,
                // Square, Line_H give 1 for each Square.
                Tracker.Instance.TrackUseProp(UserModel.GetSystemId(SysteItemType.AutoStartProp, propType),
                    RemainLsActivityAward(propType) - 1);

                // Timeline per prop: wait 0.55 s, show it and fly to the target, wait 0.4 s, fly
                // to the board cell, wait 0.9 s, shake the cell, wait 0.1 s, then replace the cell
                // with the bomb and count the sequence as done.
                propAnim.gameObject.RunActions(
                    new MTDelayTime(0.55f), 
                    new MTCallFunc(() =>
                    {
                        propAnim.gameObject.SetActive(true);
                        
                        propAnim.AnimationState.SetAnimation(0, "strike", false);
                        propAnim.AnimationState.AddAnimation(0, "still", true, 0);

                        var info = new AnimCurveInfo(propAnim.transform.gameObject,
                            targetProp.transform.localPosition.x,
                            targetProp.transform.localPosition.y, 1f, 1, 0.35F);
                        AnimCurveManager.Current.CurveFlyTo(info, "GuitarActivityProp1");
                    }),
                    new MTDelayTime(0.4f),
                    new MTCallFunc(() =>
                    {
                        // The cell's col and row are grid-view local coordinates. They are taken
                        // to world space, then into the prop's parent space, and made relative to
                        // the prop's current local position before the second flight.
                        var worldPos = LevelController.Current.currGridView.transform.TransformPoint(
                            new Vector3(targetCell.col, targetCell.row, 0.0f));
                        worldPos = propAnim.transform.parent.InverseTransformPoint(worldPos);
                        worldPos -= propAnim.transform.localPosition;

                        var info = new AnimCurveInfo(propAnim.gameObject, worldPos.x, worldPos.y,
                            1.0f, 1, 1);
                        AnimCurveManager.Current.CurveFlyTo(info, "GuitarActivityProp2");
                    }),
                    new MTDelayTime(0.9f),
                    new MTCallFunc(() =>
                    {
                        LevelController.Current.currGridView.ShakeCurtain(targetCell);
                    }),
                    new MTDelayTime(0.1f),
                    new MTCallFunc(() =>
                    {
                        propAnim.AnimationState.SetAnimation(0, "arrived", false);
                        
                        // The bomb subtype comes from the prop type through GameConfig, so the
                        // board element matches the skin set at the start of the loop.
                        var targetBomb = new ElementModel(ElementType.Bomb, (int)GameConfig.GetBombType(propType),
                            ElementColor.None, 1, 1, 1, ElementColor.None, 0, 0, Direction.None);
                        Engine.Instance.ReplaceElement(targetCell.element, targetBomb);
                        
                        var targetEle = LevelController.Current.currGridView.GetElement(targetBomb);
                        targetEle.ShowBombAnim();
                        
                        var pos = new Vector3(targetBomb.col, targetBomb.row, -1f);
                        EffectController.Current.ShowEffectAndDestroy(
                            "Assets/Art/AbResources/Activity/DailyEventGuitarStreak/bomb_jita.prefab", pos, 0, 2.2f, 1);
                    }),
                    new MTCallFunc(() =>
                    {
                        overCurveCount += 1;
                        if (overCurveCount == propAnims.Length)
                        {
                            OverAllCurve();
                        }
                    }));
            }
        }

        /// <summary>
        /// Counts how many entries of gsActivityAward equal type, giving zero when there are none.
        /// </summary>
        private int RemainLsActivityAward(AutoStartPropType type)
        {
            var result = 0;
            foreach (var item in guitarCmd.gsActivityAward)
            {
                if (item == type)
                {
                    result += 1;
                }
            }
            return result;
        }

        private void OverAllCurve()
        {
            guitarCmd.Over();
        }

        public void SetSkin(int index, AutoStartPropType type)
        {
            string skin = string.Empty;
            switch (type)
            {
                case AutoStartPropType.ColorBomb:
                    skin = "color";
                    break;
                case AutoStartPropType.Square:
                    skin = "cross";
                    break;
                case AutoStartPropType.Line_H:
                    skin = "heng";
                    break;
                case AutoStartPropType.Line_V:
                    skin = "shu";
                    break;
            }
            propAnims[index].Skeleton.SetSkin(skin);
        }
    }

    [SerializeField] private SkeletonAnimation _bombAnim;
    [SerializeField] private PropGroup[] propGroups;
    
    /// <summary>
    /// The count is clamped to at most propGroups.Length, so with three groups a count of 5 selects
    /// the third group. Groups are indexed from one, so count 1 maps to element 0. Each call
    /// instantiates a fresh set of animations and then hides the template.
    /// </summary>
    public PropGroup GetGroup(int propCount)
    {
        propCount = Mathf.Clamp(propCount, 0, propGroups.Length);
        var group = propGroups[propCount - 1];
        group.CreateAnim(_bombAnim);
        _bombAnim.gameObject.SetActive(false);
        return group;
    }
}
