/*
 * Moves a trap out along its up direction by dis units and back, looping forever once the stage
 * has started; Invoke timers and Update share the state field.
 */
using UnityEngine;

public class GravityTrap : MonoBehaviour
{
    Vector3 orignPos;
    Vector3 dstPos;
    public IStage stage;

    public float delay;

    //int : 0 吸附 1 发射 2 待机 3 回撤
    int state;

    public float dis = 40;

    void Awake()
    {
        orignPos = transform.localPosition;
        dstPos = transform.up * dis + orignPos;

        // State 0 waits at the origin, 1 extends at 400 units/s, 2 holds 0.5 s at the target, 3
        // retracts at 150 units/s; the first extension starts after delay seconds.
        state = 0;
        Invoke("_State1", delay);
    }

    void _State3()
    {
        state = 3;
    }

    void _State1()
    {
        state = 1;
    }

    void Update()
    {
        if (stage == null || !stage.IsStart())
            return;

        switch (state)
        {
            case 1:
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, dstPos, Time.deltaTime * 400);

                // Within 1 unit (squared distance below 1) counts as arrived.
                if ((transform.localPosition - dstPos).sqrMagnitude < 1)
                {
                    state = 2;
                    Invoke("_State3", 0.5f);
                }
                break;
            case 3:
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, orignPos, Time.deltaTime * 150);

                if ((transform.localPosition - orignPos).sqrMagnitude < 1)
                {
                    state = 0;
                    Invoke("_State1", 0.5f);
                }
                break;
        }
    }
}
