using System;
using UnityEngine;

/// <summary>
/// Marks an object in the box holder as a box that wants the shared dimmer behind it, with the
/// dimmer's alpha. Turning the box on or off makes UIBoxOverlay look again for the top box.
/// </summary>
public class UIBoxOverlayInfo : MonoBehaviour
{
    public float alphaValue = 0.7f;

    /// <summary>
    /// Called when the dimmer under this box is tapped.
    /// </summary>
    public Action boxOverlayClickHandler;

    public void ActiveBoxOverlayClick()
    {
        if (boxOverlayClickHandler != null)
        {
            boxOverlayClickHandler();
        }
    }

    void OnEnable()
    {
        UIBoxOverlay.StaticUpdateView();
    }

    void OnDisable()
    {
        UIBoxOverlay.StaticUpdateView();
    }
}
