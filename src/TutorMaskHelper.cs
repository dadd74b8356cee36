using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dark mask of a tutorial step: it dims the screen (main alpha) and holds the objects cut out
/// of it, which stay visible and tappable.
/// </summary>
public class TutorMaskHelper : MonoBehaviour
{
    public const string TARGETS_OBJECT = "targets";
    public const string MOVES_OBJECT = "moves";

    public Image mainImage;

    public TOTUR_UNMASKED_OBJECT unmaskedObj = TOTUR_UNMASKED_OBJECT.None;

    private List<GameObject> _maskHolders = new List<GameObject>();

    public List<GameObject> MaskHolders
    {
        get { return _maskHolders; }
    }

    public void SetMaskedMainAlpha(float alpha)
    {
        if (mainImage != null)
        {
            Color color = mainImage.color;
            color.a = alpha;
            mainImage.color = color;
        }
    }

    public void ClearMaskHolder()
    {
        _maskHolders.Clear();
        unmaskedObj = TOTUR_UNMASKED_OBJECT.None;
    }

    /// <summary>
    /// Cuts the object out of the mask; the level bar's targets and moves are remembered by kind.
    /// </summary>
    public void AddMaskHolder(string objName, GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        _maskHolders.Add(obj);
        if (objName == TARGETS_OBJECT)
        {
            unmaskedObj = TOTUR_UNMASKED_OBJECT.Targets;
        }
        else if (objName == MOVES_OBJECT)
        {
            unmaskedObj = TOTUR_UNMASKED_OBJECT.Moves;
        }
    }
}
