/** 购买流程：1调用Purchase，等待返回success/fail，2调用Consume，等待返回success/fail */

public interface IAlralioIAP
{
    /** 消费:标记某个道具需要消费 */
    void Consume (string id);
    void Free ();
    /// <summary>
    /// Receives the config and the IAP init parameters. Per the flow above, each Purchase or
    /// Consume request is answered later with a success or fail result rather than by a return
    /// value.
    /// </summary>
    void Init (AlralioChlCfg cfg, AlralioIAPInitParams p);
    /** 购买:只有通过iap的pc才有效 */
    void Purchase (string id);
    /** 恢复购买:只有ios有效 */
    void Restore ();

    /** 获取商品价格,原版 */
    float GetPrice (string id);

    /** 获取商品价格,iOS需要使用V2的接口，使用注意：只有调用Purchase后本接口才有返回值 */
    AlralioIAPProductPrice GetProductPrice (string id);
}
