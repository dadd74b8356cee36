using System;

/// <summary>
/// Which parts of the player's info bar are shown: the bar as a whole, then the avatar, the gold,
/// the energy and the star counters.
/// </summary>
[Serializable]
public class UserInfoParams
{
    public bool show;
    public bool showGold;
    public bool showEnergy;
    public bool showAvatar;
    public bool showStar;

    public UserInfoParams(bool show, bool showGold = true, bool showEnergy = true, bool showAvatar = true, bool showStar = true)
    {
        this.show = show;
        this.showGold = showGold;
        this.showEnergy = showEnergy;
        this.showAvatar = showAvatar;
        this.showStar = showStar;
    }
}
