/*
 * Checks how StopWatch keeps time and the enter, update and exit calls of FastStateMachine,
 * feeding explicit frame times instead of engine frames.
 */
using System.Collections.Generic;
using GarviRio;
using Xunit;

namespace Game.Tests.Core
{
	public class StateTests
	{
		[Fact]
		public void StopWatchCountsOnlyWhileRunningAndCountdownStopsAtZero()
		{
			var down = new StopWatch(1f, true, false);
			down.Update(5f);
			// Updates before Start leave the countdown at 1.
			Assert.Equal(1f, down.CurrentTime);
			down.Start();
			down.Update(0.4f);
			Assert.Equal(0.6f, down.CurrentTime, 4);
			down.Stop();
			down.Update(1f);
			Assert.Equal(0.6f, down.CurrentTime, 4);
			down.Start();
			down.Update(1f);
			// 0.6 − 1 stops at 0 rather than going negative.
			Assert.Equal(0f, down.CurrentTime);
			down.Reset();
			down.Update(0.25f);
			// Reset goes back to 1 and keeps the watch running.
			Assert.Equal(0.75f, down.CurrentTime, 4);

			var up = new StopWatch();
			up.Start();
			up.Update(0.5f);
			up.AddTime(2f);
			// AddTime adds straight on: 0.5 + 2 = 2.5.
			Assert.Equal(2.5f, up.CurrentTime, 4);
		}

		[Fact]
		public void FastStateMachineEntersUpdatesAndExitsStatesAndTimesEachVisit()
		{
			var log = new List<string>();
			var idle = new FastStateMachine.State(() => log.Add("in idle"), dt => log.Add("idle " + dt), () => log.Add("out idle"));
			var run = new FastStateMachine.State(() => log.Add("in run"), null, () => log.Add("out run"));
			// The constructor enters the first state, which is why "in idle" leads the log.
			var fsm = new FastStateMachine(idle);
			fsm.Update(0.5f);
			fsm.Update(0.25f);
			Assert.Equal(0.75f, fsm.CurrentStateTime, 4);
			fsm.ChangeState(run);
			Assert.Same(run, fsm.CurrentState);
			Assert.Equal(0f, fsm.CurrentStateTime);
			// run has no update callback, so this update logs nothing.
			fsm.Update(0.1f);
			fsm.ChangeState(idle);
			Assert.Equal(0f, fsm.CurrentStateTime);
			fsm.Finalise();
			Assert.Equal(new[] { "in idle", "idle 0.5", "idle 0.25", "out idle", "in run", "out run", "in idle", "out idle" }, log);
			// A machine built with no state reports zero time.
			Assert.Equal(0f, new FastStateMachine(null).CurrentStateTime);

			// an entry that changes state straight on leaves the machine in the state it moved to
			log.Clear();
			var hop = new FastStateMachine.State(() => { log.Add("in hop"); fsm.ChangeState(run); }, null, () => log.Add("out hop"));
			fsm.ChangeState(hop);
			Assert.Same(run, fsm.CurrentState);
			Assert.Equal(new[] { "out idle", "in hop", "out hop", "in run" }, log);
		}
	}
}
