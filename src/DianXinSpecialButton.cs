/*
 * Button handlers shown only for the DianXin3Wang channel. Each click calls a static method on the
 * Java class named in _javaClassname and disposes the class reference afterwards.
 */
using UnityEngine;

public class DianXinSpecialButton : MonoBehaviour {
	string _javaClassname = "com.vcgame.plat.U2J";

	void Awake() {
		if (AlralioAppTool.cfg.chlName != "DianXin3Wang") {
			gameObject.SetActive(false);
		}
	}

	public void OnClickMoreGame() {
		using (AndroidJavaClass jc = new AndroidJavaClass(_javaClassname)) {
			jc.CallStatic("moreGame");
		}
	}

	public void OnClickAbout() {
		using (AndroidJavaClass jc = new AndroidJavaClass(_javaClassname)) {
			jc.CallStatic("about");
		}
	}
}
