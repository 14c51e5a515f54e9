/*
 * Declares the share-result callback and a share backend: Init, Free, and Open with a title, text,
 * link and image path.
 */
#region

using UnityEngine;

#endregion

/** 分享结果的处理 */
public delegate void ShareResultDelegate(string msg);

public interface IAlralioShare
{
	void Init (AlralioChlCfg cfg, AlralioShareInitParams p);
	void Free ();
	void Open (string title, string content, string url, string imagePath);
}
