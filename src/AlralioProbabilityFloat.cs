using UnityEngine;

/// <summary>
/// One roll shared by a chain of tests: FastNewAndTest rolls in [0, total) and takes the first
/// band, each FastTest after it takes the next band of the same roll.
/// </summary>
public class AlralioProbabilityFloat
{
	static float roll;
	static float bandEnd;

	public static bool FastNewAndTest(float chance, float total)
	{
		roll = Random.Range(0f, total);
		bandEnd = 0f;
		return FastTest(chance);
	}

	public static bool FastTest(float chance)
	{
		float bandStart = bandEnd;
		bandEnd += chance;
		return roll >= bandStart && roll < bandEnd;
	}
}
