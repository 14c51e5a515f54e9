/*
 * Share service that ignores every call; the factory falls back to it when the configured share
 * type cannot be created.
 */
using UnityEngine;

//SHARE功能的默认实现类
public class AlralioShareBase : IAlralioShare
{
    public void Open(string title,string content,string url,string imagePath)
    { }

    public void Init(AlralioChlCfg cfg, AlralioShareInitParams p) { }

    public void Free() {}
}
