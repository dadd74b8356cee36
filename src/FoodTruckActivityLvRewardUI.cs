using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using QuabeRex.Actions;

/// <summary>
/// The ice cream truck part of the level reward panel: the truck's count before this level's ice
/// cream, then, once the player taps on, the ice cream dropping in and the new count; after that
/// the reward panel closes.
/// </summary>
public class FoodTruckActivityLvRewardUI : MonoBehaviour
{
    private const float CLOSE_DELAY = 1.5f;

#pragma warning disable 0649
    [SerializeField] private SkeletonGraphic _anim;
    [SerializeField] private Text _countLabel;
#pragma warning restore 0649

    private bool _played = false;

    private static FoodTruckActivityUserModel UserModel
    {
        get { return QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<FoodTruckActivityUserModel>(ActivityType.DailyEvent_FoodTruck_B); }
    }

    private void Start()
    {
        FoodTruckActivityUserModel userModel = UserModel;
        if (userModel != null)
        {
            // The level's ice cream is already counted; it is shown arriving on tap.
            SetCount(Mathf.Max(0, userModel.foodCount - 1));
        }
        if (_anim != null)
        {
            _anim.AnimationState.SetAnimation(0, "still", true);
        }
    }

    private void SetCount(int count)
    {
        if (_countLabel != null)
        {
            _countLabel.text = count + "/" + FoodTruckActivityController.MAX_FOOD_COUNT;
        }
    }

    /// <summary>
    /// The player tapped on: the ice cream drops in, then the reward panel closes.
    /// </summary>
    public void OnClickPlay()
    {
        if (_played)
        {
            return;
        }
        _played = true;

        if (_anim != null)
        {
            _anim.AnimationState.SetAnimation(0, "in", false);
            _anim.AnimationState.AddAnimation(0, "still", true, 0f);
        }
        SoundManager.Instance.PlaySoundBundle(FoodTruckActivityController.SOUND_ICE_CREAN_DROP, 0f, 1f);
        FoodTruckActivityUserModel userModel = UserModel;
        if (userModel != null)
        {
            SetCount(userModel.foodCount);
        }

        UILevelReward levelReward = GetComponentInParent<UILevelReward>();
        gameObject.RunActions(new MTDelayTime(CLOSE_DELAY), new MTCallFunc(() =>
        {
            if (levelReward != null)
            {
                levelReward.Hide();
            }
        }));
    }
}
