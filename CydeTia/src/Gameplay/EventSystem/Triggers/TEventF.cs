/*
 * Completes when a named event finishes: Initialize subscribes to EventManager.OnEventFinished,
 * Dispose unsubscribes, and a finished event whose Name equals EventName sets Progress to 1.
 */
using System;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
	public class TEventF : EventTrigger
	{
		public string EventName;

		public TEventF(string eventName)
		{
			EventName = eventName;
		}
	
		public override void Initialize()
		{
			EventManager.OnEventFinished += OnEventFinished;
			base.Initialize();
		}

		public override void Dispose()
		{
			EventManager.OnEventFinished -= OnEventFinished;
			base.Dispose();
		}

		public void OnEventFinished(GEvent e)
		{
			if (e.Name == EventName)
			{
				Progress = 1f;
			}
		}

		public override EventTrigger Clone()
		{
			return new TEventF(EventName);
		}

		public override string ToString()
		{
			return "[TEventF] - Name: " + EventName;
		}
	}
}
