/*
 * Flies one found duck from a screen point to the ducks map entry icon. Create instantiates the
 * prefab with a random skin, and Play places it on the UI root canvas at the tap position. A
 * coroutine waits a frame, flags or unfolds the entry group, then plays "in". When "in" ends it
 * plays "flying" and starts a curve tween toward the entry, and on arrival it runs the callback
 * and destroys itself. The static instanceCount tracks live ducks through Awake and OnDestroy, and
 * the entry waits for it to reach zero.
 */
using System;
using System.Collections;
using UnityEngine;
using Spine.Unity;

public class FindDucksActivityMapDuckFly : MonoBehaviour
{
	public SkeletonGraphic skeleton;

	/// <summary>
	/// Incremented in Awake and decremented in OnDestroy, so it counts ducks still alive.
	/// </summary>
	public static int instanceCount = 0;

	private Vector3 _targetPos;
	private Action _onComplete;

	public static FindDucksActivityMapDuckFly Create()
	{
		GameObject prefab = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/DailyEventFindingDucks/MapDuck.prefab");
		FindDucksActivityMapDuckFly instance = UnityEngine.Object.Instantiate(prefab).GetComponent<FindDucksActivityMapDuckFly>();
		// Random.Range with ints excludes the upper bound, so the skin name is one of "1" to "5".
		instance.skeleton.Skeleton.SetSkin(UnityEngine.Random.Range(1, 6).ToString());
		instance.skeleton.gameObject.SetActive(true);
		return instance;
	}

	public void Awake()
	{
		instanceCount++;
	}

	public void Play(Vector3 eggScreenPos, Action onComplete)
	{
		Canvas canvasRoot = HopEnvController.Current.uiRoot;
		transform.SetParent(canvasRoot.transform);
		transform.localScale = Vector3.one;
		transform.localEulerAngles = Vector3.zero;

		Vector2 pos;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRoot.transform as RectTransform, eggScreenPos, canvasRoot.worldCamera, out pos);
		skeleton.gameObject.SetActive(true);
		transform.GetComponent<RectTransform>().localPosition = pos;

		_onComplete = onComplete;
		StartCoroutine(PlayEggJumpAnim());

	}

	IEnumerator PlayEggJumpAnim()
	{
		// Waits one frame before touching the entry.
		yield return null;
		if (FindDucksActivityEntry.Instance != null)
		{
			// If the entry is already animating, another duck is in flight, so the group is
			// unfolded to show the icon.
			if (FindDucksActivityEntry.Instance.isPlayingAnim)
			{
				FindDucksActivityEntry.Instance.entryGroup.UnFold();
			}
			else
			{
				FindDucksActivityEntry.Instance.isPlayingAnim = true;
			}
		}

		skeleton.AnimationState.SetAnimation(0, "in", false);
		skeleton.AnimationState.Complete += OnScaleComplete;
	}

	private void OnScaleComplete(Spine.TrackEntry trackEntry)
	{
		skeleton.AnimationState.Complete -= OnScaleComplete;
		// With no entry to fly to, the duck finishes at once and still calls the callback.
		if (FindDucksActivityEntry.Instance == null)
		{
			OnFlyComplete();
			return;
		}
		skeleton.AnimationState.SetAnimation(0, "flying", false);

		Canvas canvasRoot = HopEnvController.Current.uiRoot;
		Vector2 pos = canvasRoot.worldCamera.WorldToScreenPoint(FindDucksActivityEntry.Instance.transform.position);
		RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRoot.transform as RectTransform, pos, canvasRoot.worldCamera, out pos);
		// The target point is the entry position in canvas space, moved by a fixed offset.
		pos.x += 70;
		pos.y -= 90;

		CurveTemplate curveTemplate = AssetUtility.CreateCurveTemplate("Ducks_FlyCurve1");
		curveTemplate.target = transform;
		// The curve takes distances relative to the duck's current local position, not an absolute
		// target.
		curveTemplate.info.distanceX = pos.x - transform.localPosition.x;
		curveTemplate.info.distanceY = pos.y - transform.localPosition.y;
		curveTemplate.info.duration = 1f;
		curveTemplate.endCallBack += OnFlyComplete;
		curveTemplate.isExecute = true;
	}

	private void OnFlyComplete()
	{
		if (_onComplete != null)
		{
			_onComplete();
		}
		// DestroyImmediate runs OnDestroy right away, so instanceCount drops as soon as the
		// callback returns.
		UnityEngine.Object.DestroyImmediate(gameObject);
	}

	private void OnDestroy()
	{
		instanceCount--;
	}
}
