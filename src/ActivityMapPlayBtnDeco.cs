/*
 * Shows an activity's corner decoration on two play-button anchors, normal and bonus. With show
 * true it lazily loads the asset from GetAssetPath, either as a sprite set on each anchor's Image
 * or as a prefab instantiated once per anchor and parented under it. The anchors are then
 * activated only if the load succeeded. With show false it skips loading and deactivates both
 * anchors, leaving any loaded asset and instances in place.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public abstract class ActivityMapPlayBtnDeco : MonoBehaviour
{
	public Transform normalBtnDeco;
	public Transform bonusBtnDeco;
	public DecoType decoType = DecoType.Sprite;
	
	private Sprite _sprite;
	private GameObject _prefab;
	private GameObject _gameObjectNormal;
	private GameObject _gameObjectBonus;
	
	public enum DecoType
	{
		Sprite,
		GameObject
	}

	protected abstract ActivityType GetActivityType();
	protected abstract string GetAssetPath();

	public virtual void UpdateView(bool show)
	{
		if(show) {
			// 以图片方式挂载到主界面上
			if(decoType == DecoType.Sprite) {
				// The sprite is cached after the first successful load; a failed load leaves it
				// null, so the next visible call tries again.
				if(_sprite == null) {
					// 加载角标
					if(!string.IsNullOrEmpty(GetAssetPath())) {
						_sprite = AssetBundleManager.Instance.LoadAsset<Sprite>(GetAssetPath());
						if (_sprite == null)
						{
							MTDebug.LogError ("#<活动># 加载活动角标Sprite失败，路径："+ GetAssetPath());
						}
						if (normalBtnDeco != null)
						{
							// Each anchor must carry an Image component.
							normalBtnDeco.GetComponent<Image>().sprite = _sprite;
						}
						if (bonusBtnDeco != null)
						{
							bonusBtnDeco.GetComponent<Image>().sprite = _sprite;
						}
					}
				}
				// 加载不到图片则隐藏深受图片的整个角标对象
				show = show && (_sprite != null);
			}
			// 以GameObject方式挂载到主界面上
			else if(decoType == DecoType.GameObject) {
				if (_prefab == null)
				{
					string path = GetAssetPath();
					if (!string.IsNullOrEmpty(path))
					{
						_prefab = AssetBundleManager.Instance.LoadAsset<GameObject>(path);
					}
				}
				
				if (normalBtnDeco != null)
				{
					// One instance per anchor is made and kept; later calls only re-parent it and
					// reset its local position, scale and rotation.
					if (_gameObjectNormal == null && _prefab != null)
					{
						_gameObjectNormal = Object.Instantiate(_prefab);
					}
					if (_gameObjectNormal != null)
					{
						_gameObjectNormal.transform.SetParent(normalBtnDeco);
						_gameObjectNormal.transform.localPosition = Vector3.zero;
						_gameObjectNormal.transform.localScale = Vector3.one;
						_gameObjectNormal.transform.localEulerAngles = Vector3.zero;
					}
				}
				else if(_gameObjectNormal != null) {
					GameObject.DestroyImmediate(_gameObjectNormal);
					_gameObjectNormal = null;
				}
				
				if (bonusBtnDeco != null)
				{
					if (_gameObjectBonus == null && _prefab != null)
					{
						_gameObjectBonus = Object.Instantiate(_prefab);
					}
					if (_gameObjectBonus != null)
					{
						_gameObjectBonus.transform.SetParent(bonusBtnDeco);
						_gameObjectBonus.transform.localPosition = Vector3.zero;
						_gameObjectBonus.transform.localScale = Vector3.one;
						_gameObjectBonus.transform.localEulerAngles = Vector3.zero;
					}
				}
				else if(_gameObjectBonus != null) {
					GameObject.DestroyImmediate(_gameObjectBonus);
					_gameObjectBonus = null;
				}
				// 加载不到图片则隐藏深受图片的整个角标对象
				show = show && (_prefab != null);
			}
		}
		if (normalBtnDeco != null) {
			normalBtnDeco.gameObject.SetActive (show);
		}
		if (bonusBtnDeco != null) {
			bonusBtnDeco.gameObject.SetActive (show);
		}
	}
}
