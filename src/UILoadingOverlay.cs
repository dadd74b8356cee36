/*
 * Sets up a loading overlay by adding a ModalOverlay, its own Canvas that overrides sorting on the
 * "UILoading" layer, and a GraphicRaycaster.
 */
using UnityEngine;
using QuabeRex.UI;


public class UILoadingOverlay : MonoBehaviour
{
    private ModalOverlay _overlay;

    void Awake()
    {
        _overlay = this.gameObject.AddComponent<ModalOverlay>();

        Canvas _canvas = this.gameObject.AddComponent<Canvas>();
        _canvas.overrideSorting = true;
        _canvas.sortingLayerName = "UILoading";
        this.gameObject.AddComponent<UnityEngine.UI.GraphicRaycaster>();
    }
}
