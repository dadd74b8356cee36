namespace QuabeRex.Actions
{
    /// <summary>
    /// Fades the target out to alpha 0.
    /// </summary>
    public class MTFadeOut : MTFadeTo
    {
        public MTFadeOut(float duration) : base(duration, 0f)
        {
        }
    }
}
