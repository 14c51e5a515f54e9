using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks one of the added events at random, each with a chance in proportion to its weight.
/// </summary>
public class AlralioWeightEvent<T>
{
	List<T> events = new List<T>();
	List<float> weights = new List<float>();
	float totalWeight = 0f;

	public void AddEvent(T e, float weight)
	{
		events.Add(e);
		weights.Add(weight);
		totalWeight += weight;
	}

	public T Get()
	{
		float r = Random.Range(0f, totalWeight);
		for (int i = 0; i < events.Count; i++)
		{
			if (r < weights[i])
				return events[i];
			r -= weights[i];
		}
		return events[events.Count - 1];
	}
}
