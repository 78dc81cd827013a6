// Part of the stand-in of the Unity engine: UnityEngine.Random (seeded again by EngineHost.Reset, so runs repeat).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Random = new System.Random(0);

        internal static void Reset() { s_Random = new System.Random(0); }

        // Min inclusive, max exclusive (Unity's int version); min == max gives min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
                return minInclusive;
            return s_Random.Next(minInclusive, maxExclusive);
        }

        // Both ends inclusive (Unity's float version).
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)s_Random.NextDouble() * (maxInclusive - minInclusive);
        }

        public static float value { get { return (float)s_Random.NextDouble(); } }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
            }
        }
    }
}
