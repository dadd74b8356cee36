/*
 * Applies one sorting order to every Renderer under this object, inactive children included, once
 * at Start.
 */
using UnityEngine;

public class OrderSetting : MonoBehaviour
{
	public int order;

	void Start()
	{
		Renderer[] images = GetComponentsInChildren<Renderer>(true);
		for(int i = images.Length - 1; i >= 0; i--)
		{
			images[i].sortingOrder = order;
		}
	}
}
