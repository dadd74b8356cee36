/*
 * Plays the guitar start-prop effect at the start of a level. The number of props used this round
 * is the smaller of the available cells and the remaining awards. Start spawns the guitar prefab
 * at the center of the grid view, gets the group for that count and starts its fly animation,
 * giving the group a reference to this command. Over destroys the prefab and finishes the command,
 * and Done removes the used awards from the front of the shared award list.
 */
using UnityEngine;
using System.Collections.Generic;

public class UseGuitarStartPropCmd : BaseCommand
{
    public List<AutoStartPropType> gsActivityAward;
    public CellModel[] availableCells;
    public int useCountThisRound;

    GuitarStreakActivityLevelStartPropGuitar.PropGroup _guitarGroup;
    GameObject _guitarObj;

    public UseGuitarStartPropCmd(CellModel[] availableCells, List<AutoStartPropType> gsActivityAward)
    {
        this.availableCells = availableCells;
        this.gsActivityAward = gsActivityAward;
        // For example, 3 available cells and 5 awards give 3, which leaves 2 awards after Done.
        useCountThisRound = Mathf.Min(this.availableCells.Length, this.gsActivityAward.Count);
    }
    public override void Start()
    {
        base.Start();
        _guitarObj = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/DailyEventGuitarStreak/LevelStartPropGuitar.prefab", true, true, true);
        // The camera viewport's center is used as a world position before reparenting, then the
        // scale is reset to one under the grid view.
        _guitarObj.transform.position = new Vector3(LevelController.Current.gridCamera.viewport.centerX, LevelController.Current.gridCamera.viewport.centerY, 0);
        _guitarObj.transform.SetParent(LevelController.Current.currGridView.transform);
        _guitarObj.transform.localScale = Vector3.one;

        _guitarGroup = _guitarObj.GetComponent<GuitarStreakActivityLevelStartPropGuitar>().GetGroup(this.useCountThisRound);
        _guitarGroup.guitarCmd = this;
        _guitarGroup.Fly();

        SoundManager.Instance.PlayGuitarSound(0.3f);
    }
    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
    }
    public void Over()
    {
        GameObject.DestroyObject(_guitarObj);
        _guitarGroup = null;
        _guitarObj = null;
        this.Done();
    }
    protected override void Done()
    {
        // Removes the used awards from the caller's list object itself, since the same reference
        // was stored in the constructor, so later rounds only see the awards not yet used.
        gsActivityAward.RemoveRange(0, useCountThisRound);
        base.Done();
    }
}
