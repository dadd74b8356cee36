/*
 * The map play button decoration for the board game, found through the static Instance, with its
 * image path taken from the controller constant.
 */
using UnityEngine;

public class BoardGameActivityLvBtnDeco : ActivityMapPlayBtnDeco
{
    public static BoardGameActivityLvBtnDeco Instance { get; private set; }

    protected void Awake()
    {
        Instance = this;
    }

    protected override ActivityType GetActivityType()
    {
        return ActivityType.BoardGame;
    }

    protected override string GetAssetPath()
    {
        return BoardGameActivityController.LV_BTN_IMG;
    }

    void OnDestroy()
    {
        // Instance is cleared whichever object is being destroyed.
        Instance = null;
    }
}
