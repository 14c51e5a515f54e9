/*
 * Static helpers shared by two-sided stages, where Config.Left selects one half of the screen and
 * its own set of layers. Each layer getter or setter maps the side to a fixed pair of layer
 * numbers, and the *All variants apply it to a whole hierarchy through StageSetter.SetLayer. The
 * other helpers format style colors, derive timer values and build localized text keys from a
 * stage's type name. They also produce random orderings or picks that mark chosen slots in a bool
 * array owned by the caller.
 */
using UnityEngine;
using System;

public class StageUtils {

	public static Color[] leftRightUIColor = { Color.white, Color.white}; //代表各自页面的颜色
    public static Color[] leftRightUITipsColor = { Color.white, Color.white }; //代表各自页面的颜色

	public static Color[] styleColors;
	public const int StyleNormal = 0;

	public const int StyleHighlight = 1;

	public const int StyleWarning = 2;

	public const int StyleDisable = 3;

	public const int StyleNormal2nd = 4;

	public const int StyleHighlight2 = 5;

    public static Color[] leftRightStyleColor = { Color.white, Color.white }; //代表各自页面的颜色

    /// <summary>
    /// Packs the color as RRGGBBAA hex, so (255, 0, 0, 255) gives "FF0000FF". styleColors must be
    /// filled before this is called, and i must index it.
    /// </summary>
    public static string GetStyleColorStr(int i) {
		Color32 color = (Color32)styleColors [i];
		return string.Format("{0:X8}", (color.r<<24) | (color.g<<16) | (color.b << 8) | (color.a) );
	}

	/// <summary>
	/// Rounds up, so 2.1 seconds shows "3" and 0.0 shows "0".
	/// </summary>
	public static string TimeToStr(float timer) {
		return Mathf.CeilToInt (timer).ToString ();
	}

	/// <summary>
	/// Half the remaining time carries over on top of a fresh questionTime, capped at twice
	/// questionTime. With questionTime 3, timeLeft 4 gives 5, while timeLeft 10 would give 8 and is
	/// cut to 6.
	/// </summary>
	public static float CalcNextTime(float timeLeft, float questionTime) {
		float curTime = timeLeft / 2.0f + questionTime;
		if (curTime > 2 * questionTime)
			curTime = 2 * questionTime;
		return curTime;
	}

	/// <summary>
	/// Screen.width/2 is integer division, and a point exactly on that column counts for both
	/// sides.
	/// </summary>
	public static bool IsInStage(bool leftOrRight, Vector2 pos)
	{
        //左边，0 和 屏幕宽度/2
        if (leftOrRight == Config.Left)
			return (pos.x<=Screen.width/2);

        //右边， 屏幕宽度/2 和 最大宽度 
        return (pos.x>=Screen.width/2);
	}

	/// <summary>
	/// A stage counts as stopped before it starts, after it is over, or while Time.timeScale is
	/// below 0.01.
	/// </summary>
	public static bool IsStageStop(IStage stage) {
		return !stage.IsStart () || stage.IsOver () || Time.timeScale < 0.01f;
	}

    /// <summary>
    /// The layer pairs (left, right) used below are: base 8/9, untouch 16/17, UI 10/11, and the
    /// numbered sets 12/13, 14/15, 18/19 and 20/21. When a number changes, keep the getter and its
    /// setters in step.
    /// </summary>
    public static int GetLayer(bool leftOrRight) {
        if (leftOrRight == Config.Left)
            return 8;
        return 9;
    }

    public static int GetLayerUntouch(bool leftOrRight) {
        if (leftOrRight == Config.Left)
            return 16;
        return 17;
    }

	public static int GetLayer1(bool leftOrRight) {
		if (leftOrRight == Config.Left)
			return 12;
		return 13;
	}

	public static int GetLayer2(bool leftOrRight) {
		if (leftOrRight == Config.Left)
			return 14;
		return 15;
	}

	public static int GetLayer3(bool leftOrRight) {
		if (leftOrRight == Config.Left)
			return 18;
		return 19;
	}

	public static int GetLayer4(bool leftOrRight) {
		if (leftOrRight == Config.Left)
			return 20;
		return 21;
	}

	/// <summary>
	/// Only this object's layer changes and its children keep theirs; SetLayerAll covers the
	/// hierarchy.
	/// </summary>
	public static void SetLayer(bool leftOrRight, GameObject GO){
		if (leftOrRight == Config.Left) {
			GO.layer = 8;
		} else {
			GO.layer = 9;
		}
	}
	public static void SetLayerAll(bool leftOrRight, GameObject GO)	{
		int layer;
		if (leftOrRight == Config.Left) {
			layer = 8;
		} else {
			layer = 9;
		}
		StageSetter.SetLayer(GO.transform, layer);
	}

	public static void SetLayerUntouch(bool leftOrRight, GameObject GO){
		if (leftOrRight == Config.Left) {
			GO.layer = 16;
		} else {
			GO.layer = 17;
		}
	}
	public static void SetLayerUntouchAll(bool leftOrRight, GameObject GO)	{
		int layer;
		if (leftOrRight == Config.Left) {
			layer = 16;
		} else {
			layer = 17;
		}
		StageSetter.SetLayer(GO.transform, layer);
	}

	public static void SetLayerUI(bool leftOrRight, GameObject GO){
		if (leftOrRight == Config.Left) {
			GO.layer = 10;
		} else {
			GO.layer = 11;
		}
	}

