namespace QuabeRex.Actions
{
    /// <summary>
    /// Random numbers for the actions and views.
    /// </summary>
    public static class MTRandom
    {
        /// <summary>
        /// A random integer from min to max, both included.
        /// </summary>
        public static int GetRandomInt(int min, int max)
        {
            return UnityEngine.Random.Range(min, max + 1);
        }

        /// <summary>
        /// A random number from min to max.
        /// </summary>
        public static float GetRandomFloat(float min, float max)
        {
            return UnityEngine.Random.Range(min, max);
        }
    }
}
