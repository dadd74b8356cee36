/*
 * Decorates the map play button for the ducks daily event with the icon image at the given asset
 * path, and publishes the newest instance through a static Instance.
 */
using UnityEngine;

public class FindDucksActivityLvBtnDeco : ActivityMapPlayBtnDeco
{
	public static FindDucksActivityLvBtnDeco Instance{ get; private set; }

	protected void Awake()
	{
		Instance = this;
	}

	protected override ActivityType GetActivityType()
	{
		return ActivityType.DailyEvent_Ducks;
	}

	protected override string GetAssetPath()
	{
        return "Assets/Art/AbResources/Activity/DailyEventFindingDucks/MapDuckLevelIcon.png";
	}

	private void OnDestroy()
	{
		// Cleared without checking whether Instance still refers to this object.
		Instance = null;
	}
}
