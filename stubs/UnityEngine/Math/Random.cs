// Stand-in for the Unity engine: Random (seedable through InitState; backed by System.Random).
namespace UnityEngine
{
	public static class Random
	{
		const int FloatSteps = 1 << 24;

		// A fixed starting seed keeps runs reproducible (the stand-in is deterministic); InitState reseeds.
		static System.Random s_Rng = new System.Random(12345);

		public static void InitState(int seed)
		{
			s_Rng = new System.Random(seed);
		}

		// A float in [0, 1], both ends included.
		public static float value
		{
			get { return s_Rng.Next(0, FloatSteps + 1) / (float)FloatSteps; }
		}

		// Both ends can be returned.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// max is excluded; when max < min the result lies in (max, min]; when equal, min.
		public static int Range(int min, int max)
		{
			if (max > min)
			{
				return (int)s_Rng.NextInt64(min, max);
			}
			if (max < min)
			{
				return (int)(min - s_Rng.NextInt64(0, (long)min - max));
			}
			return min;
		}
	}
}
