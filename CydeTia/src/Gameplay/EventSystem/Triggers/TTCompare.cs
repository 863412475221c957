/*
 * Completes when one group of targets scores at least as high as another on a per-entity float
 * from CompareLogic. Each Update refreshes both ETargets lists, honouring MustBeLive, and looks
 * entities up in ClientManager.EByID by UID. It then either sums the values per group or compares
 * entity by entity, sets Progress to 1 on success and defers to base.Update.
 */
using System;
using CydeTia.Gameplay.Entities;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
	public class TTCompare : EventTrigger
	{
		public ETargets Control;
		public ETargets CompareTo;
		public InstanceFloat<Entity> CompareLogic;
		public bool Accumalitive;
		public bool MustBeLive;

		public TTCompare (ETargets control, ETargets compareTo, InstanceFloat<Entity> compareLogic, bool accumalitve = false, bool mustBeLive = false)
		{
			Control = control;
			CompareTo = compareTo;
			CompareLogic = compareLogic;
			Accumalitive = accumalitve;
			MustBeLive = mustBeLive;
		}

		public override bool Update()
		{
			float controlValue = 0f;
			float compareValue = 0f;

			Control.GetTargets(MustBeLive);
			CompareTo.GetTargets(MustBeLive);

			// Accumulative mode compares group totals, and the control group wins ties. For
			// example, control values 3 and 4 (sum 7) against a single compare value of 7 succeed.
			// Two empty groups give 0 >= 0, which also succeeds.
			if (Accumalitive)
			{
				for (int i = 0; i < Control.TargetUIDs.Count; i++)
				{
					controlValue += CompareLogic(ClientManager.EByID[Control.TargetUIDs[i]]);
				}

				for (int j = 0; j < CompareTo.TargetUIDs.Count; j++)
				{
					compareValue += CompareLogic(ClientManager.EByID[CompareTo.TargetUIDs[j]]);
				}

				if (controlValue >= compareValue)
					Progress = 1f;
			}
			else
			{
				// Succeeds when at least one control entity's value is at least every compare
				// entity's value. An empty CompareTo group lets the first control entity succeed,
				// and an empty Control group never succeeds.
				for (int i = 0; i < Control.TargetUIDs.Count; i++)
				{
					bool success = true;
					Entity controlEntity = ClientManager.EByID[Control.TargetUIDs[i]];
					controlValue = CompareLogic(controlEntity);

					for (int j = 0; j < CompareTo.TargetUIDs.Count; j++)
					{
						Entity compareEntity = ClientManager.EByID[CompareTo.TargetUIDs[j]];
						compareValue = CompareLogic(compareEntity);

						if (compareValue > controlValue)
						{
							success = false;
							break;
						}
					}

					if (success)
					{
						Progress = 1f;
						break;
					}
				}
			}

			return base.Update();
		}

		public override EventTrigger Clone()
		{
			return new TTCompare(Control, CompareTo, CompareLogic, Accumalitive, MustBeLive);
		}

		public override string ToString()
		{
			return "[TTCompare] - Control: " + ETargets.ToString(Control) + ", CompareTo: " + ETargets.ToString(CompareTo) + ", Accumalitive: " + Accumalitive;
		}
	}
}
