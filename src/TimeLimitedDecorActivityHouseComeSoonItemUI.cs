/*
 * Sets the placeholder "coming soon" cell's image in Awake from a fixed asset path. If loading
 * returns null, the image keeps its existing texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeLimitedDecorActivityHouseComeSoonItemUI : MonoBehaviour
{

    [SerializeField]
    private RawImage _imageComeSoon;

    void Awake()
    {
        var imagePath = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimited_Commingsoon.png";
        var image = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Texture>(imagePath);
        if (image != null)
        {
            _imageComeSoon.texture = image;
        }
    }
}
