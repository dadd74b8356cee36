/*
 * Keeps two index-aligned lists: the graphics to darken and the colour each had when added.
 * Pointer down tints them all by pressedTint if the button is interactable; pointer up and
 * disabling restore the stored colours. AddTargets first restores the colours so a pressed colour
 * is never recorded as original. It then drops destroyed entries and skips graphics already
 * listed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Button that darkens every image under it while pressed, not only its target graphic.
/// </summary>
public class HighLightButtonBak : Button
{
    /// <summary>
    /// Multiplied per channel: white becomes (0.78, 0.78, 0.78, 1), and alpha 1 keeps the graphic's
    /// alpha.
    /// </summary>
    public Color pressedTint = new Color(0.78f, 0.78f, 0.78f, 1f);

    private List<Graphic> _targets = new List<Graphic>();
    /// <summary>
    /// Same index as _targets; every add and removal touches both lists.
    /// </summary>
    private List<Color> _targetColors = new List<Color>();
    private bool _isHighLight;

    protected override void Awake()
    {
        base.Awake();
        InitTargetImage();
    }

    /// <summary>
    /// Takes the images now under the button as the ones to darken; call again after adding new
    /// ones.
    /// </summary>
    public void InitTargetImage()
    {
        AddTargets(GetComponentsInChildren<Image>(true));
    }

    protected void AddTargets(Graphic[] graphics)
    {
        // Must run before colours are read below, or a darkened colour would be stored as the
        // original.
        SetHighLight(false);
        // Walks backwards so RemoveAt does not skip the next entry.
        for (int i = _targets.Count - 1; i >= 0; i--)
        {
            if (_targets[i] == null)
            {
                _targets.RemoveAt(i);
                _targetColors.RemoveAt(i);
            }
        }
        foreach (Graphic graphic in graphics)
        {
            if (!_targets.Contains(graphic))
            {
                _targets.Add(graphic);
                _targetColors.Add(graphic.color);
            }
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        // A press on a non-interactable button leaves the colours untouched.
        SetHighLight(IsInteractable());
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        SetHighLight(false);
    }

    protected override void OnDisable()
    {
        SetHighLight(false);
        base.OnDisable();
    }

    private void SetHighLight(bool highLight)
    {
        // A repeated call with the same state does nothing.
        if (_isHighLight == highLight)
        {
            return;
        }
        _isHighLight = highLight;
        for (int i = 0; i < _targets.Count; i++)
        {
            if (_targets[i] != null)
            {
                // Always computed from the stored colour, so repeated presses never darken
                // further.
                _targets[i].color = highLight ? _targetColors[i] * pressedTint : _targetColors[i];
            }
        }
    }
}
