using UnityEngine;

/// <summary>
/// Collider of a map object that grows in stages (the sand castles): each stage has its own size
/// and offset; stage -1 switches the collider off.
/// </summary>
public class VariableLevelCollider : MonoBehaviour
{
    public Vector2[] sizes = new Vector2[0];
    public Vector2[] offsets = new Vector2[0];

    public void ExectFixCollider(int level)
    {
        BoxCollider2D box = GetComponent<BoxCollider2D>();
        if (box == null)
        {
            return;
        }
        if (level < 0 || sizes.Length == 0)
        {
            box.enabled = false;
            return;
        }
        int index = Mathf.Min(level, sizes.Length - 1);
        box.enabled = true;
        box.size = sizes[index];
        if (index < offsets.Length)
        {
            box.offset = offsets[index];
        }
    }
}
