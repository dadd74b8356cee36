using UnityEngine;

/// <summary>
/// A place on the map where a duck of the find-ducks activity can hide; the duck is its child
/// object, shown only while a duck waits there.
/// </summary>
public class FindDucksMapItem : MonoBehaviour
{
    public GameObject duck;

    [ContextMenu("自动挂载子节点的引用")]
    public void AutoFindDuckChild()
    {
        if (transform.childCount > 0)
        {
            duck = transform.GetChild(0).gameObject;
        }
    }

    public void SetVisiable(bool visiable)
    {
        if (duck == null)
        {
            AutoFindDuckChild();
        }
        if (duck != null)
        {
            duck.SetActive(visiable);
        }
    }
}
