/*
 * Plays short animations on an object and returns it to the pose it had at Awake. Awake stores the
 * local position and scale, and Recover stops any running action and restores them. PlayAnim
 * always recovers first, so each new animation starts from the rest pose. "shake" and "change" are
 * built from move and scale actions relative to that pose; any other non-empty name goes to
 * ShowSpineAnim with loop and startTime.
 */
using UnityEngine;
using DG.Tweening;
using QuabeRex.Utils;
using QuabeRex.Actions;

public class MapSkinAnim: MonoBehaviour
{
    private Vector3 _pos;
    private Vector3 _scale;
    private MTActionState _animActionState;
    private string _animName;

    public string CurrAnimName
    {
        get
        {
            return _animName;
        }
    }

    public void PlayAnim(string animName, bool loop = false, float startTime = 0f)
    {
        Recover();
        _animName = animName;
        if ("shake" == _animName)
        {
            // Both steps scale relative to the stored rest scale and the second returns to it, so
            // repeated shakes do not compound.
            MTScaleTo a = new MTScaleTo(0.13333334f, _scale.x * 1.041f, _scale.y * 0.935f, _scale.z);
            MTScaleTo b = new MTScaleTo(0.18333334f, _scale.x, _scale.y, _scale.z);
            _animActionState = gameObject.RunAction(new MTSequence(a, b));
        }
        else if ("change" == _animName)
        {
            // Steps a to f each pair a move and a scale of equal duration, with all offsets taken
            // from the rest position; d and f return fully to the rest pose.
            MTSpawn a = new MTSpawn(new MTFiniteTimeAction[] { new MTMoveTo(0.13333334f, _pos + new Vector3(0.021f, 0.219f, 0), false), new MTScaleTo(0.13333334f, _scale.x * 0.983f, _scale.y * 0.972f, _scale.z) });
            MTSpawn b = new MTSpawn(new MTFiniteTimeAction[] { new MTMoveTo(0.05f, _pos + new Vector3(0.0065f, 0.219f, 0), false), new MTScaleTo(0.05f, _scale.x * 0.995f, _scale.y * 0.955f, _scale.z) });
            MTSpawn c = new MTSpawn(new MTFiniteTimeAction[] { new MTMoveTo(0.033333335f, _pos + new Vector3(0.005f, 0.0365f, 0), false), new MTScaleTo(0.033333335f, _scale.x * 0.996f, _scale.y * 0.929f, _scale.z) });
            MTSpawn d = new MTSpawn(new MTFiniteTimeAction[] { new MTMoveTo(0.05f, _pos, false), new MTScaleTo(0.05f, _scale.x, _scale.y, _scale.z) });
            MTSpawn e = new MTSpawn(new MTFiniteTimeAction[] { new MTMoveTo(0.1f, _pos + new Vector3(-0.0045f, -0.158f, 0), false), new MTScaleTo(0.1f, _scale.x * 1.037f, _scale.y * 0.923f, _scale.z) });
            MTSpawn f = new MTSpawn(new MTFiniteTimeAction[] { new MTMoveTo(0.1f, _pos, false), new MTScaleTo(0.1f, _scale.x, _scale.y, _scale.z) });
            _animActionState = gameObject.RunAction(new MTSequence(a, b, c, d, e, f));
        }
        else if (!string.IsNullOrEmpty(animName))
        {
            gameObject.ShowSpineAnim(animName, loop, startTime);
        }
    }

    public void Recover()
    {
        MTActionManager.StopAction(_animActionState);
        _animActionState = null;
        // CurrAnimName then reads empty until the next PlayAnim.
        _animName = string.Empty;
        transform.localPosition = _pos;
        transform.localScale = _scale;
    }

    void Awake()
    {
        _pos = transform.localPosition;
        _scale = transform.localScale;
    }
}
