/*
 * A value type for one pre-level booster: its type, stored count, lock and use flags, and
 * unlimited timer data read from the user when it is built. unlimitedRemainTime and num apply
 * hideUnlimited and locked.
 */
using UnityEngine;
using System;

[Serializable]
public struct StartPropModel
{
    public UnlimitedStartPropModel.UnlimitedItemModel unlimitedModel;

    public bool hideUnlimited;
    public StartPropType type;
    int tmpNum;
    public bool locked;
    public bool isUsed;

    public StartPropModel(StartPropType _type, int _num)
    {
        type = _type;
        tmpNum = _num;

        unlimitedModel = QuabeRex.Singleton<GameManager>.Instance.User.GetStartPropUnlimitedModel(_type);

        locked = false;
        isUsed = false;
        hideUnlimited = false;
    }

    /// <summary>
    /// When hideUnlimited is set, this returns 0, so callers treat the prop as having no unlimited
    /// time.
    /// </summary>
    public double unlimitedRemainTime { get { return hideUnlimited ? 0 : unlimitedModel.remainTime; } }

    public int num
    {
        get
        {
            if (locked)
            {
                // When locked, the configured initial count is taken off. For example, a stored 5
                // with an initial count of 2 returns 3.
                return tmpNum - PropConfig.Current.GetPropInitNum(type);
            }

            return tmpNum;
        }
    }

}
