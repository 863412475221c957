/*
 * Builds the local player's ship, either from HullManager.ActiveShip or from a template, and
 * assigns its faction. It points the active camera and the audio listener at the ship, then sets
 * its pose, leadership, priority and lives from the fields. Next it registers the ship with
 * ClientManager.AddEntity, and calls Spawn only when SpawnImmediate is set. The camera and
 * listener are set up before the pose is written.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Networking;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ASpawnLocalPlayer : EventAction
    {
        public float Priority;
        public float Leadership;
        public Vector2 SpawnLocation;
        public bool SpawnImmediate;
        /// <summary>
        /// Sets both MaxLives and LivesRemaining.
        /// </summary>
        public byte NumLives;
        public FactionType Faction;

        /// <summary>
        /// Null means the player's active ship is cloned; otherwise the template picks and adjusts
        /// the hull.
        /// </summary>
        public HullTemplateData TemplateData;
        public float Rotation;

        public ASpawnLocalPlayer(Vector2 spawnLocation, FactionType faction, byte numLives = 1, 
            float priority = 2f, float leadership = 1f, bool spawnImmediate = false, HullTemplateData templateData = null,
            float rotation = 0.0f)
        {
            SpawnLocation = spawnLocation;
            Faction = faction;
            NumLives = numLives;
            Priority = priority;
            Leadership = leadership;
            SpawnImmediate = spawnImmediate;
            TemplateData = templateData;
            Rotation = rotation;
        }

        public override void DoActionLocal()
        {
            //Create the ship
            if (TemplateData == null)
            {
                // Without a template, the local ship is a clone of the currently active ship.
                ClientManager.LocalShip = (PlayerShip)HullManager.ActiveShip.CloneAsLocal();
            }
            else
            {
                // The template ID, cast to byte, indexes PlayerShips, and the template's data is
                // applied to the fresh clone afterwards.
                ClientManager.LocalShip = (PlayerShip)HullManager.PlayerShips[(byte)TemplateData.ID].CloneAsLocal();
                TemplateData.ApplyDataToPlayerShip(ClientManager.LocalShip);
            }

            //Do specific to LocalPlayer logic
            ClientManager.LocalShip.Faction = FactionManager.Factions[(byte)Faction];
            // The camera follows the new ship.
            CameraManager.ActiveCamera.Target = ClientManager.LocalShip;
            // The 2D X maps to world X and the 2D Y to world Z; the camera height comes from its
            // DesiredDistance.
            CameraManager.ActiveCamera.Position.X = ClientManager.LocalShip.Position2D.X;
            CameraManager.ActiveCamera.Position.Z = ClientManager.LocalShip.Position2D.Y;
            CameraManager.ActiveCamera.Position.Y = CameraManager.ActiveCamera.DesiredDistance;
            AudioManager.ListenerTarget = ClientManager.LocalShip;

            //Now finish off with standard logic
            ClientManager.LocalShip.SimulationState.Rotation = Rotation;
            // SpawnLocation.Y goes into Position.Z, because the play plane is X/Z.
            ClientManager.LocalShip.SimulationState.Position.X = SpawnLocation.X;
            ClientManager.LocalShip.SimulationState.Position.Z = SpawnLocation.Y;
            // Previous and display states are set from the simulation state so all three agree on
            // the spawn pose.
            ClientManager.LocalShip.PreviousState = ClientManager.LocalShip.SimulationState;
            ClientManager.LocalShip.DisplayState = ClientManager.LocalShip.SimulationState;
            ClientManager.LocalShip.Leadership = Leadership;
            ClientManager.LocalShip.Priority = Priority;
            ClientManager.LocalShip.MaxLives = NumLives;
            ClientManager.LocalShip.LivesRemaining = NumLives;

            //Finally, spawn the ship if desired
            ClientManager.AddEntity(ClientManager.LocalShip, true, true);
            // Without SpawnImmediate the ship is only added to the client here and is not spawned.
            if (SpawnImmediate)
            {
                ClientManager.LocalShip.Spawn(true);
            }
        }

        public override EventAction Clone()
        {
            // The copy keeps the same TemplateData reference.
            return new ASpawnLocalPlayer(SpawnLocation, Faction, NumLives, Priority, Leadership, SpawnImmediate, TemplateData,
                Rotation);
        }

        public override string ToString()
        {
            return "[ASpawnLocalPlayer] - Priority: " + Priority + ", Leadership: " + Leadership + ", Location: " + SpawnLocation +
                ", NumLives: " + NumLives + ", Faction: " + Faction + ", SpawnImmediate: " + SpawnImmediate + ", Template: " +
                HullTemplateData.ToString(TemplateData) + ", Rotation: " + Rotation;
        }
    }
}
