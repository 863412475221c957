using System;
using System.IO;
using System.Linq;

using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.GameplayScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Util;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

using Xunit;

namespace CydeTia.Tests.Networking
{
    /// <summary>
    /// What an ability of the local ship writes for the remote copies of it, read back from
    /// NetManager.Writer as a remote client's NetManager.ReadData would read it.
    /// </summary>
    [Collection("Game")]
    public class AbilityPacketTests
    {
        private readonly GameFixture game;

        public AbilityPacketTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Starts Tipping the Balance as the Universe Map's Confirm does past the hangar, runs it
        /// until its CIR gunboats are out, and gives the local ship the ability as the game gives
        /// one (Entity.AddAbility, a clone of AbilityManager's).
        /// </summary>
        private Ability PlayWith(Ability blueprint, out PlayerShip ship)
        {
            GameScreenManager.Screens.OfType<TitleMainScreen>().Single().RemoveAndTransitionTo(MissionManager.TippingTheBalance.CreateNextScreen(true, true));
            Menus.RunUntilActive<GameplayScreen>(game.Game);
            Menus.RunUntilPastDialogues(game.Game, () => ClientManager.LocalShip != null && ClientManager.LocalShip.Live == 1 && ETargets.Gunboat.GetTargets().Count > 0);
            ship = ClientManager.LocalShip;
            ship.AddAbility(blueprint);
            return ship.Abilities[blueprint.ID];
        }

        /// <summary>
        /// Runs the steps with packets written, as in a networked session (NetManager.Update turns
        /// writing off each frame when there is no room), to a new NetManager.Writer, and returns
        /// what was written.
        /// </summary>
        private static byte[] Written(Action steps)
        {
            PacketWriter writer = NetManager.Writer;
            int shouldWrite = NetManager.ShouldWritePackets;
            NetManager.Writer = new PacketWriter();
            NetManager.ShouldWritePackets = 1;
            try
            {
                steps();
                return ((MemoryStream)NetManager.Writer.BaseStream).ToArray();
            }
            finally
            {
                NetManager.ShouldWritePackets = shouldWrite;
                NetManager.Writer = writer;
            }
        }

