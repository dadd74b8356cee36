/*
 * Holds one wishing-tree skin's ribbons and the flying ribbon used to reveal a new one. The owning
 * tree calls SetRibbonIndex to show ribbons up to an index and GetRibbon to pick the target. It
 * then calls ResetFlyRibbonTrans and SetFlyRibbonAnimation to prepare the flyer, and ShowRibbon
 * once it lands. treeWidth and treeHeight size the on-screen test.
 */
using UnityEngine;
using Spine.Unity;
using QuabeRex.Utils;
using QuabeRex.Actions;
using QuabeRex;

public class MapWishingTreeItem : MonoBehaviour
{
    /// <summary>
    /// Starting z rotation of the flying ribbon; the tree subtracts it when turning the flyer
    /// toward its target.
    /// </summary>
    public const int ROTATION_FORM_ANIM = 60;
    public Transform ui;
    public Transform flyNode;
    public SkeletonAnimation flyRibbonAnim;
    public Transform[] ribbons;
    [HideInInspector]
    public GameObject ribbonNeadToShow;
    public float treeWidth;
    public float treeHeight;
    public string bonesPath = string.Empty;

    [ContextMenu("添加")]
    public void AudoAddribbones()
    {
        GameObject obj = GameObject.Find("HopEnv/IsDoorwayPrefab/IsDoorwayObjects/IMEntranceSandCastle/Skins/" + bonesPath);
        int objCount = obj.transform.childCount;
        int count = ribbons.Length;
        Transform[] oldRibbons = new Transform[count];
        for (int i = 0; i < count; i++)
        {
            oldRibbons[i] = ribbons[i];
        }
        ribbons = new Transform[count + objCount];
        for (int i = 0; i < ribbons.Length; i++)
        {
            if(i < count)
            {
                ribbons[i] = oldRibbons[i];
            }
            else
            {
                ribbons[i] = obj.transform.GetChild(i - count);
            }
        }
    }
    
    protected virtual void OnEnable()
    {
        if(ui != null)
        {
            ui.gameObject.SetActive(false);
        }
        treeWidth = 5f;
        // Default size; subclasses overwrite it after calling base.
        treeHeight = 6f;
    }
    public virtual void SetFlyRibbonAnimation(string skinName)
    {
        flyRibbonAnim.Skeleton.SetSkin(skinName);
        flyRibbonAnim.AnimationState.ClearTracks();
        flyRibbonAnim.AnimationState.SetAnimation(0, "flying", false);
    }

    public void ShowRibbon()
    {
        // Starting transparent before activation lets the fade-in run from invisible.
        ribbonNeadToShow.SetAlpha(0.0f);
        ribbonNeadToShow.SetActive(true);
        ribbonNeadToShow.RunAction(new MTFadeIn(0.2f));
    }

    public void ResetFlyRibbonTrans(bool ribbonFliped)
    {
        flyNode.localPosition = Vector3.zero;
        flyNode.localScale = new Vector3(1, 1, 1);
        // A flipped target gives the flyer x scale 1, and an unflipped one gives -1.
        flyRibbonAnim.transform.localScale = new Vector3(ribbonFliped ? 1 : -1, 1, 1);
        flyRibbonAnim.transform.localRotation = Quaternion.Euler(0, 0, ROTATION_FORM_ANIM);
    }

    public void SetFlyNodeVisiable(bool isVisiable)
    {
        if(flyNode != null)
        {
            flyNode.gameObject.SetActive(isVisiable);
        }
    }

    public virtual Transform GetRibbon(int index)
    {
        // A negative index or an empty array gives null; an index past the end is clamped, so 9
        // with 5 ribbons returns ribbons[4].
        if(index < 0)
        {
            return null;
        }
        if(ribbons == null || ribbons.Length == 0)
        {
            return null;
        }
        if(index >= ribbons.Length)
        {
            index = ribbons.Length - 1;
        }
        return ribbons[index];
    }

    public void SetRibbonIndex(int ribbonIndex)
    {
        for (int i = 0; i < ribbons.Length; i++)
        {
            // Ribbons 0 through ribbonIndex are shown and the rest are hidden, so -1 hides all of
            // them.
            ribbons[i].gameObject.SetActive(i <= ribbonIndex);
        }
    }
}
