using UnityEngine;

/// <summary>
/// The platform's game service (achievements) through Unity's Social API: the local user is signed
/// in at launch and the game's achievements are reported as they are reached.
/// </summary>
public class UnitySocial : QuabeRex.Singleton<UnitySocial>
{
    private const string ACHIEVEMENT_FIRST_EDITER = "first_editer";
    private const string ACHIEVEMENT_DAILY_BONUS = "daily_bonus_";
    private static readonly int[] DAILY_BONUS_DAYS = { 7, 30, 100 };

    private bool _authenticated = false;

    public void Init()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            _authenticated = success;
        });
    }

    public void ShowAchievementsUI()
    {
        if (_authenticated)
        {
            Social.ShowAchievementsUI();
        }
    }

    /// <summary>
    /// The first edit of a piece of furniture.
    /// </summary>
    public void TryGotFirstEditerAchievement()
    {
        ReportAchievement(ACHIEVEMENT_FIRST_EDITER);
    }

    /// <summary>
    /// Daily bonus claimed on dayIndex days: an achievement at each milestone reached.
    /// </summary>
    public void TryDailyBoundsIndexAchievement(int dayIndex)
    {
        foreach (int days in DAILY_BONUS_DAYS)
        {
            if (dayIndex == days)
            {
                ReportAchievement(ACHIEVEMENT_DAILY_BONUS + days);
            }
        }
    }

    private void ReportAchievement(string achievementId)
    {
        if (!_authenticated)
        {
            return;
        }
        Social.ReportProgress(achievementId, 100.0, (bool success) =>
        {
            if (!success)
            {
                MTDebug.LogError("[UnitySocial]ReportProgress failed: " + achievementId);
            }
        });
    }
}
