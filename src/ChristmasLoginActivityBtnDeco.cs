/*
 * Switches the map play button decorations between colored and snowy, for both the normal and the
 * bonus button. They are colored while today's Christmas login award can still be collected and
 * snowy otherwise. They refresh on the controller's state-changed event, on Start, and when the
 * app resumes from pause.
 */
using UnityEngine;

public class ChristmasLoginActivityBtnDeco : MonoBehaviour
{
    [Header("NormalPlay")]
    public GameObject colorDeco;
    public GameObject snowDeco;
    [Header("Bonus")]
    public GameObject bonusColorDeco;
    public GameObject bonusSnowDeco;

    private ChristmasLoginActivityController _controller;

    void Awake()
    {
        QuabeRex.EventManager.RegisterEvent(ChristmasLoginActivityController.EVENT_STATE_CHANGED, OnStateChanged);
    }

    void Start()
    {
        OnStateChanged();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            OnStateChanged();
        }
    }

    void OnDestroy()
    {
        QuabeRex.EventManager.UnregisterEvent(ChristmasLoginActivityController.EVENT_STATE_CHANGED, OnStateChanged);
    }

    private void OnStateChanged()
    {
        // All four objects must be assigned; if one is missing, nothing is touched.
        if (colorDeco == null || snowDeco == null || bonusColorDeco == null || bonusSnowDeco == null)
        {
            return;
        }

        // Everything is hidden first, so when the controller is missing both buttons show no
        // decoration.
        colorDeco.SetActive(false);
        snowDeco.SetActive(false);
        bonusColorDeco.SetActive(false);
        bonusSnowDeco.SetActive(false);

        _controller = ActivityManager.Instance.GetController<ChristmasLoginActivityController>(ActivityType.ChristmasLogin, false);
        if (_controller == null)
        {
            return;
        }

        if (_controller.IsCanGetAward())
        {
            colorDeco.SetActive(true);
            bonusColorDeco.SetActive(true);
        }
        else
        {
            snowDeco.SetActive(true);
            bonusSnowDeco.SetActive(true);
        }
    }
}
