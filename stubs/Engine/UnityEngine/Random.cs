// Stand-in for UnityEngine.Random (Unity is not available here): the members the game calls.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random rng = new System.Random();

        private static float Next()
        {
            lock (rng) return (float)rng.NextDouble();
        }

        /// <summary>A float in 0..1.</summary>
        public static float value => Next();

        /// <summary>A float in min..max (both included).</summary>
        public static float Range(float min, float max) => min + (max - min) * Next();

        /// <summary>An int in min..max-1; min when max &lt;= min.</summary>
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            lock (rng) return rng.Next(min, max);
        }

        /// <summary>A point inside the circle of radius 1.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    var p = new Vector2(Next() * 2f - 1f, Next() * 2f - 1f);
                    if (p.x * p.x + p.y * p.y <= 1f) return p;
                }
            }
        }

        /// <summary>A point inside the sphere of radius 1.</summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var p = new Vector3(Next() * 2f - 1f, Next() * 2f - 1f, Next() * 2f - 1f);
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }
    }
}
