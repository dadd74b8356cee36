using Spine.Unity;
using UnityEngine;

/// <summary>
/// The row of nails along one edge of a plank: one nail (copy of the template, the first child)
/// per column at height y; they play their strike animation when the plank opens.
/// </summary>
public class PlankNailViews : MonoBehaviour
{
    public const string ANIM_ELIM = "eliminate";

    public GameObject nail;

    public void InitView(int count, float y)
    {
        if (nail == null && transform.childCount > 0)
        {
            nail = transform.GetChild(0).gameObject;
        }
        if (nail == null)
        {
            return;
        }
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            GameObject child = transform.GetChild(i).gameObject;
            if (child != nail)
            {
                Destroy(child);
            }
        }
        nail.SetActive(true);
        for (int c = 0; c < count; c++)
        {
            GameObject item = c == 0 ? nail : Instantiate(nail);
            item.transform.SetParent(transform, false);
            item.transform.localPosition = new Vector3(c, y, 0f);
        }
    }

    public void PlayElimAnim()
    {
        SkeletonAnimation[] nails = GetComponentsInChildren<SkeletonAnimation>(true);
        for (int i = 0; i < nails.Length; i++)
        {
            nails[i].AnimationState.SetAnimation(0, ANIM_ELIM, false);
        }
    }
}
