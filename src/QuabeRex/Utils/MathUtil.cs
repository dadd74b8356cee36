using UnityEngine;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Small maths helpers: clamping, unclamped interpolation and random picks.
    /// </summary>
    public static class MathUtil
    {
        /// <summary>
        /// value kept within min and max.
        /// </summary>
        public static float Between(float min, float max, float value)
        {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>
        /// The point at t along from a to b; t outside 0..1 goes beyond the ends.
        /// </summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }

        /// <summary>
        /// A random index, each drawn with the odds of its weight; -1 when all weights are 0.
        /// </summary>
        public static int RandomByWeight(int[] weights)
        {
            int total = 0;
            for (int i = 0; i < weights.Length; i++)
            {
                total += Mathf.Max(0, weights[i]);
            }
            if (total <= 0)
            {
                return -1;
            }
            int roll = Random.Range(0, total);
            for (int i = 0; i < weights.Length; i++)
            {
                roll -= Mathf.Max(0, weights[i]);
                if (roll < 0)
                {
                    return i;
                }
            }
            return weights.Length - 1;
        }

        /// <summary>
        /// Fills picks with distinct values drawn at random from values (as many as picks holds,
        /// at most values.Length).
        /// </summary>
        public static void RandomGetMFromN(int[] values, ref int[] picks)
        {
            int[] pool = (int[])values.Clone();
            int count = Mathf.Min(picks.Length, pool.Length);
            for (int i = 0; i < count; i++)
            {
                int j = Random.Range(i, pool.Length);
                int value = pool[j];
                pool[j] = pool[i];
                pool[i] = value;
                picks[i] = value;
            }
        }
    }
}
