/*
 * Base for triggers that count events toward a required total. Subclasses call Increment, which
 * updates Progress and may post a progress message. Only Progress is saved through the base class.
 * The count is rebuilt from it after reading, so Count and Progress must be kept in step. A
 * required count of zero leaves Progress unchanged and shows no message.
 */
using System;
using CydeTia.GUI;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Missions;
using CydeTia.Util;
using System.IO;
using CydeTia.Audio;

#region Namespaces

#endregion Namespaces

namespace CydeTia.Gameplay.EventSystem.Triggers
{
	public abstract class CounterTrigger : EventTrigger
	{
		public string ProgressMessage;
		public ushort CountRequired;
		public ushort Count;

		public CounterTrigger(ushort countRequired, string progressMessage)
		{
			CountRequired = countRequired;
			ProgressMessage = progressMessage;
		}

		public override void Initialize()
		{
			Count = 0;
			base.Initialize();
		}

		public override void Reset()
		{
			Count = 0;
			base.Reset();
		}

		public override void WriteProgress(BinaryWriter writer)
		{
			// Refreshes Progress so the saved fraction matches the current count.
			SetProgress();
			base.WriteProgress(writer);
		}

		public override void ReadProgress(BinaryReader reader)
		{
			base.ReadProgress(reader);
			SetCountBasedOnProgress();
		}

		protected void Increment()
		{
			Count++;
			SetProgress();
			if (CountRequired != 0 && ProgressMessage != null)
				UIManager.AddCompletionMessage(ProgressMessage + " [" + Count + "/" + CountRequired + "]", null,
					Progress, null, null, SBType.KillStreaks);
		}

		protected void SetProgress()
		{
			if (CountRequired != 0)
				Progress = (float)Count / (float)CountRequired;
		}

		protected void SetCountBasedOnProgress()
		{
			// Adds 0.5 before truncating so rounding errors in the saved fraction do not drop a
			// count. Example: 0.6667 × 3 + 0.5 = 2.5, giving 2.
			Count = (ushort)(Progress * CountRequired + .5f);
		}

		protected string ProgressString()
		{
			return "Progress: (" + Count + " / " + CountRequired + ")";
		}
	}
}
