/*
 * Declares the transparency ramp modes and the callback signatures for star upgrades, difficulty
 * increases, button events and IAP results keyed by product ID.
 */
using UnityEngine;

// Transparent Ramp
public enum TransparentRamp
{
    None,
    BecomeOpaque,
    BecomeTransparent,
    BecomeTransparentHalf,
};

/** 星标升级代理 - 星标升级时调用 */
public delegate void StarUpgradeDelegate(int star);

/** 难度升级代理 */
public delegate void DiffcultUpgradeDelegate(int diffcultAdd);

/** 按钮事件代理 */
public delegate void ButtonEventDelegate();

/** IAP消费情况下的处理函数：失败/成功 */
public delegate void IAPResultDelegate(string productID);
