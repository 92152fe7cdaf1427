/*
 * Fires an action once a watched button has stayed down for HoldTimeMs, or a cancel action if the
 * mouse moves too far first. Process must receive every input event. A press starts a one-shot
 * timer and records the pointer position, and a release clears _active. Moving more than
 * MinMouseDrift from the press point also clears it. TimeElapsed runs the action only if _active
 * is still set, on the timer's thread-pool thread.
 */
using System;
using System.Numerics;
using System.Timers;
using Timer = System.Timers.Timer;

namespace AlbeDor.CommonEntities.Input
{
    public class HoldButtonMonitor
	{
		private const int HoldTimeMs = 500;
		private const float MinMouseDrift = 2;

		private readonly InputEventType _button;
		private readonly Timer _timer;
		private bool _active;

		private readonly Action _action = () => { };
		private readonly Action _cancelAction = () => { };

		private Vector2 _prevMouse = Vector2.Zero;

		public HoldButtonMonitor(InputEventType button, Action action, Action cancelAction = null)
		{
			_button = button;
			_action = action ?? _action;
			_cancelAction = cancelAction ?? _cancelAction;

			_timer = new() { AutoReset = false, Interval = HoldTimeMs };
			_timer.Elapsed += TimeElapsed;
		}

		public void Process(InputEventsArgs args)
		{
			if (args.Type == _button)
			{
				if (args.Down)
				{
					_timer.Start();
					_prevMouse = args.Location;
				}
				_active = args.Down;
			}

			if(args.Type == InputEventType.MouseMove)
			{
				// Drift is measured from the press position, so many small moves still add up,
				// e.g. (0,0) to (3,0) exceeds 2.
				var drift = (_prevMouse - args.Location).Length() > MinMouseDrift;
				if (drift && _active)
				{
					_active = false;
					_cancelAction();
				}
			}
		}

		private void TimeElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
		{
			if (_active)
			{
				_active = false;
				_action();
			}
		}
	}
}
