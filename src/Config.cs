/*
 * Shared constants and flags: the side value that stands for left, the in-game flag that the menu
 * and game scenes set, and the store product ids, where every item but the no-ad one is
 * consumable.
 */
using UnityEngine;

public class Config
{
	public const bool Left = true;

	public static bool inGame = false;

	public static string[] items = new string[] {
		"com.ixsarel.brainsplit.noad",
		"com.ixsarel.brainsplit.slowdown",
		"com.ixsarel.brainsplit.respawn",
		"com.ixsarel.brainsplit.giftpack"
	};

	public static string[] consumeItems = new string[] {
		"com.ixsarel.brainsplit.slowdown",
		"com.ixsarel.brainsplit.respawn",
		"com.ixsarel.brainsplit.giftpack"
	};
}
