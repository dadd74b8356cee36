using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ranking list of an activity panel: one row view per data item, made from the row template
/// under the content holder, in the order of the data.
/// </summary>
public class ActivityMagicRankList : MonoBehaviour
{
    /// <summary>
    /// The data of one row.
    /// </summary>
    public abstract class ItemDataBase
    {
    }

    /// <summary>
    /// The view of one row.
    /// </summary>
    public abstract class ItemUIBase : MonoBehaviour
    {
        public abstract void SetData(ItemDataBase data);

        public abstract ItemDataBase GetData();
    }

    public ItemUIBase itemTemplate;
    public Transform content;

    private List<ItemUIBase> _items = new List<ItemUIBase>();

    /// <summary>
    /// Shows the rows, reusing the row views already made.
    /// </summary>
    public void SetDatas<T>(IList<T> datas) where T : ItemDataBase
    {
        if (itemTemplate != null)
        {
            itemTemplate.gameObject.SetActive(false);
        }
        for (int i = 0; i < datas.Count; i++)
        {
            if (i >= _items.Count)
            {
                ItemUIBase item = Instantiate(itemTemplate, content != null ? content : transform);
                _items.Add(item);
            }
            _items[i].gameObject.SetActive(true);
            _items[i].SetData(datas[i]);
        }
        for (int i = datas.Count; i < _items.Count; i++)
        {
            _items[i].gameObject.SetActive(false);
        }
    }
}
