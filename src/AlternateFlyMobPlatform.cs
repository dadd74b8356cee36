/*
 * Builds two empty holders for flying mobs, placed one on each side just past the camera's
 * horizontal edge, and fills the first empty holder with a new element when asked. Init(true) must
 * run before AddMob, because AddMob reads mobs.Length without a null check.
 */
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// 给魔幻棒升级关卡用的动态平台
/// </summary>
public class AlternateFlyMobPlatform : MonoBehaviour
{
	public GameObject platform;
	private GameObject[] mobs;

	public GameObject GetMobByIndex(int index) {
		if (mobs == null || index < 0 || index >= mobs.Length) {
			return null;
		}
		return mobs [index];
	}

	public void AddMob(ElementModel model) {
		int idx = -1;
		// Only a holder with no children counts as free, so a third AddMob call after both holders
		// are filled adds nothing.
		for(int i=0;i<mobs.Length;i++) {
			if(mobs[i].transform.childCount==0) {
				idx = i;
				break;
			}
		}
		if(idx==-1) {
			return;
		}
		Element element = AssetUtility.CreateElement (model);
		LevelController.Current.currGridView.AddItem (element);
		element.StopAnim ();
		mobs[idx].transform.AddChild (element.transform, true);
		// The lift scales with the element's own scale, for example a scale.y of 2 gives a local y
		// of 0.77.
		element.transform.localPosition = new Vector3 (0, element.transform.localScale.y * 0.385f, 0);
	}

	public void Init(bool active) {
		gameObject.SetActive (active);
		if (!active) {
			return;
		}
		platform.SetActive (false);
		mobs = new GameObject[2];
		for(int i=0;i<mobs.Length;i++) {
			mobs [i] = new GameObject ("flyMobHolder_"+i);
			transform.AddChild (mobs [i].transform);
		}

		CameraAdapter ca = Camera.main.GetComponent<CameraAdapter> ();
		// With a camera width of 10, x is 5.7, so holder 0 sits at (5.7, 5) and holder 1 at (-5.7,
		// 5).
		float x = ca.cameraSize.width * 0.5f + 0.7f;
		float y = 5f;
		for(int i=0;i<mobs.Length;i++) {
			if (i > 0) {
				x = -x;
			}
			mobs [i].transform.localPosition = new Vector3 (x, y, 0);
		}
	}
    
}
