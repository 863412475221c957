/*
 * Per-player input wrapper that, once per frame, mixes rumble, reads the pad state and passes it
 * through keyboard remapping into Buttons. Update adds every live RumblePacket to the base
 * FastRumble and SlowRumble, drops expired packets and sends the clamped sums to the pad unless
 * rumble is disabled. The keyboard-and-mouse index reads an empty pad state, so its sticks,
 * triggers and buttons come only from the SKeyboard remap calls. PreviousState is kept so Buttons
 * can compare consecutive frames.
 */
namespace CydeTia.Gameplay.Input {
	using System.Collections.Generic;
	using Microsoft.Xna.Framework.Input;
	using CydeTia.Gameplay.Input.Rumble;
	using CydeTia.Util;
	using System;

	// Wrapper around XNA GamePad
	public class GamepadWrapper {
		public SPlayerIndex Index;
		public Buttons Buttons;

		private GamePadState CurrentState;
		private GamePadState PreviousState;

		public SThumbSticks ThumbSticks;
		public STriggers Triggers;

		public SmartParam FastRumble;
		public SmartParam SlowRumble;

		public List<RumblePacket> RumblePackets = new List<RumblePacket>();

		public bool TwinStickRotation;

		public GamepadWrapper(SPlayerIndex index) {
			this.Index = index;
			this.Buttons = new Buttons();

			this.CurrentState = default(GamePadState);
			this.PreviousState = default(GamePadState);

			this.ThumbSticks = default(SThumbSticks);
			this.Triggers = default(STriggers);

			this.FastRumble = new SmartParam(0, 0, 1);
			this.SlowRumble = new SmartParam(0, 0, 1);
		}

		public void Update() {
			float fast = (float)this.FastRumble;
			float slow = (float)this.SlowRumble;

			// Iterating backwards keeps RemoveAt from skipping the packet after a removed one.
			for (int i = RumblePackets.Count - 1; i >= 0; i--) {
				RumblePacket packet = RumblePackets[i];

				if (packet.Update() == 0) {
					RumblePackets.RemoveAt(i);
				} else {
					fast += RumblePackets[i].FastStrength;
					slow += RumblePackets[i].SlowStrength;
				}
			}

			if (Index != SPlayerIndex.KeyboardAndMouse) {
				if (InputManager.RumbleEnabled) {
					// Slow goes to the left motor and fast to the right; e.g. base 0.3 plus
					// packets of 0.5 and 0.4 gives 1.2, which is clamped to 1.
					GamePad.SetVibration((Microsoft.Xna.Framework.PlayerIndex)Index, Math.Min(1f, slow), Math.Min(1f, fast));
				} else {
					GamePad.SetVibration((Microsoft.Xna.Framework.PlayerIndex)Index, 0f, 0f);
				}
			}

			CurrentState = (Index == SPlayerIndex.KeyboardAndMouse) ? default(GamePadState) : GamePad.GetState((Microsoft.Xna.Framework.PlayerIndex)Index);

			// Get Thumb sticks
			ThumbSticks.Left = CurrentState.ThumbSticks.Left;
			ThumbSticks.Right = CurrentState.ThumbSticks.Right;

			// Get Triggers
			Triggers.Left = CurrentState.Triggers.Left;
			Triggers.Right = CurrentState.Triggers.Right;

			// Check for remap. This has to be here, because it changes the raw thumb sticks
			SKeyboard.RemapTriggersAndSticks(this);

			// Get Buttons + any remap (brrrrrrr!)
			Buttons.Update(this, ref CurrentState, ref PreviousState);
			// Button remapping runs after Buttons.Update, so it acts on this frame's button
			// states.
			SKeyboard.RemapButtons(this);

			// store state for next update
			PreviousState = CurrentState;
		}

		public bool AnyButtonPressed {
			get {
				for (int i = 0; i < Buttons.ButtonArray.Length; i++) {
					// A button in the Pressed or JustReleased state counts; no other button state
					// is checked.
					if (Buttons.ButtonArray[i].State == ButtonWrapperState.JustReleased
						|| Buttons.ButtonArray[i].State == ButtonWrapperState.Pressed) {

						return true;
					}
				}

				// Two stick rotate like ASTEROIDS makes thumb sticks weird
				if (InputManager.PrimaryControllerHasFocus && TwinStickRotation &&
					Index == SPlayerIndex.KeyboardAndMouse) {

					// In this case stick movement is not reported as input.
					return false;
				}

				// Any nonzero deflection counts, with no dead zone applied here.
				if (ThumbSticks.Left.LengthSquared() > 0.0f || ThumbSticks.Right.LengthSquared() > 0.0f) {
					return true;
				}

				return false;
			}
		}

		public void IgnoreTillReleaseUI(ButtonType button) {
			Buttons.ButtonArray[(byte)button].IgnoreTillRelease = true;

			if (Index == SPlayerIndex.KeyboardAndMouse) {
				// With keyboard and mouse, the same key also drives game buttons. Therefore the
				// game button bound to this UI button's key, and every game button bound to a
				// reserved key for the same UI command, is also ignored until release.
				string uiCommand = SKeyboard.ButtonTypeToUICommand[button];
				
				// Get game button
				CydeTia.Gameplay.Input.Keyboards.SKeys key = SKeyboard.ReverseUIMapping[button];
				if (SKeyboard.GameMapping.ContainsKey(key)) {
					Buttons.ButtonArray[(byte)SKeyboard.GameMapping[key]].IgnoreTillRelease = true;
				}

				if (SKeyboard.ReverseReservedUIMappings.ContainsKey(uiCommand)) {
					// ignore all game keys that are mapped to this ui command with a reserved UI key
					for (int i = 0; i < SKeyboard.ReverseReservedUIMappings[uiCommand].Count; i++) {
						key = SKeyboard.ReverseReservedUIMappings[uiCommand][i];

						if (SKeyboard.GameMapping.ContainsKey(key)) {
							Buttons.ButtonArray[(byte)SKeyboard.GameMapping[key]].IgnoreTillRelease = true;
						}
					}
				}
			}
		}

		public bool IsConnected() {
			if (Index == SPlayerIndex.KeyboardAndMouse) {
				// Keyboard and mouse always reports as connected.
				return true;
			}

			return GamePad.GetCapabilities((Microsoft.Xna.Framework.PlayerIndex)Index).IsConnected;
		}

		public void Unload() {
			RumblePackets.Clear();

			if (Index != SPlayerIndex.KeyboardAndMouse) {
				// Zeroes both motors so the pad does not keep vibrating after its packets are
				// cleared.
				GamePad.SetVibration((Microsoft.Xna.Framework.PlayerIndex)Index, 0.0f, 0.0f);
			}
		}
	}
}
