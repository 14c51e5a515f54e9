/*
 * Tests StateMachine's event transitions, per-state update functions and timed transitions. Update
 * steps time in eighth-second ticks and calls OnUpdate after each one.
 */
using System.Collections.Generic;
using Xunit;

public class StateMachineTests
{
	enum S { Idle, Run, Done }

	[Fact]
	public void EventsAndStateFunctionsMoveBetweenStates() {
		Setup.Fresh();
		var sm = new StateMachine<S, string>();
		var entered = new List<string>();
		sm.AddState(S.Idle);
		// Run's function returns Done, so the first update in Run moves on; Done's callback logs
		// without the event.
		sm.AddState(S.Run, () => S.Done, (from, to, e) => entered.Add(from + ">" + to + ":" + e));
		sm.AddState(S.Done, null, (from, to, e) => entered.Add(from + ">" + to));
		sm.AddEvent(S.Idle, "go", S.Run);

		// An event with no transition from the current state returns false and changes nothing.
		Assert.False(sm.TriggerEvent("stop"));
		Assert.True(sm.TriggerEvent("go"));
		Assert.Equal(S.Run, sm.curState);
		sm.OnUpdate();
		Assert.Equal(S.Done, sm.curState);
		Assert.Equal(new[] { "Idle>Run:go", "Run>Done" }, entered);
	}

	[Fact]
	public void TimedTransitionsRepeatOrFireOnce() {
		Setup.Fresh();
		var sm = new StateMachine<S, string>();
		sm.AddState(S.Idle);
		sm.AddState(S.Run);
		sm.SetStateAutoNext(S.Idle, S.Run, 1f);
		sm.SetStateAutoNextOnce(S.Run, S.Idle, 0.5f);

		// 0.9 rounds to 7 ticks, 0.875 s, short of 1 s; 0.2 adds 2 more for 1.125 s, so Idle moves
		// to Run.
		Update(sm, 0.9f);
		Assert.Equal(S.Idle, sm.curState);
		Update(sm, 0.2f);
		Assert.Equal(S.Run, sm.curState);
		Update(sm, 0.5f);
		Assert.Equal(S.Idle, sm.curState);
		Update(sm, 1f);
		Assert.Equal(S.Run, sm.curState);
		// The once rule from Run has already fired, so Run holds through 5 s.
		Update(sm, 5f);
		Assert.Equal(S.Run, sm.curState);
	}

	static void Update(StateMachine<S, string> sm, float seconds) {
		for (int i = 0; i < (int)System.Math.Round(seconds * 8); i++) {
			UnityEngine.StandIn.Step(0.125f);
			sm.OnUpdate();
		}
	}
}
