/*
 * Drives a HUD panel's visibility from the map status event. Start picks the first state from the
 * controller's current status, and each later status change calls Show or Hide only when the
 * wanted state differs from _isActive. Show and Hide both cancel a pending delayed hide, so the
 * last call wins.
 */
using System;
using System.Collections;
using UnityEngine;
using QuabeRex;

/// <summary>
/// Base of a panel of the map's HUD. It is up while the map is in one of showStatus and goes when
/// the map enters another state. Hiding may wait for the panel's own hide animation (delay); then
/// the panel turns off, or is destroyed for the status "destroyed", and a cutscene given with the
/// hide starts.
/// </summary>
public abstract class MapUIBase : MonoBehaviour
{
    public HopEnvStatus[] showStatus = new HopEnvStatus[] { HopEnvStatus.Normal };

    private bool _isActive;
    private Coroutine _hideCoroutine;

    protected virtual void Awake()
    {
        // Registering here and unregistering in OnDestroy keeps a panel that Start turned off
        // listening, so it can be shown again.
        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
    }

    protected virtual void OnDestroy()
    {
        EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
    }

    void Start()
    {
        // With no controller the map counts as Normal, the default of showStatus.
        HopEnvStatus status = HopEnvController.Current != null ? HopEnvController.Current.Status : HopEnvStatus.Normal;
        if (ShowInStatus(status))
        {
            Show();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public virtual void Show()
    {
        _isActive = true;
        // Stopping the pending hide keeps a delayed FinishHide from turning off a panel shown
        // again in the meantime.
        if (_hideCoroutine != null)
        {
            StopCoroutine(_hideCoroutine);
            _hideCoroutine = null;
        }
        gameObject.SetActive(true);
    }

    public virtual void Hide(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        Hide(0f, status, cutscene, type);
    }

    public virtual void Hide(float delay, HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        _isActive = false;
        if (_hideCoroutine != null)
        {
            StopCoroutine(_hideCoroutine);
            _hideCoroutine = null;
        }
        // A coroutine can't start on an inactive object, so an inactive panel, or one with no
        // delay, hides at once.
        if (gameObject.activeInHierarchy && delay > 0f)
        {
            _hideCoroutine = StartCoroutine(HideAfter(delay, status, cutscene, type));
        }
        else
        {
            FinishHide(status, cutscene, type);
        }
    }

    private IEnumerator HideAfter(float delay, HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        yield return new WaitForSeconds(delay);
        _hideCoroutine = null;
        FinishHide(status, cutscene, type);
    }

    private void FinishHide(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        if (status == HopEnvStatus.destroyed)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
        // The cutscene starts after the panel is gone, even when it was destroyed.
        if (!string.IsNullOrEmpty(cutscene) && CutsceneManager.Current != null)
        {
            CutsceneManager.Current.Play(cutscene, type, true);
        }
    }

    public virtual void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        bool show = ShowInStatus(status);
        // During a delayed hide _isActive is already false, so a status that shows the panel again
        // calls Show and cancels the hide.
        if (show && !_isActive)
        {
            Show();
        }
        else if (!show && _isActive)
        {
            Hide(status, null, CutsceneStartType.None);
        }
    }

    private bool ShowInStatus(HopEnvStatus status)
    {
        return Array.IndexOf(showStatus, status) >= 0;
    }
}
