/*
 * One day's slot in the daily bonus view, switching backgrounds, title colour, a Spine box
 * animation and reward icons by state. Lock shows the closed box. Unlock shows either the
 * collected reward with a check mark or a still box. Active plays the box opening and reveals the
 * reward content when the animation fires its event. Reward icons come from
 * LoadRewardItemSpriteRecs, which sends diamond rewards to the gold-tier icons and every other
 * type to AssetUtility.
 */
using Google2u;
using QuabeRex;
using QuabeRex.Actions;
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusRewardItem : MonoBehaviour
{
    [SerializeField]
    private Image _backNormal;
    [SerializeField]
    private Image _backFocus;
    [SerializeField]
    private GameObject _titleOrange;
    [SerializeField]
    private GameObject _titleGreen;
    [SerializeField]
    private SkeletonGraphic _smallBox;
    [SerializeField]
    private GameObject _itemContent;
    [SerializeField]
    private GameObject _rewardsRoot;
    [SerializeField]
    private GameObject _rewardItem;
    [SerializeField]
    private Image _checkMark;

    public void SetState(DailyBonusRewardItemState state, List<SystemAwardItem> rewards, bool hasData, int dayIndex)
    {
        switch (state)
        {
            // Unknown states fall back to the locked look; the check mark is left as it was.
            case DailyBonusRewardItemState.Lock:
            default:
                _backNormal.gameObject.SetActive(true);
                _backFocus.gameObject.SetActive(false);
                _titleOrange.SetActive(true);
                _titleGreen.SetActive(false);

                _smallBox.gameObject.SetActive(true);
                _itemContent.SetActive(false);
                break;
            case DailyBonusRewardItemState.Unlock:
                _backNormal.gameObject.SetActive(true);
                _backFocus.gameObject.SetActive(false);
                _titleOrange.SetActive(false);
                _titleGreen.SetActive(true);
                // hasData means this day's reward is already recorded for the user; the record is
                // found by dayIndex, and if none matches no icon is set but the content is still
                // shown.
                if (hasData)
                {
                    _smallBox.gameObject.SetActive(false);
                    DailyRewardDataItem temp = Singleton<GameManager>.Instance.User.dailybonus._dailyRewardData.Find(obj => obj._dayIndex == dayIndex);
                    if (temp != null)
                    {
                        SetRewardImage(temp._reward);
                    }
                    _itemContent.SetActive(true);
                    _checkMark.gameObject.SetActive(true);
                }
                else
                {
                    _itemContent.SetActive(false);
                    _checkMark.gameObject.SetActive(false);

                    _smallBox.gameObject.SetActive(true);
                    // Plays on track 0 without looping, so the box rests on that pose.
                    _smallBox.AnimationState.SetAnimation(0, "still_2", false);
                }
                break;
            case DailyBonusRewardItemState.Active:
                _backNormal.gameObject.SetActive(false);
                _backFocus.gameObject.SetActive(true);
                _titleOrange.SetActive(false);
                _titleGreen.SetActive(true);

                // Reward icons are set up now but stay hidden until HandleEvent reveals them
                // partway through the animation.
                _itemContent.SetActive(false);
                _checkMark.gameObject.SetActive(false);

                SetRewardImage(rewards);
                _smallBox.gameObject.SetActive(true);
                // The handler is attached to this track entry only, so it reacts to events of this
                // strike playback.
                _smallBox.AnimationState.SetAnimation(0, "strike", false).Event += HandleEvent;

                break;
        }
    }

    private void HandleEvent(TrackEntry trackEntry, Spine.Event e)
    {
        // On the "chuxian" event the content appears by scaling from zero to full size over 0.2
        // seconds.
        if (e.Data.Name == "chuxian")
        {
            _itemContent.transform.localScale = Vector3.zero;
            _itemContent.SetActive(true);
            _itemContent.gameObject.RunActions(new MTScaleTo(0.2f, 1));
        }
    }

    private void OnAnimationComplete(TrackEntry entry)
    {
        _itemContent.SetActive(true);
    }

    public void SetRewardImage(List<SystemAwardItem> rewards)
    {
        GameObject go = _rewardItem;

        // The first reward reuses the template item itself; each further reward gets a clone under
        // _rewardsRoot with its transform reset. An empty list changes nothing.
        for (int i = 0; i < rewards.Count; i++)
        {
            if (i != 0)
            {
                go = Instantiate(_rewardItem, _rewardsRoot.transform);

                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                go.transform.localScale = Vector3.one;
            }

            // The icon sits on the item's first child and is resized to its sprite's native size.
            go.transform.GetChild(0).GetComponent<Image>().sprite = LoadRewardItemSpriteRecs(rewards[i]);
            go.transform.GetChild(0).GetComponent<Image>().SetNativeSize();
        }
    }

    public static Sprite LoadRewardItemSpriteRecs(SystemAwardItem rewardItem)
    {
        // A null reward returns null without logging.
        if (rewardItem == null)
        {
            return null;
        }

        Sprite sprite = null;

        // Diamond rewards use the gold-tier icon picked by amount; all other types are looked up
        // by type and subType.
        if (rewardItem.type == SysteItemType.Diamond)
        {
            sprite = DailyBonusBoxGoldRewardVisualCtrl.CreateGoldImage(rewardItem.num);
        }
        else
        {
            sprite = AssetUtility.CreateSystemItem(rewardItem.type, rewardItem.subType);
        }

        if (sprite == null)
        {
            MTDebug.LogErrorFormat("[DailyBonusRewardItem].LoadRewardItemSpriteRecs 加载奖励Icon失败 RewardItemType:{0}", rewardItem.type);
        }

        return sprite;
    }
}
