namespace QuabeRex.Actions
{
    /// <summary>
    /// Fades the target in to alpha 1.
    /// </summary>
    public class MTFadeIn : MTFadeTo
    {
        public MTFadeIn(float duration) : base(duration, 1f)
        {
        }
    }
}
