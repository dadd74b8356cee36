using UnityEngine;

/// <summary>
/// Speech bubble of a map character: shows a localized line over its target, optionally after a
/// delay, for showTime seconds or until stopped. Its arrow keeps pointing at the target. While the
/// bubble test of the cheat panel runs, the tested key is shown instead of the line.
/// </summary>
public class SpeechBubble : Bubble<SpeechBubble>
{
    public UITextLanguage text;
    public SpeechBubbleArrow arrow;
    /// <summary>
    /// Seconds a line stays when it is not kept.
    /// </summary>
    public float showTime = 3f;

    /// <summary>
    /// usePadding keeps the bubble inside the screen edges; keepShowing leaves it up until Stop.
    /// </summary>
    public void Speak(float delayTime, string langKey, bool usePadding, bool keepShowing)
    {
        IsActive = true;
        _delayTime = delayTime;
        _showTime = keepShowing ? -1f : showTime;
        _usePadding = usePadding;
        if (text != null)
        {
            text.langKey = TestSpeechBubble.IsTestBubbleKey() ? TestSpeechBubble.TestBubbleKey() : langKey;
            text.Refresh();
        }
    }

    protected override void UpdateViews()
    {
        base.UpdateViews();
        if (arrow != null)
        {
            arrow.UpdateViews(DirectionToTarget);
        }
    }
}
