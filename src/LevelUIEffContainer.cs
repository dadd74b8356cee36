/*
 * Creates a UI prefab under a given canvas at a grid-local position converted to world space,
 * writes text into its first Text child, and can return it to the pool after a delay.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 关卡中UI层级的潜在容器
/// </summary>
public class LevelUIEffContainer : MonoBehaviour
{
    public RectTransform canvasAboveGrid_50;
    public RectTransform canvasDefault_1;

    public GameObject ShowUI(string text, RectTransform parent, string path, Vector3 pos, float autoDestroyTime = -1, float localScale = 1)
    {
        if (parent == null)
        {
            MTDebug.LogError("LevelUIEffContainer.ShowUI: parnet is null");
            return null;
        }

        // pos is given in the grid view's local space and becomes a world position here.
        pos = LevelController.Current.currGridView.transform.TransformPoint(pos);

        GameObject eff = AssetUtility.InstantiatePrefab(path);
        eff.transform.SetParent(parent);
        // z is flattened to 0 so the element sits on the canvas plane.
        pos = new Vector3(pos.x, pos.y, 0);
        eff.transform.position = pos;
        eff.transform.localScale = new Vector3(1, 1, 1);

        // A value of zero or less, including the default -1, keeps the object until someone
        // removes it.
        if (autoDestroyTime > 0)
        {
            AssetUtility.PoolDestroy(eff, autoDestroyTime, false);
        }

        Text t = eff.GetComponentInChildren<Text>();
        if (t != null)
        {
            t.text = text;
        }

        return eff;
    }
}
