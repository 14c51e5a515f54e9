using UnityEngine;


#if UNITY_ANDROID
using UnityEngine.Advertisements;
#endif


//SYSTEM UTILS功能的默认实现类
public class AlralioSystemUtilsBase : IAlralioSystemUtils
{
    public void ShowMessage (string msg)
    {
        Debug.Log("AlralioSystemUtilsBase.ShowMessage:" + msg);
    }

    public void Init(AlralioChlCfg cfg) { }

    public void Free() {}

    /*
     * 显示渠道推广退出界面的方法，如果具体渠道SDK需要调用退出渠道推广退出界面的话，可以重载该方法后调用，
     */
    public void CallExitUI() { }
}
