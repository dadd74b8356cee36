/*
 * Builds a scroll list from template children of the content. Init clears the old items, collects
 * the templates once, clones the template the helper names for each index and places each clone in
 * its slot. It then sizes the content for the whole count and scrolls to the focus index. Slot
 * positions, content size and scroll offset all derive from itemSize, spacing and ItemsPerLine, so
 * these must agree. Templates stay cached across Init calls, while Clear drops the items and the
 * helper.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scroll list whose items are made from template children of content (inactive, named as the
/// helper's GetItemName returns). Items are laid out in rows or columns after listType, and the
/// list scrolls so the focused item sits where the align type says.
/// </summary>
public class LoopList : MonoBehaviour
{
    public LoopListExampleType listType = LoopListExampleType.HorizonList;
    public ScrollRect scrollRect;
    public RectTransform content;

    /// <summary>
    /// Width (horizontal lists) or height (vertical lists) of one item slot, and the items across a
    /// grid line.
    /// </summary>
    public Vector2 itemSize = new Vector2(300f, 300f);
    public float spacing = 0f;
    public int lineCount = 1;

    /// <summary>
    /// Set by Init and reset to null by Clear; it names the template for each index and binds each
    /// item's data.
    /// </summary>
    private ILoopListHelper _helper;
    private List<LoopListItemBase> _items = new List<LoopListItemBase>();
    /// <summary>
    /// Template name to item, filled on the first Init and kept afterwards; null until then.
    /// </summary>
    private Dictionary<string, LoopListItemBase> _templates;

    private RectTransform Content
    {
        get
        {
            if (content == null)
            {
                // Falls back to the scroll rect's content, then to this object's own
                // RectTransform, and caches the result in the field.
                content = scrollRect != null ? scrollRect.content : transform as RectTransform;
            }
            return content;
        }
    }

    private bool IsHorizontal
    {
        get { return listType == LoopListExampleType.HorizonList || listType == LoopListExampleType.HorizonGrid; }
    }

    private int ItemsPerLine
    {
        get
        {
            bool grid = listType == LoopListExampleType.HorizonGrid || listType == LoopListExampleType.VerticalGrid;
            // Lists keep one item per line; grids use lineCount, raised to at least 1 so the
            // divisions by ItemsPerLine never divide by zero.
            return grid ? Mathf.Max(1, lineCount) : 1;
        }
    }

    /// <summary>
    /// Builds itemCount items, binding each through the helper, and focuses on focusIndex.
    /// </summary>
    public void Init(ILoopListHelper helper, int itemCount, int focusIndex, AlignType alignType)
    {
        Clear();
        _helper = helper;
        FindTemplates();
        for (int i = 0; i < itemCount; i++)
        {
            LoopListItemBase template;
            // A missing template skips the index but leaves its slot empty, since later items keep
            // their own index and the content is still sized for itemCount.
            if (!_templates.TryGetValue(_helper.GetItemName(i), out template))
            {
                MTDebug.LogError("[LoopList] no item template named " + _helper.GetItemName(i));
                continue;
            }
            LoopListItemBase item = Instantiate(template.gameObject).GetComponent<LoopListItemBase>();
            item.transform.SetParent(Content, false);
            item.transform.localScale = Vector3.one;
            item.gameObject.SetActive(true);
            item.enabled = true;
            item.ItemIndex = i;
            PlaceItem(item, i);
            _items.Add(item);
            // Runs after the item is placed and added, so the helper sees a positioned item with
            // its index already set.
            _helper.OnItemIndexChanged(item, i);
        }
        ResizeContent(itemCount);
        FocusOn(focusIndex, alignType);
    }

    /// <summary>
    /// Removes every item; the templates stay.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            if (_items[i] != null)
            {
                _items[i].Clear();
                _items[i].ItemIndex = -1;
                Destroy(_items[i].gameObject);
            }
        }
        _items.Clear();
        _helper = null;
    }

    private void FindTemplates()
    {
        if (_templates != null)
        {
            // Templates are collected only once; they are deactivated below, and the cache keeps
            // this first set.
            return;
        }
        _templates = new Dictionary<string, LoopListItemBase>();
        for (int i = 0; i < Content.childCount; i++)
        {
            Transform child = Content.GetChild(i);
            LoopListItemBase item = child.GetComponent<LoopListItemBase>();
            // The first child with a given name wins; later children of the same name are neither
            // used nor hidden.
            if (item != null && !_templates.ContainsKey(child.name))
            {
                _templates.Add(child.name, item);
                child.gameObject.SetActive(false);
            }
        }
    }

    private Vector2 SlotSize
    {
        get { return new Vector2(itemSize.x + spacing, itemSize.y + spacing); }
    }

    private void PlaceItem(LoopListItemBase item, int index)
    {
        int line = index / ItemsPerLine;
        int column = index % ItemsPerLine;
        Vector2 slot = SlotSize;
        // Lines run along the scroll axis and columns across it. y grows downward as negative
        // values, and half the item size is added so the position is the item's centre.
        Vector3 position = IsHorizontal
            ? new Vector3(line * slot.x + itemSize.x * 0.5f, -column * slot.y - itemSize.y * 0.5f, 0f)
            : new Vector3(column * slot.x + itemSize.x * 0.5f, -line * slot.y - itemSize.y * 0.5f, 0f);
        item.transform.localPosition = position;
    }

    private void ResizeContent(int itemCount)
    {
        // Rounds up: 5 items at 2 per line need 3 lines, so a horizontal content becomes 3 × 320 =
        // 960 wide, trailing spacing included.
        int lines = (itemCount + ItemsPerLine - 1) / ItemsPerLine;
        Vector2 slot = SlotSize;
        Vector2 size = Content.sizeDelta;
        if (IsHorizontal)
        {
            size.x = lines * slot.x;
        }
        else
        {
            size.y = lines * slot.y;
        }
        Content.sizeDelta = size;
    }

    /// <summary>
    /// Scrolls so the item's line is at the start, centre or end of the view.
    /// </summary>
    private void FocusOn(int index, AlignType alignType)
    {
        if (index < 0 || scrollRect == null)
        {
            return;
        }
        RectTransform viewport = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.transform as RectTransform;
        float viewLength = IsHorizontal ? viewport.rect.width : viewport.rect.height;
        float slotLength = IsHorizontal ? SlotSize.x : SlotSize.y;
        // Integer division first turns the index into its line, then the line into a distance
        // along the scroll axis.
        float itemStart = index / ItemsPerLine * slotLength;
        float offset = itemStart;
        if (alignType == AlignType.AlignCenter)
        {
            // Example: a vertical view 800 high with slots of 320 and index 4 gives itemStart
            // 1280; centring gives 1280 + 160 - 400 = 1040 before the clamp.
            offset = itemStart + slotLength * 0.5f - viewLength * 0.5f;
        }
        else if (alignType == AlignType.AlignEnd)
        {
            offset = itemStart + slotLength - viewLength;
        }
        float contentLength = IsHorizontal ? Content.sizeDelta.x : Content.sizeDelta.y;
        // Keeps the view inside the content; when the content is shorter than the view, the offset
        // becomes 0.
        offset = Mathf.Clamp(offset, 0f, Mathf.Max(0f, contentLength - viewLength));
        Vector2 position = Content.anchoredPosition;
        if (IsHorizontal)
        {
            // To show later items, horizontal content moves left (negative x) and vertical content
            // moves up (positive y).
            position.x = -offset;
        }
        else
        {
            position.y = offset;
        }
        Content.anchoredPosition = position;
    }
}
