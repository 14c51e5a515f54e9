/*
 * Sends log messages on to Unity's Debug.Log through one static call.
 */
using UnityEngine;

public class AlralioDebug
{
	public static void Log(string msg)
	{
		Debug.Log(msg);
	}
}
