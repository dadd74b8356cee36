using UnityEngine;

/// <summary>
/// One layer of a plank's look made of one tile per covered cell: the slice template (the first
/// child) is copied for every cell of the plank.
/// </summary>
public class PlankGridSlices : MonoBehaviour
{
    public GameObject slice;

    public void InitView(PlankModel plank)
    {
        if (slice == null && transform.childCount > 0)
        {
            slice = transform.GetChild(0).gameObject;
        }
        if (slice == null)
        {
            return;
        }
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            GameObject child = transform.GetChild(i).gameObject;
            if (child != slice)
            {
                Destroy(child);
            }
        }
        slice.SetActive(true);
        for (int r = 0; r < plank.rowSpan; r++)
        {
            for (int c = 0; c < plank.colSpan; c++)
            {
                GameObject tile = r == 0 && c == 0 ? slice : Instantiate(slice);
                tile.transform.SetParent(transform, false);
                tile.transform.localPosition = new Vector3(c, r, 0f);
            }
        }
    }
}
