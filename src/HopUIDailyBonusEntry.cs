/*
 * Daily bonus side button on the map, driven by cutscene events. While the daily-bonus cutscene
 * for the user's current map runs, it marks today's tip as shown and treats map-object or
 * imagination-bubble clicks with argument "C1" as a button press. A press skips that cutscene and
 * opens the daily bonus popup, and Claim hides the button unless a cheat flag keeps it open.
 */
using CinemaDirector;
using UnityEngine;

public class HopUIDailyBonusEntry : MapButtonEntry {
    public const string ASSET_BUNDLE_NAME = "dailybonus.ab";

    /// <summary>
    /// Assigned in Awake, so it refers to the last instance awoken.
    /// </summary>
    public static HopUIDailyBonusEntry Instance = null;

    public int dayIndex = 1;

    protected override void Awake() {
        base.Awake();
        Instance = this;

        QuabeRex.EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneStartEvent, OnCutsceneStart);
        QuabeRex.EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
    }

    void Start() {
        var allRewardItems = HopDailyBonusConfig.Current.GetAwardAtDay(QuabeRex.Singleton<GameManager>.Instance.User.dailybonus.dayIndex).awailableItems;
    }

    void OnDestroy() {
        QuabeRex.EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneStartEvent, OnCutsceneStart);
        QuabeRex.EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent,  OnCutsceneFinished);
        // Also drops the click listeners in case the object is destroyed while the daily-bonus
        // cutscene is still running.
        UnregisterTiffanyClickEvent();
    }
    
    /// <summary>
    /// Click listeners exist only from the start of the daily-bonus cutscene until it finishes, so
    /// forwarded "C1" clicks outside it are not handled here.
    /// </summary>
    void OnCutsceneStart(Cutscene cutscene, CutsceneStartType startType) {
        if (cutscene.name == GetDailyBonusCutsceneName()) {
            QuabeRex.Singleton<GameManager>.Instance.User.dailybonus.MarkHasShowTipToday();
            QuabeRex.EventManager.RegisterEvent<string>("MAP_OBJECT_ON_CLICK", OnMapObjectClick);
            QuabeRex.EventManager.RegisterEvent<string>(ImaginationBubble.OnClickEvent, OnImaginationBubbleClick);
        }
    }

    void OnCutsceneFinished(Cutscene cutscene, CutsceneStartType startType) {
        if (cutscene.name == GetDailyBonusCutsceneName()) {
            UnregisterTiffanyClickEvent();
        }
    }

    void UnregisterTiffanyClickEvent() {
        QuabeRex.EventManager.UnregisterEvent<string>("MAP_OBJECT_ON_CLICK", OnMapObjectClick);
        QuabeRex.EventManager.UnregisterEvent<string>(ImaginationBubble.OnClickEvent, OnImaginationBubbleClick);
    }

    void OnImaginationBubbleClick(string arg) {
        if (arg == "C1") {
            OnClick();
        }
    }

    void OnMapObjectClick(string name) {
        if (name == "C1") {
            OnClick();
        }
    }

    public override void OnClick() {
        // Ignored while an overlay box is open; otherwise the daily-bonus cutscene, if found, is
        // skipped before the popup opens.
        if (UIBoxOverlay.HasBox()) {
            return;
        }

        base.OnClick();

        var cutscene = CutsceneManager.Current.Get(GetDailyBonusCutsceneName(), false);
        if (cutscene != null) {
            cutscene.Skip();
        }
        PopupPanelManager.Current.ShowDailyBonus();
    }

    public void Claim() {
        // With cheats on and dailyBonusAlwaysOpen set, the button stays visible after claiming.
        if (QuabeRex.Singleton<GameManager>.Instance != null && QuabeRex.Singleton<GameManager>.Instance.IsCheat && CheatPanel.dailyBonusAlwaysOpen) {
            return;
        }
        Hide();
    }

    public void OnAssetDownloadComplete(AssetInfo info) {
        if (info.name == ASSET_BUNDLE_NAME) {
        }
    }

    private string GetDailyBonusCutsceneName() {
        return DailyBonusCutsceneConfig.instance.GetCutsceneName(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap);
    }

    /// <summary>
    /// Hidden entries sort after visible ones, two hidden entries or an entry and itself compare
    /// equal, and while this entry is visible any other non-null entry gets -1.
    /// </summary>
    public override int CompareTo(MapButtonEntry comparePart) {
        if (comparePart == null) {
            return -1;
        }
        if (this == comparePart || (state == State.Hide && comparePart.state == State.Hide)) {
            return 0;
        }
        if (state == State.Hide) {
            return 1;
        }
        return -1;
    }
}
