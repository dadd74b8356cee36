/// <summary>
/// Black bars over the top and bottom of the screen while a blocking cutscene plays.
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
}
