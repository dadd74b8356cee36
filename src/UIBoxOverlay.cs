/*
 * Dims the screen behind the topmost open box. UpdateView scans the siblings under its parent from
 * last to first for the first active one carrying UIBoxOverlayInfo, fades to that box's alpha, and
 * moves itself and then the box to the end, so the box draws right above the overlay; with no box
 * it fades out and deactivates. Clicks on the overlay are passed to that box.
 */
using UnityEngine;
using QuabeRex.UI;

public class UIBoxOverlay : MonoBehaviour, UICacheInfo
{
    public static string UIBoxOverlayInfoUpdateEvent = "UIBoxOverlayInfoUpdate";
    public static string UIBoxOverlayInfoChangedEvent = "UIBoxOverlayInfoChangedEvent";

    private ModalOverlay _overlay;
    private ImageFade _imageFade;

    public UIBoxOverlayInfo LastUIBoxOverlayInfo { get; private set; }

    UIHolderType UICacheInfo.HolderType()
    {
        return UIHolderType.Box;
    }

    bool UICacheInfo.GlobalCache()
    {
        return true;
    }

    GameObject UICacheInfo.CacheGameObject()
    {
        return gameObject;
    }


    public static UIBoxOverlay Current
    {
        get
        {
            // Null before the UI manager exists, so the static helpers do nothing then.
            if (UIManager.Instance == null)
            {
                return null;
            }

            return UIManager.Instance.GetCacheGameObject<UIBoxOverlay>();
        }
    }

    public static void StaticUpdateView()
    {
        UIBoxOverlay overlay = Current;
        if (overlay != null)
        {
            overlay.UpdateView();
        }
    }

    void Awake()
    {
        // If the manager refuses the registration, no overlay or fade components are added.
        if (!UIManager.Instance.AddCacheGameObject<UIBoxOverlay>(this))
        {
            return;
        }
        _overlay = gameObject.AddComponent<ModalOverlay>();
        _overlay.color = Color.black;
        _overlay.clickHandler = OverlayClickHandler;
        _imageFade = gameObject.AddComponent<ImageFade>();
    }

    public static bool HasBox()
    {
        UIBoxOverlay overlay = Current;
        return overlay != null && overlay.LastUIBoxOverlayInfo != null;
    }

    void UpdateView()
    {
        UIBoxOverlayInfo oldBoxInfo = LastUIBoxOverlayInfo;

        LastUIBoxOverlayInfo = null;
        Transform holderTransform = transform.parent;
        int count = holderTransform.childCount;

        // Walks from the last child down: with 3 children it checks indexes 2, 1 and 0, so later
        // siblings win.
        for (int index = count; index > 0; --index)
        {
            int nativeIndex = index - 1;
            GameObject go = holderTransform.GetChild(nativeIndex).gameObject;
            if (!go.activeSelf)
            {
                continue;
            }

            LastUIBoxOverlayInfo = go.GetComponent<UIBoxOverlayInfo>();
            if (LastUIBoxOverlayInfo != null)
            {
                _imageFade.AlpValue = LastUIBoxOverlayInfo.alphaValue;
                _imageFade.StopActionAnim();
                _imageFade.FadeInAnim(null);

                // The overlay goes to the end first and the box after it, leaving the box on top
                // with the overlay just beneath.
                transform.SetAsLastSibling();
                break;
            }
        }

        if (LastUIBoxOverlayInfo != null)
        {
            if (LastUIBoxOverlayInfo.gameObject.activeSelf)
            {
                LastUIBoxOverlayInfo.transform.SetAsLastSibling();
            }

            gameObject.SetActive(true);
        }
        else
        {
            // A false result leads to deactivating at once instead of from the fade callback.
            if (!_imageFade.FadeOutAnim(FadeOutAnim))
            {
                FadeOutAnim();
            }
        }

        // The update event fires on every call; the changed event fires only when a different box,
        // or none, is now on top.
        QuabeRex.EventManager.ExecuteEvent(UIBoxOverlayInfoUpdateEvent);
        if (oldBoxInfo != LastUIBoxOverlayInfo)
        {
            QuabeRex.EventManager.ExecuteEvent(UIBoxOverlayInfoChangedEvent);
        }
    }

    public void FadeOutAnim()
    {
        gameObject.SetActive(false);
    }

    public void OverlayClickHandler()
    {
        if (LastUIBoxOverlayInfo != null)
        {
            LastUIBoxOverlayInfo.ActiveBoxOverlayClick();
        }
    }
}
