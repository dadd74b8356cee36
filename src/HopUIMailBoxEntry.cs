/*
 * Mail-box side button whose visibility follows the mail state, rechecked on Awake and each
 * "MailUpdateEvent": shown only with at least one mail and the mail box unlocked, and a click
 * opens the mail box UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class HopUIMailBoxEntry : MapButtonEntry {

    protected override void Awake() {
        base.Awake();
        QuabeRex.EventManager.RegisterEvent("MailUpdateEvent", CheckMailCount);
        CheckMailCount();
    }

    public override void OnClick() {
        base.OnClick();
        MailManager.current.ShowMailBoxUI();
    }

    void OnDestroy() {
        QuabeRex.EventManager.UnregisterEvent("MailUpdateEvent", CheckMailCount);
    }

    void CheckMailCount() {
        SetMailCount(MailManager.current.MailCount);
    }

    void SetMailCount(int count) {
        if (count > 0 && MailManager.current.IsUnLock()) {
            Show();
        }
        else {
            Hide();
        }
    }
}
