/*
 * Queues a camera move by adding a CameraMoveData to CameraManager.CameraMoves, either onto the
 * first entity resolved from Targets or onto a node created at Position. DoActionLocal runs on the
 * activating side and records in SuccessfulActivation whether a target was found. The activation
 * packet carries that flag ahead of the base payload, so ReadActivationPacket reads the base data
 * only when the flag is true. DoActionRemote builds the same move but shortens the hold by the
 * pending delay.
 */
using System.IO;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.Cameras;

namespace CydeTia.Gameplay.EventSystem.Actions
{
	public class ACameraMove : TargetableAction
	{
		public float DesiredArriveTime;
		public float HoldTime;
		public float DesiredDistace;
		public float ZoomTime;
		public string Name;
		public bool IsAudioTarget;

        public bool SuccessfulActivation;

		public Vector2 Position;

		public ACameraMove(ETargets targets, float holdTime = 1f, 
			float desiredArriveTime = 1f, float desiredDistance = 950, 
			float zoomTime = 1f, string name = "", bool isAudioTarget = true)
			: base(targets)
		{
			HoldTime = holdTime;
			DesiredArriveTime = desiredArriveTime;
			DesiredDistace = desiredDistance;
			ZoomTime = zoomTime;
			Name = name;
			IsAudioTarget = isAudioTarget;
            // Only targeted moves force synchronisation; a move to a fixed Position leaves
            // ForceSynch false.
            ForceSynch = (targets != null);

            SuccessfulActivation = true;
		}

		public override void DoActionLocal()
		{
			if (Targets != null)
			{
				Targets.GetTargets(true);
				// Only the first resolved target is kept, so the camera follows a single entity
				// even when the selector matches several.
				Targets.ClearAllButFirstTarget();

                if (Targets.TargetUIDs.Count > 0)
                {
                    SuccessfulActivation = true;
                    CameraManager.CameraMoves.Add(new CameraMoveData(ClientManager.EByID[Targets.TargetUIDs[0]], HoldTime, DesiredArriveTime, DesiredDistace, ZoomTime, Name, IsAudioTarget));
                }
                else
                {
                    // False here makes WriteActivationPacketWithoutHeader send only the flag.
                    SuccessfulActivation = false;
                }
			}
			else
			{
				// With the default times the node receives 1 + 1 + 1 = 3 as its last argument, one
				// more than the hold time plus the arrive time.
				CameraManager.CameraMoves.Add(new CameraMoveData(ClientManager.AddIANode(Position, Vector2.Zero, Vector2.Zero, 1, HoldTime + DesiredArriveTime + 1), HoldTime, DesiredArriveTime, DesiredDistace, ZoomTime, Name, IsAudioTarget));		
			}
		}

        public override void DoActionRemote(ushort uid)
        {
            if (Targets != null)
            {
                // The hold is reduced by the value from GetPendingDelay(); for example, a hold of
                // 1 with 0.25 pending gives 0.75.
                CameraManager.CameraMoves.Add(new CameraMoveData(ClientManager.EByID[Targets.TargetUIDs[0]], HoldTime - GetPendingDelay(), DesiredArriveTime, DesiredDistace, ZoomTime, Name, IsAudioTarget));
            }
            else
            {
                CameraManager.CameraMoves.Add(new CameraMoveData(ClientManager.AddIANode(Position, Vector2.Zero, Vector2.Zero, 1, HoldTime + DesiredArriveTime + 1), HoldTime - GetPendingDelay(), DesiredArriveTime, DesiredDistace, ZoomTime, Name, IsAudioTarget));
            }
        }

        public override void WriteActivationPacketWithoutHeader(BinaryWriter writer)
        {
            // The flag is written first and must match the read order in ReadActivationPacket.
            writer.Write(this.SuccessfulActivation);
            if (this.SuccessfulActivation)
            {
                base.WriteActivationPacketWithoutHeader(writer);
            }
        }
        public override void ReadActivationPacket()
        {
            bool b = NetManager.Reader.ReadBoolean();
            if (b)
            {
                base.ReadActivationPacket();
            }
        }

        public override EventAction Clone()
		{
			// Position is not a constructor parameter, so the initializer copies it, while
			// SuccessfulActivation starts out true again in the copy.
			return new ACameraMove(Targets, HoldTime, DesiredArriveTime, DesiredDistace, ZoomTime, Name, IsAudioTarget)
			{
				Position = Position
			};
		}

		public override string ToString()
		{
			return "[ACameraMove] - " + "Target: " + ETargets.ToString(Targets) + ", Position: " + Position + ", Arrive: " + DesiredArriveTime +
				", Hold: " + HoldTime + ", Distance: " + DesiredDistace + ", ZoomTime: " + ZoomTime + ", Name: " + Name;
		}
	}
}
