/*
 * Static helpers that play, queue and reskin Spine animations by name, each in a single-target and
 * an array overload, for both SkeletonGraphic and SkeletonAnimation components. Every helper first
 * looks the name up in the skeleton data. A missing animation or skin is logged through MTDebug
 * and skipped, not thrown. PlayAnim and AddAnim return the animation's Duration in seconds, or 0
 * when it is not found, and the array forms return the longest one found.
 */
using UnityEngine;
using Spine;

public static class SpineUtil
{
	/// <summary>
	/// Replaces whatever runs on track 0. It then poses the skeleton at the animation's first frame
	/// and runs the component's Update and LateUpdate, so the new pose shows at once instead of
	/// from the next frame. The Duration it returns covers one pass of the animation and leaves out
	/// the delay.
	/// </summary>
	public static float PlayAnim(Spine.Unity.SkeletonGraphic sg, string anim, bool loop, float delay)
	{
		Spine.Animation spineAnim = sg.SkeletonData.FindAnimation(anim);
		if (spineAnim == null)
		{
			MTDebug.LogError(string.Format("[SpineUtil]PlayAnim: spineAnim == null!! sg = {0}, anim = {1}", sg, anim));
			return 0;
		}

		TrackEntry trackEntry = sg.AnimationState.SetAnimation(0, spineAnim, loop);
		trackEntry.Delay = delay;
		sg.Skeleton.PoseWithAnimation(spineAnim, 0);
		sg.Update();
		sg.LateUpdate();
		return spineAnim.Duration;
	}

	/// <summary>
	/// Does the same as the single form for each element and skips any skeleton without the
	/// animation. It returns the longest duration found, or 0 for an empty array or no matches;
	/// durations 1.2 and 0.8 return 1.2.
	/// </summary>
	public static float PlayAnim(Spine.Unity.SkeletonGraphic[] sgs, string anim, bool loop, float delay)
	{
		float retVal = 0;
		foreach (var sg in sgs)
		{
			Spine.Animation spineAnim = sg.SkeletonData.FindAnimation(anim);
			if (spineAnim == null)
			{
				MTDebug.LogError(string.Format("[SpineUtil]PlayAnim: spineAnim == null!! sg = {0}, anim = {1}", sg, anim));
				continue;
			}

			TrackEntry trackEntry = sg.AnimationState.SetAnimation(0, spineAnim, loop);
			trackEntry.Delay = delay;
			sg.Skeleton.PoseWithAnimation(spineAnim, 0);
			sg.Update();
			sg.LateUpdate();
			retVal = Mathf.Max(retVal, spineAnim.Duration);
		}
		return retVal;
	}

	/// <summary>
	/// Queues the animation after the current entry on track 0 instead of replacing it, and neither
	/// poses nor updates the skeleton. The returned duration leaves out the delay and anything
	/// queued earlier.
	/// </summary>
	public static float AddAnim(Spine.Unity.SkeletonGraphic sg, string anim, bool loop, float delay)
	{
		Spine.Animation spineAnim = sg.SkeletonData.FindAnimation(anim);
		if (spineAnim == null)
		{
			MTDebug.LogError(string.Format("[SpineUtil]AddAnim: spineAnim == null!! sg = {0}, anim = {1}", sg, anim));
			return 0;
		}

		sg.AnimationState.AddAnimation(0, spineAnim, loop, delay);
		return spineAnim.Duration;
	}

	/// <summary>
	/// Queues on each element that has the animation and returns the longest duration, or 0 if none
	/// has it.
	/// </summary>
	public static float AddAnim(Spine.Unity.SkeletonGraphic[] sgs, string anim, bool loop, float delay)
	{
		float retVal = 0;
		foreach (var sg in sgs)
		{
			Spine.Animation spineAnim = sg.SkeletonData.FindAnimation(anim);
			if (spineAnim == null)
			{
				MTDebug.LogError(string.Format("[SpineUtil]AddAnim: spineAnim == null!! sg = {0}, anim = {1}", sg, anim));
				continue;
			}

			sg.AnimationState.AddAnimation(0, spineAnim, loop, delay);
			retVal = Mathf.Max(retVal, spineAnim.Duration);
		}
		return retVal;
	}

	/// <summary>
	/// Leaves the current skin in place when the name is not found.
	/// </summary>
	public static void SetSkin(Spine.Unity.SkeletonGraphic sg, string skinName)
	{
		Skin skin = sg.Skeleton.Data.FindSkin(skinName);
		if(skin == null)
		{
			MTDebug.LogError(string.Format("[SpineUtil]SetSkin: spineAnim == null!! sg = {0}, skinName = {1}", sg, skinName));
			return;
		}
		sg.Skeleton.SetSkin(skin);
	}

