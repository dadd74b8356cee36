using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A place on the map where a duck of the find-ducks activity can hide; the duck is its child
/// object, shown only while a duck waits there. A tap on the duck is handed to the ducks' manager.
/// </summary>
public class FindDucksMapItem : MonoBehaviour, IPointerClickHandler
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

    public void OnPointerClick(PointerEventData eventData)
    {
        if (FindDucksActivityMapDucksManager.instance != null)
        {
            FindDucksActivityMapDucksManager.instance.HitDuck(eventData.position);
        }
    }
}
