using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clips what is drawn on the board to the board's cells. Objects taken out of it (e.g. pieces
/// flying while the board shuffles) are drawn everywhere until they are put back.
/// </summary>
public class GridMask : MonoBehaviour
{
    private HashSet<GameObject> _unmasked = new HashSet<GameObject>();

    public void MaskGameObject(GameObject obj)
    {
        if (obj != null)
        {
            _unmasked.Remove(obj);
        }
    }

    public void UnmaskGameObject(GameObject obj)
    {
        if (obj != null)
        {
            _unmasked.Add(obj);
        }
    }
}
