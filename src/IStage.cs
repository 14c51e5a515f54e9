using UnityEngine;
using UnityEngine.UI;

/** 输入层的样式 */
public enum InputLayout
{
    //正常的布局，四个象限都有对应的按钮
    Normal,
    //上下倒置布局，水平方向斜线划分，可操作物体分成上下倒置的两份
    Reverse,
    //乱序布局，四个象限对应乱序
    Disorder
}

/** 输入控制模式 */
public enum InputCtrlType
{
    /** 触屏移动(左右方向), 水平左右移动 */
    TouchMoveLR,
    /** 触屏移动(2D平面), 可以自由移动 */
    TouchMove,
    /** 左右两个按钮 */
    TwoButton,
    /** 左中右三个按钮 */
    ThreeButton,
    /** 无控制 */
    NoManaged,
    /** 点击 */
    Tap,
}

/** 触屏移动代理(不考虑输入方向区分) */
public delegate void TouchMoveDelegate(float deltaX, float deltaY);
/** 触屏移动代理(仅水平方向) */
public delegate void TouchMoveRLDelegate(float deltaX);
/** 点击代理 */
public delegate void TapDelegate(float x, float y);

/** 游戏场景（一个左右脑的组合），接口 */
public interface IStage
{
    /** 获取游戏计时器 */
    GameTimer GetTimer();

    /** 用配置数据初始化本场景 */
    IStage Init(bool leftOrRight, Camera camera, Text topText, Text bottomText, int diffcult, GameTimer timer);
    /** 开始游戏逻辑 */
    void StartGame();
    /** 停止游戏逻辑 */
    void StopGame();
    /** 开始游戏？ */
    bool IsStart();
    /** 游戏是否结束？ */
    bool IsOver();
    /** 摄像机、背景等恢复到初始状态 */
    void Respawn();
    /** 获取当前场景准备好的示控制方式用于处理输入 */
    InputCtrlMode GetInputCtrlMode();
}
