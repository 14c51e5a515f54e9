/*
 * Keeps a map from key names to on or off flags, filled from a JSON array of objects with key and
 * pop fields, where a nonzero pop means on. Init fills it from the bundled default asset.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

class GarbageCtrl {
	static Dictionary<string, bool> keyIsOn = new Dictionary<string, bool> ();

	/// <summary>
	/// Unknown keys read as off.
	/// </summary>
	public static bool IsOn (string keyName) {
		if (keyIsOn.ContainsKey(keyName)) {
			return keyIsOn [keyName];
		}
		else {
			return false;
		}
	}

	static void _LoadDefault () {
		TextAsset ta = Resources.Load<TextAsset> ("Data/DefaultGarbage");
		JsonData jd = JsonMapper.ToObject (ta.text);

		if (jd.IsArray) {
			keyIsOn.Clear ();
			for (int i = 0; i < jd.Count; i++) {
				JsonData entry = jd [i];
				// Dictionary.Add throws on a repeated key, so each key may appear only once.
				keyIsOn.Add ((string)entry ["key"], !((int)entry ["pop"] == 0)); // int to bool
			}
		}
	}

	/// <summary>
	/// Returns true only when the text is an array and every entry is added; parse or entry errors
	/// are logged and give false.
	/// </summary>
	static bool _ReadJson (string json) {
		try {
			JsonData jd = JsonMapper.ToObject (json);

			if (jd.IsArray) {
				keyIsOn.Clear ();
				for (int i = 0; i < jd.Count; i++) {
					JsonData entry = jd [i];
					keyIsOn.Add ((string)entry ["key"], !((int)entry ["pop"] == 0)); // int to bool
				}
				return true;
			}
		} catch (System.Exception err) {
			AlralioDebug.Log ("json file is invalid: " + err.Message);
		}

		return false;
	}

	static void _Save (string text) {
		// FileMode.Create replaces any existing file.
		string path = Application.persistentDataPath + "/gctrl.txt";
		FileStream fs = new FileStream (path, FileMode.Create, FileAccess.Write);
		using (fs) {
			StreamWriter sw = new StreamWriter (fs);
			sw.Write (text);
			sw.Flush ();
			sw.Close ();
			fs.Close ();
		}
	}

	public static IEnumerator Init () {
		_LoadDefault ();
		yield break;
	}
}
