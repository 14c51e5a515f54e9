using UnityEngine;

public class AlralioRandom
{
	/// <summary>
	/// Returns an index picked with the given weights, e.g. Choose(50, 25, 25) gives 0 half the time.
	/// </summary>
	public static int Choose(params int[] weights)
	{
		int total = 0;
		for (int i = 0; i < weights.Length; i++)
		{
			total += weights[i];
		}
		int r = Random.Range(0, total);
		for (int i = 0; i < weights.Length; i++)
		{
			if (r < weights[i])
				return i;
			r -= weights[i];
		}
		return weights.Length - 1;
	}

	/// <summary>
	/// True with probability a / (a + b).
	/// </summary>
	public static bool ChooseInTwo(int a, int b)
	{
		return Random.Range(0, a + b) < a;
	}
}
