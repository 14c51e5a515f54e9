using UnityEngine;

/** 关卡信息结构 */
public struct LevelInfo
{
    /** 控制左脑的预配置 */
    public GameObject leftType;
    /** 控制右脑的预配置 */
    public GameObject rightType;
    /** 关卡限定时间, 一边先达成，游戏即结束 @time<=0表示无限制  */
    public float time;
    /** 左脑难度 <= 0 表示采用右脑难度 */
    public int leftDiffcult;
    /** 右脑难度 <= 0 表示采用左脑难度 */
    public int rightDiffcult;
    /** 左右脑的输入控制器布局 */
    public InputLayout inputLayout;
    /** 控制左脑的难度是否为乱象 */
    public bool leftInnerDisorder;
    /** 控制右脑的难度是否为乱象 */
    public bool rightInnerDisorder;
    /** 表示是否显示游戏中操作提示框 */
    public bool showGameHowToTips;

    /** 星标永久升级 */
    public string starUpgrade;
    /** 星标1条件 */
    public string star1Mode;
    /** 星标2条件 */
    public string star2Mode;
}
