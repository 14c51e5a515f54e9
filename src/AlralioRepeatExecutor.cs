using System;
using UnityEngine;

/// <summary>
/// Runs a callback once every interval of game time. With runAtOnce the first call comes on the
/// first update.
/// </summary>
public class AlralioRepeatExecutor
{
	bool runAtOnce;
	float timer = 0f;

	public AlralioRepeatExecutor(bool runAtOnce)
	{
		this.runAtOnce = runAtOnce;
	}

	public void OnUpdate(float interval, Action cb)
	{
		if (runAtOnce)
		{
			runAtOnce = false;
			cb();
			return;
		}
		timer += Time.deltaTime;
		if (timer >= interval)
		{
			timer -= interval;
			cb();
		}
	}
}
