/*
 * Evaluates a condition over a set of targets and runs either IfLogic or ElseLogic. The chosen
 * branch is written first in the activation packet so a remote reader follows the same child. Both
 * children are initialized, updated, disposed and aggregated together, whichever one ran.
 */
using System;
using System.Collections.Generic;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Audio;
using CydeTia.Util.DataStructures;
using System.IO;
using CydeTia.GUI;

namespace CydeTia.Gameplay.EventSystem.Actions
{
	public class ATBranch : EventAction
	{
		public ETargets Targets;
		public InstanceBool<Entity> Condition;
        /// <summary>
        /// Nonzero means that many passing targets are enough; zero means every target must pass.
        /// </summary>
        public byte NumNeeded;
		public bool MustBeLive;
		public EventAction IfLogic, ElseLogic;
		/// <summary>
		/// Branch chosen by the last DoActionLocal or read from the last packet.
		/// </summary>
		bool Flag;

		public ATBranch(ETargets targets, InstanceBool<Entity> condition, EventAction ifLogic, EventAction elseLogic, 
			byte numNeeded = 1, bool mustBeLive = false)
		{
			Targets = targets;
			Condition = condition;
			IfLogic = ifLogic;
			ElseLogic = elseLogic;
			NumNeeded = numNeeded;
			MustBeLive = mustBeLive;
		}

		public override void Initialize()
		{
			base.Initialize();
			Flag = false;
			IfLogic.Initialize();
			ElseLogic.Initialize();
		}

		public override void Dispose()
		{
			base.Dispose();
			IfLogic.Dispose();
			ElseLogic.Dispose();
		}

		public override bool Update()
		{
			IfLogic.Update();
			ElseLogic.Update();
			// Both children update every tick, and the branch itself always returns false.
			return false;
		}

		public override void DoActionLocal()
		{
			Targets.GetTargets(MustBeLive);
			byte numTrue = 0;
            Flag = false;

			for (int i = 0; i < Targets.TargetUIDs.Count; i++)
			{
				// E.g. NumNeeded 2 with targets that pass, fail, pass: the loop stops at the third
				// with Flag true. With NumNeeded 0 the first failure stops it with Flag false.
				if (Condition(ClientManager.EByID[Targets.TargetUIDs[i]]))
					numTrue++;
				else if (NumNeeded == 0)
				{
					Flag = false;
					break;
				}
				if (NumNeeded != 0 && numTrue == NumNeeded)
				{
					Flag = true;
					break;
				}
			}
			// Covers the all-must-pass case, including an empty target list, where 0 equals 0 and
			// the if branch runs.
			if (NumNeeded == 0 && numTrue == Targets.TargetUIDs.Count)
				Flag = true;
			if (Flag)
				IfLogic.DoActionLocal();
			else
				ElseLogic.DoActionLocal();
		}

		public override void WriteActivationPacketWithoutHeader(System.IO.BinaryWriter writer)
		{
			// The flag goes first, and ReadActivationPacket reads it first to pick which child
			// reads the rest.
			writer.Write(Flag);
			if (Flag)
				IfLogic.WriteActivationPacketWithoutHeader(writer);
			else
				ElseLogic.WriteActivationPacketWithoutHeader(writer);
		}

		public override void ReadActivationPacket()
		{
			Flag = NetManager.Reader.ReadBoolean();
			if (Flag)
				IfLogic.ReadActivationPacket();
			else
				ElseLogic.ReadActivationPacket();
		}

		public override EventAction Clone()
		{
			// Children are cloned, while Targets and Condition are shared with the original.
			return new ATBranch(Targets, Condition, IfLogic.Clone(), ElseLogic.Clone(), NumNeeded, MustBeLive);
		}

		public override void AggregateActions(List<EventAction> actions)
		{
			base.AggregateActions(actions);
			IfLogic.AggregateActions(actions);
			ElseLogic.AggregateActions(actions);
		}

		public override string ToString()
		{
			string s = "[ATBranch] - Targets: " + ETargets.ToString(Targets) + ", NumNeeded: " + NumNeeded + 
				", MustBeLive: " + MustBeLive;
			s += "\n\t\t[If] - " + IfLogic;
			s += "\n\t\t[Else] - " + ElseLogic;
			return s;
		}
	}
}
