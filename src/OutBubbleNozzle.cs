/*
 * View for a bubble nozzle item. UpdateView turns the sprite about Z so it faces the model's
 * direction. ShowPopAnim plays the launch animation while a shrunken bubble and a particle trail
 * rise one unit from the nozzle and then destroy themselves.
 */
using UnityEngine;
using QuabeRex;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class OutBubbleNozzle : ItemView
{

	public OutBubbleNozzle()
	{
	}

    /// <summary>
    /// Casts the base model; this is null when the model is another ItemModel type.
    /// </summary>
    public OutBubbleNozzleModel nozzle { get { return model as OutBubbleNozzleModel; } }

	public override void UpdateView ()
	{
		OnDirectionChange();
	}

    /// <summary>
    /// 方向发生变化
    /// </summary>
    void OnDirectionChange()
    {
        Vector2 direction = nozzle.direction;
        // Up is the default: any direction other than down, left or right leaves the angle at 0.
        // For example, Vector2.left gives 90 degrees and Vector2.right gives 270.
        Vector3 rotation = new Vector3(0, 0, 0);
        if (direction == Vector2.down)
        {
            rotation.z = 180;
        }
        else if (direction == Vector2.left)
        {
            rotation.z = 90;
        }
        else if (direction == Vector2.right)
        {
            rotation.z = 270;
        }

        this.transform.localEulerAngles = rotation;

    }
    public void ShowPopAnim()
    {
        float moveTime = 1f;
        Vector3 srcPos = new Vector3(0f, 0f, -0.01f);
        // The target's y equals moveTime, so the bubble rises one unit in local space; the small
        // negative z keeps it offset from the nozzle's plane.
        Vector3 desPos = new Vector3(0, moveTime, srcPos.z);

        ShowAnim("launch", false, 0, true);

        float dBubbleStartTime = 0.1f;
        // The bubble waits 0.1 s and then moves for 0.3 s, so it arrives 0.4 s after the call.
        float dBubbleLastTime = 0.4f - dBubbleStartTime;

        GameObject bubble = AssetUtility.CreateBubble(true);
        Vector3 dbScale = bubble.transform.localScale;
        float scaleDown = 0.1f;
        // The bubble starts at a tenth of its prefab scale, and the scale-by factor 1/scaleDown =
        // 10 is the inverse of that shrink.
        bubble.transform.localScale = new Vector3(dbScale.x * scaleDown, dbScale.y * scaleDown, dbScale.z * scaleDown);
        bubble.transform.localPosition = srcPos;
        MTSpawn moveAndScale = new MTSpawn(new MTMoveTo(dBubbleLastTime, desPos, false), new MTScaleBy(dBubbleLastTime, 1f / scaleDown));
        bubble.RunActions(new MTDelayTime(dBubbleStartTime), moveAndScale, new MTDestroy(0));
        TransformUtil.AddChild(this.transform, bubble.transform, false);//只是为了bubble是在OutBubbleNozzle的层级内


        // The trail moves to the nozzle's world position plus desPos, so the z offsets are cleared
        // to keep it at the nozzle's depth.
        srcPos.z = 0;
        desPos.z = 0;
        GameObject effect = AssetUtility.InstantiatePrefab("Effects/Particle/Bubble/bubble_flying", true, true, true);
        effect.transform.position = this.transform.position;
        // The extra 0.1 s wait before destroy lets the trail stay visible for a moment after it
        // arrives.
        effect.RunActions(new MTDelayTime(dBubbleStartTime), new MTMoveTo(dBubbleLastTime, this.transform.position+desPos, true), 
                        new MTDelayTime(0.1f), new MTDestroy(0));
    }
}
