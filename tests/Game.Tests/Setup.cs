using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Shared test setup: the engine stand-in is one global state, so every test starts from a reset
/// with a save folder of its own.
/// </summary>
static class Setup
{
	public static string Fresh() {
		StandIn.Reset();
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Application.persistentDataPath = dir;
		return dir;
	}

	/// Steps frames of 1/60 s until the given time has passed.
	public static void Run(float seconds) {
		for (float t = 0; t < seconds; t += 1 / 60f) StandIn.Step(1 / 60f);
	}
}
