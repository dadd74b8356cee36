using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a base text on this object's Text with addString appended one more time every interval,
/// up to maxCount times, then starts over ("Loading", "Loading.", "Loading..", "Loading...").
/// </summary>
[RequireComponent(typeof(Text))]
public class TextAddStringCycleEffect : MonoBehaviour
{
    public string addString = ".";
    public int maxCount = 3;
    public float interval = 0.4f;

    private Text _text;
    private string _baseText = string.Empty;
    private int _count;
    private float _timeLeft;

    public void SetBaseText(string text)
    {
        _baseText = text ?? string.Empty;
        _count = 0;
        _timeLeft = interval;
        Refresh();
    }

    void Update()
    {
        _timeLeft -= Time.unscaledDeltaTime;
        if (_timeLeft <= 0f)
        {
            _timeLeft = interval;
            _count = _count >= maxCount ? 0 : _count + 1;
            Refresh();
        }
    }

    private void Refresh()
    {
        if (_text == null)
        {
            _text = GetComponent<Text>();
        }
        System.Text.StringBuilder builder = new System.Text.StringBuilder(_baseText);
        for (int i = 0; i < _count; i++)
        {
            builder.Append(addString);
        }
        _text.text = builder.ToString();
    }
}
