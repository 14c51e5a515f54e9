/*
 * Generic state machine keyed by state values of type T. Transitions are fired by events of type
 * E, by each state's per-frame function, or by a countdown timer, and StateMachine<T> fixes E to
 * string. States must be registered with AddState before any event, timer or transition names
 * them. initState picks the starting state without running enter callbacks. On every transition
 * the target's enter callback runs before curState changes, so the callback still sees the old
 * state as current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class StateMachine<T>: StateMachine<T, string>
{
}

public class StateMachine<T, E> {

    public delegate T StateFuncDelegate();                 // 状态每帧处理函数
    public delegate void StateTriggerDelegate(T stateLeave, T stateEnter, E triggerEvent); // 状态切换


    /// <summary>
    /// No means no timer. Always makes the timer refire each time it runs out. With Once, the first
    /// transition out of the state, whether by timer, event or state function, clears the timer for
    /// good.
    /// </summary>
    private enum AutoNext
    { 
        No, Always, Once
    };

    class StateInfo
    {
        public StateFuncDelegate onState;
        public StateTriggerDelegate enterState;
        public Dictionary<E, EventInfo> events;
        //自动切换
        public AutoNext autoNextByTime;
        public float duration; //duration 0.0f 意味着immidiatly
        /// <summary>
        /// Counts down only while this is the current state, and is restored to duration when the
        /// state is left, not when it is entered.
        /// </summary>
        public float timeLeft;
        public T nextState;
    }

    class EventInfo
    {
        public T nextState;
        public StateTriggerDelegate eventTrigger;
    }

    private Dictionary<T, StateInfo> m_StateDict = new Dictionary<T, StateInfo>();

    protected T m_CurState;

    public T curState {
        get { return m_CurState; }
    }

    /// <summary>
    /// Both properties read the current state's entry and throw if the current state was never
    /// added.
    /// </summary>
    public float leftTime
    {
        get {
            StateInfo si = m_StateDict [m_CurState];
            return si.timeLeft;
        }
    }

    public float duration
    {
        get
        {
            StateInfo si = m_StateDict[m_CurState];
            return si.duration;
        }
    }

    public T initState {
        set { m_CurState = value; }
    }

    /// <summary>
    /// Does nothing when s is already current. With trigger set, only the enter callback runs, with
    /// default(E) as the event; the leaving state's timer is not restored as it is on the other
    /// transition paths.
    /// </summary>
    public void SetCurState(T s, bool trigger = false) {
        if (s.Equals(curState))
            return;

        if (trigger)
        {
            StateInfo si = m_StateDict[s];
            if (si.enterState != null) // 执行状态进入前的处理
                si.enterState(curState, s, default(E));
        }
        m_CurState = s;
    }

    /// <summary>
    /// Dictionary.Add throws if the state was already added.
    /// </summary>
    public void AddState(T state, StateFuncDelegate func = null, StateTriggerDelegate enterFunc = null) {
        StateInfo si = new StateInfo();
        si.onState = func;
        si.enterState = enterFunc;
        si.events = new Dictionary<E, EventInfo>();
        si.autoNextByTime = AutoNext.No;
        m_StateDict.Add( state, si);
    }

    /// <summary>
    /// Ignored for unregistered states. timeLeft starts full, so a duration of 2 at 0.5 s per frame
    /// fires on the fourth OnUpdate.
    /// </summary>
    public void SetStateAutoNext(T state, T nextStateAuto, float duration)
    {
        StateInfo si;
        if (m_StateDict.TryGetValue(state, out si))
        {
            si.autoNextByTime = AutoNext.Always;
            si.timeLeft = si.duration = duration;
            si.nextState = nextStateAuto;
        }
    }

    public void SetStateAutoNextOnce(T state, T nextStateAuto, float duration)
    {
        StateInfo si;
        if (m_StateDict.TryGetValue(state, out si))
        {
            si.autoNextByTime = AutoNext.Once;
            si.timeLeft = si.duration = duration;
            si.nextState = nextStateAuto;
        }
    }

    //当处于state状态, 收到Event E时，转移到下一个状态nextState
    public void AddEvent(T state, E e, T nextState, StateTriggerDelegate trigger = null) {
        // Unknown states are ignored. Adding the same event twice to one state throws from
        // Dictionary.Add.
        StateInfo si;
        if (m_StateDict.TryGetValue(state, out si))
        {
            EventInfo ei = new EventInfo();
            ei.nextState = nextState;
            ei.eventTrigger = trigger;
            si.events.Add(e, ei);
        }
    }

    public void RemoveEvent(T state, E e)
    {
        StateInfo si;
        if (m_StateDict.TryGetValue(state, out si))
        {
            si.events.Remove(e);
        }
    }

    /// <summary>
    /// Returns false and changes nothing when the current state has no handler for e. Otherwise the
    /// leaving state's timer is restored, a Once timer is cleared, and the target's enter callback
    /// receives e itself.
    /// </summary>
    public bool TriggerEvent(E e)
    {
        StateInfo si = m_StateDict[m_CurState];
        EventInfo ei;
        if (si.events.TryGetValue(e, out ei))
        {
            si.timeLeft = si.duration;
            if (si.autoNextByTime == AutoNext.Once)
            {
                si.timeLeft = si.duration = 0;
                si.autoNextByTime = AutoNext.No; //turn off autonext
            }
            if (m_StateDict[ei.nextState].enterState != null) // 执行状态进入前的处理
                m_StateDict[ei.nextState].enterState(m_CurState, ei.nextState, e);
            m_CurState = ei.nextState;
            return true;
        }
        return false;
    }

    public void OnUpdate() {
        // 这里每帧调用当前状态的状态函数，本来应该只是执行/刷新策略过程的状态函数
        // 因为当前策略可以自己判断自己的完成状态，进而不断切换到某个状态
        StateInfo si = m_StateDict[m_CurState];
        // Defaults to the current state, so a state without a function, or one whose function
        // returns itself, stays put.
        T nextSingle = m_CurState; //no, retry self
        if (si.onState != null) // 执行当前状态对应的处理函数
            nextSingle = si.onState();

        if (si.autoNextByTime == AutoNext.Always || si.autoNextByTime == AutoNext.Once)
        {
            si.timeLeft -= Time.deltaTime;
            //trigger auto next
            if (si.timeLeft <= 0)
            {
                // A timer transition wins: it returns before nextSingle is checked, so whatever
                // the state function returned this frame is dropped.
                if (si.autoNextByTime == AutoNext.Always)
                    si.timeLeft = si.duration;
                else if (si.autoNextByTime == AutoNext.Once)
                {
                    si.timeLeft = si.duration = 0;
                    si.autoNextByTime = AutoNext.No; //turn off autonext
                }

                if (m_StateDict[si.nextState].enterState != null) // 执行状态进入前的处理
                    m_StateDict[si.nextState].enterState(m_CurState, si.nextState, default(E));
                m_CurState = si.nextState;
                return;
            }
        }



        if (!nextSingle.Equals(m_CurState))
        //if not in current state, trigger next state
        {
            // Restoring the timer here means the next visit to this state starts a full countdown.
            si.timeLeft = si.duration;
            if (si.autoNextByTime == AutoNext.Once)
            {
                si.timeLeft = si.duration = 0;
                si.autoNextByTime = AutoNext.No; //turn off autonext
            }

            if (m_StateDict[nextSingle].enterState != null) // 执行状态进入前的处理
                m_StateDict[nextSingle].enterState(m_CurState, nextSingle, default(E));
            m_CurState = nextSingle;
        }

    }

};
