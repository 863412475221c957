/*
 * A parameter delta whose value is read from a supplied delegate on every update, whether in its
 * in, hold or out phase, instead of being interpolated. Clone shares the same control and hold
 * delegates and deep-clones any chained delta.
 */
using Microsoft.Xna.Framework;

using CydeTia.Gameplay.EventSystem;

using System;

namespace CydeTia.Util.SmartParams
{
	public class PD_Control : ParamDelta
	{
		protected FloatDelegate Control;

		/// <summary>
		/// Leaves Control unset, so a delegate must be supplied before any update runs.
		/// </summary>
		public PD_Control()
		{
			Type = ParamDeltaType.Control;
		}
		public PD_Control(FloatDelegate control, float lifetime = float.MaxValue, ParamDelta chainDelta = null, BoolDelegate holdDelegate = null, bool EGT = true)
			: base(0, 0, lifetime, 0, 0, chainDelta, holdDelegate, EGT)
		{
			Control = control;
			Type = ParamDeltaType.Control;
		}

		public override void InUpdate(float t)
		{
			Value = Control();
		}
		public override void HoldUpdate(float t)
		{
			Value = Control();
		}
		public override void OutUpdate(float t)
		{
			Value = Control();
		}
		public override ParamDelta Clone()
		{
			// Clone passes InTime into the lifetime slot.
			return new PD_Control(Control, InTime, ChainDelta != null ? ChainDelta.Clone() : null, HoldDelegate, UseElapsedGameTime);
		}
	}
}
