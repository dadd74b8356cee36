using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// Main HUD of the player's own map: the play button with the level to play next, the settings and
/// the world map buttons.
/// </summary>
public class MapUINormal : MapUIBase
{
    public Text levelLabel;

    /// <summary>
    /// The level the play button starts: the bonus level while one is on, else the one after the
    /// highest passed.
    /// </summary>
    public static int GetPlayLevelID()
    {
        if (BonusDataManager.Instance.isBonus)
        {
            return BonusDataManager.Instance.GetBonusLevel();
        }
        return Singleton<GameManager>.Instance.User.CurrMaxLevel + 1;
    }

    protected override void Awake()
    {
        base.Awake();
        ModelBinder.BindProp(ModelPropKey.UserLevel.ToString(), OnLevelChanged);
    }

    protected override void OnDestroy()
    {
        ModelBinder.UnbindProp(ModelPropKey.UserLevel.ToString(), OnLevelChanged);
        base.OnDestroy();
    }

    public override void Show()
    {
        base.Show();
        UpdateLevelLabel();
    }

    private void OnLevelChanged(object changeValue)
    {
        UpdateLevelLabel();
    }

    private void UpdateLevelLabel()
    {
        if (levelLabel != null && Singleton<GameManager>.Instance.User != null)
        {
            levelLabel.text = GetPlayLevelID().ToString();
        }
    }

    /// <summary>
    /// A level already failed at least once is started as a retry from the map.
    /// </summary>
    public void OnPlayBtnClicked()
    {
        Singleton<TutorManager>.Instance.TutoDone();
        SoundManager.Instance.MapLevelButtonOn();
        LevelStatus levelStatus = Singleton<GameManager>.Instance.User.LevelStatus;
        ShowStartBoxReason reason = levelStatus.PlayCount > 0 ? ShowStartBoxReason.fromPriorLevel : ShowStartBoxReason.fromMapButton;
        PopupPanelManager.Current.ShowStartBox(GetPlayLevelID(), PopupPanelWayType.Normal, reason);
    }

    public void OnSettingBtnClicked()
    {
        SoundManager.Instance.MapLevelButtonOn();
        PopupPanelManager.Current.ShowSettingBox();
    }

    public void OnWorldMapBtnClicked()
    {
        SoundManager.Instance.MapLevelButtonOn();
        PopupPanelManager.Current.ShowWorldMap();
    }
}