        /// <summary>
        /// Reads the packets written, framed as Ability.WriteActivationPacket and WriteUpdatePacket
        /// frame them (type, owner UID, ability ID, then the ability's own data prefixed with its
        /// size) or as Projectile.WriteHitPacket does (type, owner UID, projectile ID, the hit
        /// UIDs after their count, then a position), and returns the ability's own data of the
        /// first one of the type from the owner's ability.
        /// </summary>
        private static BinaryReader AbilityPacket(byte[] written, PacketType type, Entity owner, Ability ability)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(written));
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                PacketType read = (PacketType)reader.ReadByte();
                ushort ownerUID = reader.ReadUInt16();
                ushort id = reader.ReadUInt16();
                if (read == PacketType.ProjectileHit)
                {
                    reader.ReadBytes(reader.ReadDynamicUInt16() * 2 + 4);
                    continue;
                }
                byte[] data = reader.ReadBytes(reader.ReadDynamicUInt16());
                if (read == type && ownerUID == owner.UID && id == ability.ID)
                {
                    return new BinaryReader(new MemoryStream(data));
                }
            }
            Assert.Fail("no " + type + " packet from " + owner.Name + "'s " + ability.Name + " was written");
            return null;
        }

        /// <summary>
        /// Coffin Nova fired by the local ship: the first coffin's update packet (position,
        /// direction, time, projectile ID), from which a remote copy launches that coffin, carries
        /// the direction that coffin was launched along locally, not the next coffin's (the
        /// direction was turned a third of a circle before the packet was written).
        /// </summary>
        [Fact]
        public void CoffinNovasFirstCoffinPacketCarriesItsOwnDirection()
        {
            try
            {
                Ability nova = PlayWith(AbilityManager.MN_FireCoffinNova, out PlayerShip ship);
                BinaryReader packet = AbilityPacket(Written(() => nova.TryActivate(true)), PacketType.AbilityUpdate, ship, nova);
                packet.ReadHalfVector2();
                float angle = packet.ReadHalfSingle();
                packet.ReadSingle();
                Projectile coffin = ship.ActiveProjectiles[packet.ReadUInt16()];
                Vector2 sent = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));

                Assert.IsType<FireCoffin>(coffin);
                Assert.True(Vector2.Distance(sent, coffin.FaceDirection) < 0.01f, "sent " + sent + ", launched along " + coffin.FaceDirection);
            }
            finally
            {
                Menus.QuitToTitle(game.Game);
            }
        }

        /// <summary>
        /// Nano Cluster fired by the local ship 600 units off a CIR gunboat: its rocket, killed
        /// (Projectile.Kill, as a hit does) and then updated as ClientManager.UpdateProjectiles
        /// updates it (removed once dead), dies and bursts into clusters that home on an enemy,
        /// and the death-burst update packet (seed, position, time, projectile ID, velocity,
        /// target) carries that target for the remote bursts (it carried the target before the
        /// owner had picked it, none).
        /// </summary>
        [Fact]
        public void NanoClustersDeathBurstPacketCarriesTheClustersTarget()
        {
            try
            {
                Ability nano = PlayWith(AbilityManager.P_NanoCluster, out PlayerShip ship);
                Entity gunboat = ClientManager.EByID[ETargets.Gunboat.TargetUIDs[0]];
                Menus.RunUntil(game.Game, () =>
                {
                    ship.MoveAndOrient(gunboat.Position2D + new Vector2(0, 600), Vector2.UnitX);
                    ship.SetVelocity(Vector3.Zero);
                    return Vector2.Distance(ship.Position2D, gunboat.Position2D) < 650;
                });
                nano.TryActivate(true);
                NanoCluster rocket = ship.ActiveProjectiles.Values.OfType<NanoCluster>().Single(p => p.Index == 0);
                byte[] written = Written(() =>
                {
                    rocket.Kill();
                    if (rocket.Update(1f) == 0)
                    {
                        ClientManager.RemoveProjectile(ship.Faction.Type, rocket);
                    }
                });
                BinaryReader packet = AbilityPacket(written, PacketType.AbilityUpdate, ship, nano);
                packet.ReadByte();
                packet.ReadHalfVector2();
                packet.ReadSingle();
                packet.ReadUInt16();
                packet.ReadHalfVector2();
                ushort target = packet.ReadUInt16();
                NanoCluster[] clusters = ship.ActiveProjectiles.Values.OfType<NanoCluster>().Where(c => c.Index > 0).ToArray();

                Assert.NotEqual(0, target);
                Assert.True(ship.EntityIsEnemySmart(ClientManager.EByID[target]));
                Assert.NotEmpty(clusters);
                Assert.All(clusters, c => Assert.Equal(target, c.TargetUID));
            }
            finally
            {
                Menus.QuitToTitle(game.Game);
            }
        }

        /// <summary>
        /// Plasma Thruster activated on the local ship writes its activation packet (owner UID,
        /// ability ID, then the activation time), so the remote copies apply the boost through
        /// ActivateRemote (nothing was written).
        /// </summary>
        [Fact]
        public void PlasmaThrusterWritesItsActivationPacket()
        {
            try
            {
                Ability thruster = PlayWith(AbilityManager.M_PlasmaThruster, out PlayerShip ship);
                float time = ClientManager.TotalGameTimeSeconds;
                BinaryReader packet = AbilityPacket(Written(() => thruster.TryActivate(true)), PacketType.AbilityActivation, ship, thruster);

                Assert.Equal(time, packet.ReadSingle());
            }
            finally
            {
                Menus.QuitToTitle(game.Game);
            }
        }
    }
}
