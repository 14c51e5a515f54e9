/// <summary>
/// Platform helpers: Init with config, Free, show a message, open the exit prompt.
/// </summary>
public interface IAlralioSystemUtils
{
    void Init (AlralioChlCfg cfg);
    void Free ();
    void ShowMessage (string msg);
    /** 唤起应用退出提示窗口 */
    void CallExitUI ();
}
