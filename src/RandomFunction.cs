/** 随机函数的几种方式 */

public enum RandomFunction
{
    /** 采用Unity的Random::Range */
    UnityRandom,
    /** 采用C#平台的Random::Next */
    DotNetRandom,
    /** 采用ClArAty库的随机数函数Tmersenne_next_u(&state) */
    MersenneTwister,
}
