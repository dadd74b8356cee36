/*
 * Shows one of up to three child views for a button (enabled, disabled or loading), chosen by
 * status. SetStatus stores the status and redraws. Awake caches the enabled view's Selectable and
 * draws once, and Update spins the loading view while the status is loading.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 按钮状态, 可以处理2中状态, 也可以处理3中状态. 玩家无法设置状态, 如果要设置状态要根据状态传入要显示的view.
/// </summary>
public class UIButtonStatusHandle : MonoBehaviour
{
    public UIButtonStatus status = UIButtonStatus.enable;
    public GameObject enableView;
    public GameObject disenableView;
    public GameObject loadingView;
    public Vector3 loadingRotateSpeed = new Vector3(0, 0, 360);

    /// <summary>
    /// Caching happens only in Awake, so UpdateView changes interactable only when a Selectable was
    /// found at that point.
    /// </summary>
    private Selectable _enableViewSelectable;//enableview 是否交互

    public void SetStatus(UIButtonStatus status_)
    {
        status = status_;
        UpdateView();
    }


    //只更新显示.
    public void UpdateView()
    {
        if (enableView != null)
        {
            //是disenable但没有disenableview则使用unenable进行显示
            if (status == UIButtonStatus.disenable && disenableView == null)
            {
                enableView.SetActive(true);
                if (_enableViewSelectable != null)
                {
                    enableView.GetComponent<Selectable>().interactable = false;
                }
                
            }
            //enable显示enableview
            else if (status == UIButtonStatus.enable)
            {
                enableView.SetActive(true);
                if (_enableViewSelectable != null)
                {
                    enableView.GetComponent<Selectable>().interactable = true;
                }
            }
            else
            {
                enableView.SetActive(false);
            }
        }

        if (disenableView != null)
        {
            disenableView.SetActive(status == UIButtonStatus.disenable);
        }

        if (loadingView != null)
        {
            loadingView.SetActive(status == UIButtonStatus.loading);
        }
    }

    void Awake()
    {
        if (enableView != null)
        {
            _enableViewSelectable = enableView.GetComponent<Selectable>();
        }
        UpdateView();
    }

    void Update()
    {
        if (status == UIButtonStatus.loading && loadingView != null)
        {
            // With the default speed, this turns the loading view one full turn per second about
            // z, in the negative direction.
            loadingView.transform.Rotate((-Time.deltaTime) * loadingRotateSpeed);
        }
    }

}
