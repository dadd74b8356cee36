/*
 * Plain data for a dialog: its text plus optional callbacks for close, confirm, cancel and escape.
 */
using UnityEngine;

// 对话框的信息
public class AlertInfo
{
    public string content = string.Empty;
    public System.Action onClose;
    public System.Action onEnsure;
    public System.Action onCancel;
    public System.Action escapeEvent;

    public AlertInfo()
    {
    }
}
