/*
 * Animates one star or gold icon flying from its counter in the user info view to a target point.
 * After a delay the content appears at the counter and moves along a bezier curve while shrinking,
 * and the callback runs when the movement ends. The content is hidden again 0.3 seconds later so
 * the same object can fly again.
 */
using System;
using System.Collections;
using QuabeRex;
using QuabeRex.Actions;
using UnityEngine;

public class MapUiTaskFlyStar : MonoBehaviour
{
    [SerializeField] private Vector2 _startScale = new Vector2(50, 50);

    [SerializeField] private Vector2 _endScale = new Vector2(49.5f, 49.5f);

    [SerializeField] private Transform bezierCtlPoint1;
    [SerializeField] private Transform bezierCtlPoint2;
    private GameObject _content;

    void Awake()
    {
        // The Content child is the only part that moves, and it stays hidden between flights.
        _content = transform.Find("Content").gameObject;
        _content.SetActive(false);
    }

    public void Fly(MapUiTaskFlyStars.PropType propType, Vector3 targetPos, float delay, Action over)
    {
        StartCoroutine(FlyInner(propType, targetPos, delay, over));
    }

    private IEnumerator FlyInner(MapUiTaskFlyStars.PropType propType, Vector3 targetPos, float delay, Action over)
    {
        yield return new WaitForSeconds(delay);

        // STAR starts at the star counter, and every other prop type starts at the gold counter.
        Vector3 srcPos = propType == MapUiTaskFlyStars.PropType.STAR ? UserInfo.Current.GetStarViewPos() : UserInfo.Current.GetGoldViewPos();
        _content.transform.position = srcPos;
        _content.SetActive(true);
        _content.transform.localScale = (Vector3)_startScale;
        MTBezierConfig bConfig;
        bConfig.ControlPoint1 = bezierCtlPoint1.localPosition;
        bConfig.ControlPoint2 = bezierCtlPoint2.localPosition;
        // The control points are local positions, so the world target is converted into this
        // object's local space to match them.
        bConfig.EndPosition = transform.InverseTransformPoint(targetPos);
        var actionIsRunning = true;

        var flyIcon = _content.transform.Find("Image");
        flyIcon.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
        // The icon starts at half alpha, and its fade is delayed 1.02 s, just before the 1.1 s
        // bezier move ends.
        flyIcon.gameObject.RunActions(new MTDelayTime(1.02f), new MTFadeTo(0.08f, 0.3f));

        // MTSpawn runs the move, scale and fade together. MTCallFunc runs after them and clears
        // the flag that the loop below waits on.
        _content.RunActions(new MTSpawn(new MTBezierTo(1.1f, bConfig),
                                        new MTScaleTo(0.6f, (Vector3)_endScale),
                                        new MTFadeTo(0.06f, 1)),
                            new MTCallFunc(() => { actionIsRunning = false; }));
        while (actionIsRunning)
        {
            yield return null;
        }

        // The callback fires as soon as the movement ends. Full icon alpha is restored only after
        // the 0.3 s wait, right before hiding.
        over.Invoke();

        yield return new WaitForSeconds(0.3f);

        flyIcon.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1f);
        _content.SetActive(false);
    }
}
