/*
 * Tracks a user's energy and unlimited-energy time. Stored energy is kept between 0 and MaxEnergy,
 * and the public getter reports MaxEnergy while unlimited time is active. RecoverLife uses
 * wall-clock time to spend unlimited seconds and to add one energy per recoverInterval elapsed
 * since LastEnergyTime, carrying the remainder forward. AddUnLimitTime caches granted seconds and
 * requests a tip, and UpdateUnlimitedEnergyTime later moves the cache into the remaining time.
 * Timestamps are saved as strings and read back through GetFixUTCTimestamp.
 */
using System;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

public class EnergyStatus
{
    private UserModel _user;
	private int _energy;
	private long _lastEnergyTime;
	private int _unLimitEnergyRemainTime;
	private long _lastUnLimitEnergyTime;
    private int _offlineEnergyRecover;
    public int lastEnergyCount;
    /// <summary>
    /// Holds granted unlimited seconds that are not yet applied; UpdateUnlimitedEnergyTime adds
    /// them to the remaining time and clears this field.
    /// </summary>
    private int _cachedUnlimitedEnergyTime = 0;
    private bool dirty = false;
    private bool _hasShowUnLimitEnergyTips = false;
    private bool _needShowUnLimitEnergyTips = false;

    public EnergyStatus(UserModel user)
    {
        _user = user;
        // _user must be set first, because Reset goes through the Energy setter, which reads
        // _user.CurrUser.
        Reset();
    }

    public void DeserializeFromJson(MTJSONObject curJson)
    {
        // Missing keys fall back to the current values, which are zeros after Reset; the Energy
        // setter still clamps the loaded value.
        Energy = curJson.GetInt("energy", RealEnegy);
        LastEnergyTime = TimeUtil.GetFixUTCTimestamp(curJson.GetLong("lastEnergyTime", LastEnergyTime));
        UnLimitEnergyRemainTime = curJson.GetInt("unLimitEnergyRemainTime", UnLimitEnergyRemainTime);
        LastUnLimitEnergyTime = TimeUtil.GetFixUTCTimestamp(curJson.GetLong("lastUnLimitEnergyTime", LastUnLimitEnergyTime));
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject energyStatusJson = MTJSONObject.CreateDict();
        energyStatusJson.Set("energy", _energy);
        // Timestamps are written as strings and read back with GetLong on load.
        energyStatusJson.Set("lastEnergyTime", _lastEnergyTime.ToString());
        energyStatusJson.Set("unLimitEnergyRemainTime", _unLimitEnergyRemainTime);
        energyStatusJson.Set("lastUnLimitEnergyTime", _lastUnLimitEnergyTime.ToString());
        return energyStatusJson;
    }

    public void Reset()
    {
        _offlineEnergyRecover = 0;
        this.lastEnergyCount = 0;
        // These go through the property setters, so clamping and change notifications apply here
        // too.
        Energy = 0;
        LastEnergyTime = 0;
        UnLimitEnergyRemainTime = 0;
        LastUnLimitEnergyTime = 0;
        _hasShowUnLimitEnergyTips = false;        
    }

    public int RealEnegy
    {
        get
        {
            return _energy;
        }
    }

    public int Energy
    {
        get
        {
            // While unlimited, the reported energy is MaxEnergy, so IsFull is true; RealEnegy
            // returns the stored value.
            if (IsUnLimitEnergy) {
                return MaxEnergy;
            }
            return _energy;
        }
        set
        {
            bool oldIsFull = IsFull;
            // The value is kept within 0..MaxEnergy; with a maximum of 5, setting 7 stores 5 and
            // setting -1 stores 0.
            _energy = (int)MathUtil.Between(0, MaxEnergy, value);

            // When energy drops from full to below full, the recovery clock starts now and the
            // countdown resets to a full interval.
            if (oldIsFull && oldIsFull != IsFull) {
                LastEnergyTime = TimeUtil.GetUTCTimestamp();
                this.lastEnergyCount = MaxEnergyTime;
            }

            // Only the current user's model is marked dirty and broadcasts the change.
            if (_user.CurrUser)
            {
                dirty = true;
                ModelBinder.OnPropChanged(ModelPropKey.UserEnergy.ToString());
            }
        }
    }

    public int UnLimitEnergyRemainTime
    {
        get
        {
            // Without a game user this reports 0, which also makes IsUnLimitEnergy false.
            if (GameManager.Instance.User == null) {
                return 0;
            }
            return _unLimitEnergyRemainTime;
        }
        set
        {
            // The delta is taken before the 0 floor; going from 100 to -20 stores 0 but reports
            // -120.
            int addValue = value - _unLimitEnergyRemainTime;
            _unLimitEnergyRemainTime = Math.Max(0, value);
            ModelBinder.OnPropChanged(ModelPropKey.UserUnlimitedEnergy.ToString(), addValue);
        }
    }

    public long LastUnLimitEnergyTime
    {
        get
        {
            return _lastUnLimitEnergyTime;
        }
        set
        {
            _lastUnLimitEnergyTime = value;
        }
    }

    public bool HasShowUnLimitEnergyTips
    {
        get
        {
            return _hasShowUnLimitEnergyTips;
        }
    }

    public bool NeedShowUnLimitEnergyTips
    {
        get
        {
            return _needShowUnLimitEnergyTips;
        }
        set
        {
            _needShowUnLimitEnergyTips = value;
        }
    }

    public int OfflineEnergyRecover
    {
        get { return _offlineEnergyRecover; }
    }
    
