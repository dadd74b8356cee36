/*
 * Shows a countdown in whole seconds, rounding up (12.3 becomes 13). It rewrites the label only
 * when that second changes, so calling SetTime every frame stays cheap.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeText : MonoBehaviour {

    [SerializeField]
    private Text _textTime;

    private int _lastUpdateTime;

    public void SetTime(double time)
    {
        int displayTime = Mathf.CeilToInt((float)time);
        if (_lastUpdateTime != displayTime)
        {
            _lastUpdateTime = displayTime;
            _textTime.text = UserInfo.FormatUnlimitedTime(_lastUpdateTime);
        }
    }
}
