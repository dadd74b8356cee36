/// <summary>
/// Black bars over the top and bottom of the screen while a blocking cutscene plays, with the
/// skip button, which comes and goes with them.
/// </summary>
public class BlackBar : ContentUIBase<BlackBar>
{
    void Start()
    {
        // Starts hidden; CutsceneManager shows it when a blocking cutscene begins.
        if (!IsShow)
        {
            Hide();
        }
    }

    public override void Show()
    {
        base.Show();
        if (SkipButton.Current != null)
        {
            SkipButton.Current.Show();
        }
    }

    public override void Hide()
    {
        base.Hide();
        if (SkipButton.Current != null)
        {
            SkipButton.Current.Hide();
        }
    }
}
