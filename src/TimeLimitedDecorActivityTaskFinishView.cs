/*
 * A two-button confirm/cancel popup. The caller passes a BoxParamInfo holding both callbacks as
 * the popup data. Either button, or escape for cancel, runs its callback, broadcasts that the box
 * is no longer visible and asks PopupPanelManager to hide it. Showing broadcasts true on the same
 * event name.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeLimitedDecorActivityTaskFinishView : PopupPanel
{
    public const string TIMELIMTEDDECOR_ACTIVITY_TASKFINISHBOX_VISIABLE_CHANGE = "TimeLimitedDecor_Activity_TaskFinishBox_Visiable_Change";

    [SerializeField]
    private Button _cancleBtn;
    [SerializeField]
    private Button _confirmBtn;

    private System.Action _onConfirmCallback;
    private System.Action _onCancleCallback;

    public class BoxParamInfo
    {
        public System.Action cancleAction;
        public System.Action confirmAction;
    }

    protected override void Awake()
    {
        base.Awake();

        _cancleBtn.onClick.AddListener(OnCancle);
        _confirmBtn.onClick.AddListener(OnConfirm);
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // The popup data must be a BoxParamInfo; any other value leaves param null and the next
        // line throws.
        var param = _popupPanelAnimInfo.data as BoxParamInfo;
        _onCancleCallback = param.cancleAction;
        _onConfirmCallback = param.confirmAction;
        QuabeRex.EventManager.ExecuteEvent(TIMELIMTEDDECOR_ACTIVITY_TASKFINISHBOX_VISIABLE_CHANGE, true);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        // Escape is treated exactly like the cancel button.
        OnCancle();
        return true;
    }

    private void OnCancle()
    {
        // Either callback may be null. The callback runs before the visibility event and the hide.
        if (_onCancleCallback != null)
            _onCancleCallback();

        QuabeRex.EventManager.ExecuteEvent(TIMELIMTEDDECOR_ACTIVITY_TASKFINISHBOX_VISIABLE_CHANGE, false);
        PopupPanelManager.Current.HideTimeLimitedDecorFinishTaskBox(this);
    }

    private void OnConfirm()
    {
        if (_onConfirmCallback != null)
            _onConfirmCallback();

        QuabeRex.EventManager.ExecuteEvent(TIMELIMTEDDECOR_ACTIVITY_TASKFINISHBOX_VISIABLE_CHANGE, false);
        PopupPanelManager.Current.HideTimeLimitedDecorFinishTaskBox(this);
    }
}