	public static void SetLayer1(bool leftOrRight, GameObject GO){
		if (leftOrRight == Config.Left) {
			GO.layer = 12;
		} else {
			GO.layer = 13;
		}
	}

	public static void SetLayer2(bool leftOrRight, GameObject GO){
		if (leftOrRight == Config.Left) {
			GO.layer = 14;
		} else {
			GO.layer = 15;
		}
	}

	public static void SetLayer2All(bool leftOrRight, GameObject GO)	{
		int layer;
		if (leftOrRight == Config.Left) {
			layer = 14;
		} else {
			layer = 15;
		}
		StageSetter.SetLayer(GO.transform, layer);
	}

	/// <summary>
	/// Unlike SetLayer1 and SetLayer2, SetLayer3 and SetLayer4 apply to the whole hierarchy.
	/// </summary>
	public static void SetLayer3(bool leftOrRight, GameObject GO){
		int layer;
		if (leftOrRight == Config.Left) {
			layer = 18;
		} else {
			layer = 19;
		}
		StageSetter.SetLayer(GO.transform, layer);
	}

	public static void SetLayer4(bool leftOrRight, GameObject GO){
		int layer;
		if (leftOrRight == Config.Left) {
			layer = 20;
		} else {
			layer = 21;
		}
		StageSetter.SetLayer(GO.transform, layer);
	}

	/// <summary>
	/// The key is the runtime type name with every "Stage" replaced, so a class named StageFoo
	/// looks up "Ctrl_Foo". A missing key gives an empty string.
	/// </summary>
	public static string LoadCtrlDesc(object stageClass, bool leftOrRight) {
		string key = stageClass.GetType().ToString().Replace("Stage", "Ctrl_");
		if (Lang.Has (key)) {
			return Lang.Get (key);
		} else {
			return string.Empty;
		}
	}

    /// <summary>
    /// Builds the key the same way with "Tips_", and shows nothing when no text exists for it.
    /// </summary>
    public static void ShowTips(object stageClass, bool leftOrRight)
    {
        string key = stageClass.GetType().ToString().Replace("Stage", "Tips_");
        if (Lang.Has(key))
        {
            GameMain.inst.ShowDesc(leftOrRight, Lang.Get(key) );
        }
    }

    /// <summary>
    /// The new GameObject is parented to trans and put on the side's base layer (8 or 9), which
    /// applies to that object only. The Quad component is added last and returned.
    /// </summary>
    public static Quad CreateQuad(bool leftOrRight, Transform trans, string name) {
		GameObject quadGo = new GameObject ();
		quadGo.name = name;
		quadGo.transform.parent = trans;
        if (leftOrRight == Config.Left)
            quadGo.layer = 8;
		else
			quadGo.layer = 9;
		Quad quad = quadGo.AddComponent<Quad> ();
		return quad;
	}

	/// <summary>
	/// Returns a random permutation of 0..count-1. A draw that lands on a taken slot gets one
	/// retry, then walks forward with wrap-around to the next free slot. For example, count 3 with
	/// draws of 1 every time yields 1, 2, 0.
	/// </summary>
	public static int[] CreateDisorderArray(int count) {
		bool[] taken = new bool[count];
		int[] order = new int[count];

		for (int i = 0 ; i < count; ++ i ) {
			int picked = UnityEngine.Random.Range(0, count);
			if (taken [picked]) 
				picked = UnityEngine.Random.Range(0, count);
			for (; taken[picked] ; picked = (picked+1)%count);
			taken [picked] = true;
			order [i] = picked;
			}
		return order;
	}

	/// <summary>
	/// Shuffles in place. The new order is built in a temporary array and copied back, so other
	/// holders of the same array reference see it.
	/// </summary>
	public static void Disorder<T> (T[] array) {
		int[] order = CreateDisorderArray (array.Length);
		T[] arrayOld = new T[array.Length];
		for (int i = 0; i < array.Length; ++i) {
			arrayOld [i] = array [order [i]];
		}
		Array.Copy(arrayOld, array, array.Length);
	}

	/// <summary>
	/// Picks an unmarked index, marks it in seleted and returns it, using the same retry-then-probe
	/// scheme. After checking every slot once without success it returns -1, meaning all were
	/// already marked.
	/// </summary>
	public static int RandomPick(bool[] seleted) {
		int picked = UnityEngine.Random.Range(0, seleted.Length);
		if (seleted [picked])
			picked = UnityEngine.Random.Range(0, seleted.Length);
		int left = seleted.Length;
		for (; seleted [picked] && left > 0; picked = (picked + 1) % seleted.Length, left--);
		if (left <= 0) {
			return -1;
		}
		seleted [picked] = true;
		return picked;
	}

	/// <summary>
	/// Works on the inclusive range min..max; only slots in that range are considered or marked,
	/// and -1 means all of them were taken. Example: min 2 and max 4 with slots 3 and 4 marked.
	/// Draws of 4 and then 4 again probe 4, wrap to 2, and return 2.
	/// </summary>
	public static int RandomPick(bool[] seleted, int min, int max) {
		int picked = UnityEngine.Random.Range(min, max+1);
		if (seleted [picked])
			picked = UnityEngine.Random.Range(min, max+1);
		int left = max - min + 1;
		for (; seleted [picked] && left > 0; left-- ) {
			picked ++;
			if (picked > max) {
				picked = min;
			}
		}
		if (left <= 0) {
			return -1;
		}
		seleted [picked] = true;
		return picked;
	}
}
