/*
 * Displays a non-negative integer as a row of Spine digit skins, with one SkeletonAnimation per
 * digit slot.
 */
using Spine.Unity;
using UnityEngine;

public class SpineNum : MonoBehaviour {
    [SerializeField]
    private SkeletonAnimation _anim;
    [SerializeField]
    private Vector3 _offset;
    [Range(1, 9)]
    [SerializeField]
    private int _lengthMax;
    private SkeletonAnimation[] _anims;

    public void SetValue(int value)
    {
        if (value < 0)
        {
            return;
        }

        // Digits fill from the rightmost slot leftwards with leading zeros: 123 on five slots
        // shows 00123, and higher digits beyond the slot count are dropped, so 12345 on three
        // slots shows 345.
        for (int i = _anims.Length - 1; i >= 0; i--)
        {
            int v = value % 10;
            value = value / 10;
            _anims[i].Skeleton.SetSkin(v.ToString());
        }
    }

    void Awake()
    {
        _anims = new SkeletonAnimation[_lengthMax];
        _anims[0] = _anim;
        // Each clone is placed at _offset times its slot index in this object's local space and
        // copies the template's scale and rotation.
        for (int i = 1; i < _lengthMax; i++)
        {
            GameObject obj = Object.Instantiate(_anim.gameObject);
            Transform objTran = obj.transform;
            objTran.SetParent(this.transform);
            objTran.localPosition = _offset * i;
            objTran.localScale = _anim.transform.localScale;
            objTran.localRotation = _anim.transform.localRotation;
            _anims[i] = obj.GetComponent<SkeletonAnimation>();
        }
    }
}
