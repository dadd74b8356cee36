/*
 * Shrinks the attached object to a tenth of its size for the plank view and can put it back. A
 * recover call restores the scale captured before the first shrink.
 */
using UnityEngine;

public class Collection : MonoBehaviour
{
    private CollectionModel _model;
    public CollectionModel model
    {
        get { return _model; }
        set { _model = value; }
    }
    private Vector3 _originalScale;

    private bool _scaleFlag = false;

    /// <summary>
    /// 缩小显示大小
    /// 设定为原始大小的10%显示
    /// </summary>
    /// <param name="isRecover">是否恢复</param>
    public void ScaleForPlank(bool isRecover)
    {
        if (isRecover)
        {//切换规则时恢复
            transform.localScale = _originalScale;
        }
        else
        {
            if (_scaleFlag)
            {
                return;
            }
            // Set once and never cleared in this class, so only the first shrink records the scale
            // and sets the small size.
            _scaleFlag = true;
            _originalScale = transform.localScale;
            transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        }
    }
}