	/// <summary>
	/// Applies the skin to each element that has it; the other elements keep their skin.
	/// </summary>
	public static void SetSkin(Spine.Unity.SkeletonGraphic[] sgs, string skinName)
	{
		foreach (var sg in sgs)
		{
			Skin skin = sg.Skeleton.Data.FindSkin(skinName);
			if (skin == null)
			{
				MTDebug.LogError(string.Format("[SpineUtil]SetSkin: spineAnim == null!! sg = {0}, skinName = {1}", sg, skinName));
				continue;
			}
			sg.Skeleton.SetSkin(skin);
		}
	}

	/// <summary>
	/// Works like the SkeletonGraphic form but reads the animation from sa.Skeleton.Data.
	/// </summary>
	public static float PlayAnim(Spine.Unity.SkeletonAnimation sa, string anim, bool loop, float delay)
	{
		Spine.Animation spineAnim = sa.Skeleton.Data.FindAnimation(anim);
		if (spineAnim == null)
		{
			MTDebug.LogError(string.Format("[SpineUtil]PlayAnim: spineAnim == null!! sa = {0}, anim = {1}", sa, anim));
			return 0;
		}

		TrackEntry trackEntry = sa.AnimationState.SetAnimation(0, spineAnim, loop);
		trackEntry.Delay = delay;
		sa.Skeleton.PoseWithAnimation(spineAnim, 0);
		sa.Update();
		sa.LateUpdate();
		return spineAnim.Duration;
	}

	/// <summary>
	/// Returns the longest duration among the elements that have the animation, or 0 when none do.
	/// </summary>
	public static float PlayAnim(Spine.Unity.SkeletonAnimation[] sas, string anim, bool loop, float delay)
	{
		float retVal = 0;
		foreach (var sa in sas)
		{
			Spine.Animation spineAnim = sa.Skeleton.Data.FindAnimation(anim);
			if (spineAnim == null)
			{
				MTDebug.LogError(string.Format("[SpineUtil]PlayAnim: spineAnim == null!! sa = {0}, anim = {1}", sa, anim));
				continue;
			}

			TrackEntry trackEntry = sa.AnimationState.SetAnimation(0, spineAnim, loop);
			trackEntry.Delay = delay;
			sa.Skeleton.PoseWithAnimation(spineAnim, 0);
			sa.Update();
			sa.LateUpdate();
			retVal = Mathf.Max(retVal, spineAnim.Duration);
		}
		return retVal;
	}

	/// <summary>
	/// Queues without replacing or posing, like the SkeletonGraphic form.
	/// </summary>
	public static float AddAnim(Spine.Unity.SkeletonAnimation sa, string anim, bool loop, float delay)
	{
		Spine.Animation spineAnim = sa.Skeleton.Data.FindAnimation(anim);
		if (spineAnim == null)
		{
			MTDebug.LogError(string.Format("[SpineUtil]AddAnim: spineAnim == null!! sa = {0}, anim = {1}", sa, anim));
			return 0;
		}

		sa.AnimationState.AddAnimation(0, spineAnim, loop, delay);
		return spineAnim.Duration;
	}

	/// <summary>
	/// Skips elements without the animation and returns the longest duration queued.
	/// </summary>
	public static float AddAnim(Spine.Unity.SkeletonAnimation[] sas, string anim, bool loop, float delay)
	{
		float retVal = 0;
		foreach (var sa in sas)
		{
			Spine.Animation spineAnim = sa.Skeleton.Data.FindAnimation(anim);
			if (spineAnim == null)
			{
				MTDebug.LogError(string.Format("[SpineUtil]AddAnim: spineAnim == null!! sa = {0}, anim = {1}", sa, anim));
				continue;
			}

			sa.AnimationState.AddAnimation(0, spineAnim, loop, delay);
			retVal = Mathf.Max(retVal, spineAnim.Duration);
		}
		return retVal;
	}

	/// <summary>
	/// Keeps the current skin when the name is not found.
	/// </summary>
	public static void SetSkin(Spine.Unity.SkeletonAnimation sa, string skinName)
	{
		Skin skin = sa.Skeleton.Data.FindSkin(skinName);
		if (skin == null)
		{
			MTDebug.LogError(string.Format("[SpineUtil]SetSkin: spineAnim == null!! sa = {0}, skinName = {1}", sa, skinName));
			return;
		}
		sa.Skeleton.SetSkin(skin);
	}

	public static void SetSkin(Spine.Unity.SkeletonAnimation[] sas, string skinName)
	{
		foreach (var sa in sas)
		{
			Skin skin = sa.Skeleton.Data.FindSkin(skinName);
			if (skin == null)
			{
				MTDebug.LogError(string.Format("[SpineUtil]SetSkin: spineAnim == null!! sa = {0}, skinName = {1}", sa, skinName));
				continue;
			}
			sa.Skeleton.SetSkin(skin);
		}
	}
}