    public long LastEnergyTime{
        get{
            return _lastEnergyTime;
        }
        set{
            _lastEnergyTime = value;
        }
    }
    
    public void FullEnergy()
    {
        // Adds exactly what is needed to reach the maximum, with sound and the Recharge source; at
        // or above the maximum it adds 0.
        int addNum = Math.Max(0, MaxEnergy - RealEnegy);
        AddEnergy(addNum, TrackGotSource.Recharge, true);
    }

    //恢复／消耗耐久力
    //login 是否是第一次update consume的调用
    public void RecoverLife(bool login)
    {
        if (UnLimitEnergyRemainTime > 0)
        {
            long currTime = TimeUtil.GetUTCTimestamp();
            // If the clock moved backwards, the elapsed time counts as 0.
            long offlineTime = Math.Max(currTime - LastUnLimitEnergyTime, 0);
            // The timestamp advances on every call, so each elapsed second is spent only once.
            LastUnLimitEnergyTime = currTime;
            //只消耗大于1秒的
            if (offlineTime >= 1)
            {
                UnLimitEnergyRemainTime -= (int)offlineTime;
            }

            // Once the remaining time is floored to 0, stored energy is topped up to the maximum.
            if (UnLimitEnergyRemainTime == 0 && RealEnegy < MaxEnergy) {
                AddEnergy(MaxEnergy - RealEnegy, TrackGotSource.UnLimitEnergyOver);
            }
        }

        // This is skipped while full, which includes every period of unlimited energy, since
        // Energy then reports the maximum.
        if (!IsFull)
        {
            long currTime = TimeUtil.GetUTCTimestamp();
            long offlineTime = Math.Max(currTime - LastEnergyTime, 0);

            // Example: with a 1800 s interval and 4000 s elapsed, addCount is 2 and leftTime is
            // 400.
            int addCount = (int)Math.Floor((double)(offlineTime / MaxEnergyTime));
            int leftTime = (int)(offlineTime % MaxEnergyTime);

            if (addCount > 0)
            {
                // The clock is set back by leftTime so partial progress carries over; in the
                // example, 400 s already count toward the next energy.
                LastEnergyTime = currTime - leftTime;
  
                // On login, the amount actually gained after clamping is kept as
                // _offlineEnergyRecover; at 4 of 5 energy with addCount 2, that is 1.
                if (login) {
                    int oldEnergy = RealEnegy;
                    AddEnergy(addCount, TrackGotSource.OffLine);
                    _offlineEnergyRecover = UnityEngine.Mathf.Max(RealEnegy - oldEnergy, 0);
                }
                else {
                    AddEnergy(addCount, TrackGotSource.OnLine);
                }
            }

            // This is the seconds until the next energy; in the example, 1800 - 400 = 1400.
            lastEnergyCount = MaxEnergyTime - leftTime;

            if(dirty)
            {
                dirty = false;
            }

            ModelBinder.OnPropChanged(ModelPropKey.UserEnergy.ToString());
        }
    }

    
    public void AddEnergy(int num, TrackGotSource trackSource, bool playSound=false)
    {
        // Both reads use the Energy getter, so the tracked gain is measured after clamping.
        int old = Energy;
        Energy += num;

        if (_user.CurrUser) {
            Tracker.Instance.TrackGetEnergy(Energy - old, trackSource);
        }
        
        if(playSound)
        {
            SoundManager.Instance.GainLife();
        }
    }
    
    public void ReduceEnergy(int num)
    {
        // No energy is consumed while unlimited time is active.
        if (IsUnLimitEnergy) {
            return;
        }
        Energy -= num;
    }
    
    public bool IsFull
    {
        get{
            return Energy >= MaxEnergy;
        }
    }

    public bool IsUnLimitEnergy
    {
        get
        {
            // Exactly 1 remaining second already counts as not unlimited.
            return UnLimitEnergyRemainTime > 1;
        }
    }

    public int MaxEnergy
    {
        get
        {
            return CommonConfig.energyMax;
        }
    }

    public int MaxEnergyTime
    {
        get
        {
            return CommonConfig.recoverInterval;
        }
    }

    public void AddUnLimitTime(int seconds, TrackGotSource trackSource)
    {
        if (GameManager.Instance.User == null) {
            return;
        }

        // Negative seconds are subtracted directly, and the setter floors the result at 0.
        if (seconds < 0)
        {
            UnLimitEnergyRemainTime += seconds;
            return;
        }

        // For non-negative grants, the flag is cleared, so the seconds go into the cache and a tip
        // is requested; the remaining time changes only in UpdateUnlimitedEnergyTime.
        _hasShowUnLimitEnergyTips = false;

        if (HasShowUnLimitEnergyTips){
            if(UnLimitEnergyRemainTime == 0)
            {
                UnLimitEnergyRemainTime = seconds;
                LastUnLimitEnergyTime = TimeUtil.GetUTCTimestamp();
            }
            else
            {
                UnLimitEnergyRemainTime += seconds;
            }
        }
        else
        {
            _hasShowUnLimitEnergyTips = true;
            NeedShowUnLimitEnergyTips = true;

            _cachedUnlimitedEnergyTime += seconds;
        }
    }

    public void UpdateUnlimitedEnergyTime(TrackGotSource trackSource)
    {
        // The timestamp is reset before adding, so RecoverLife counts consumption from this moment
        // onward.
        LastUnLimitEnergyTime = TimeUtil.GetUTCTimestamp();
        UnLimitEnergyRemainTime += _cachedUnlimitedEnergyTime;
        _cachedUnlimitedEnergyTime = 0;
    }
}
