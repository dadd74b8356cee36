using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Actions;

/// <summary>
/// A car on the toy car race panel: shows its racer's score and, when the race starts, drives
/// from where it stands to the place its score earns.
/// </summary>
public class ToyCarRacingActivityCar : MonoBehaviour
{
    private const float RACE_DURATION = 1.0f;

    public int id;
    public Text scoreLabel;

    private float _targetX;

    public void Show(int score, float xPos)
    {
        if (scoreLabel != null)
        {
            scoreLabel.text = score.ToString();
        }
        _targetX = xPos;
    }

    public void StartRace()
    {
        Vector3 position = transform.localPosition;
        position.x = _targetX;
        gameObject.StopAllActions();
        gameObject.RunActions(new MTMoveTo(RACE_DURATION, position, false));
    }
}
