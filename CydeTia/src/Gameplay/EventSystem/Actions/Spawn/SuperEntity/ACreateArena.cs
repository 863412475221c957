/*
 * Builds an arena from several level-piece hulls. It can optionally add a rotated booth, spikes or
 * a no-spike floor, dividers, and an invulnerable camera turret attached to the arena. A static
 * LoadAssets flag couples Clone and the constructor: Clone sets the flag, and the constructor it
 * then calls loads the arena's textures and specular settings. When Randomize is set, that same
 * constructor also rerolls the optional parts, then clears the flag. Creating an instance directly
 * therefore loads nothing and randomizes nothing. DoUniqueActionLocal creates each piece by first
 * assigning a hull to the shared EntityManager.LevelPiece template and then instantiating that
 * template.
 */
using CydeTia.Gameplay.Factions;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Gameplay.Input;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Util;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Buffs;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Gameplay.Missions;

#region Using Directives
#endregion

namespace CydeTia.Gameplay.EventSystem.Actions.Spawn.SuperEntity
{
    public class ACreateArena : ASpawnSuperEntity
    {
        #region Fields

        /// <summary>
        /// Set only by Clone and cleared by the next constructor, so only the instance built inside
        /// Clone loads assets and applies Randomize.
        /// </summary>
        private static bool LoadAssets = false;

        #endregion

        /// <summary>
        /// Spikes and no-spikes are alternatives; DoUniqueActionLocal adds no-spikes only when
        /// AddSpikes is false.
        /// </summary>
        public bool AddCameras, AddSpikes, AddNoSpikes, AddDividers, AddBooth;
        public string TextureTheme;

        public Color SpecularColor;
        public float SpecularPower;

        /// <summary>
        /// When true, the cloned instance rerolls cameras, dividers, spikes and booth in its
        /// constructor.
        /// </summary>
        public bool Randomize;

        public ACreateArena(
            Vector2 position,
            bool addCameras = true,
            bool addSpikes = true,
            bool addDividers = true,
            bool addBooth = true,
            string textureTheme = "kruegler",
            float rotation = 0f,
            FactionType faction = FactionType.FreeLancers,
            float priority = 1f,
            string name = "arena",
            byte r = 20,
            byte g = 40,
            byte b = 60,
            float sPower = 12f,
            bool addNoSpikes = true,
            bool randomize = false
            ) :
            base(position, rotation, faction, priority, name)
        {
            AddCameras = addCameras;
            AddSpikes = addSpikes;
            AddNoSpikes = addNoSpikes;
            AddDividers = addDividers;
            AddBooth = addBooth;
            TextureTheme = textureTheme;
            SpecularColor = new Color(r, g, b);
            SpecularPower = sPower;
            Randomize = randomize;

            if (LoadAssets)
            {
                if (Randomize)
                {
                    AddCameras = MathUtil.RandBool(MissionManager.Rand);
                    AddDividers = MathUtil.RandBool(MissionManager.Rand);
                    // Spikes are possible only alongside cameras, and no-spikes is always the
                    // complement, so exactly one floor variant is chosen.
                    AddSpikes = MathUtil.RandBool(MissionManager.Rand) && AddCameras;
                    AddNoSpikes = !AddSpikes;
                    AddBooth = MathUtil.RandBool(MissionManager.Rand);
                }

                // Runs after randomization, even though the loaded theme and specular values do
                // not depend on the rerolled flags.
                HullManager.LoadArena(TextureTheme, SpecularColor.ToVector3(), SpecularPower);
                LoadAssets = false;
            }
        }

        protected override void DoUniqueActionLocal()
        {
            // The hull must be assigned to the shared LevelPiece template before
            // GetLocalEntityByID creates the piece; the same assign-then-create order repeats for
            // every piece below.
            EntityManager.LevelPiece.Hull = HullManager.ArenaBase;
            LevelPiece baseLP = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
            // The base piece goes through DoCommonSuperEntityLogic, while the booth and camera are
            // attached with DoCommonAttachLogic.
            DoCommonSuperEntityLogic(baseLP);

            if (AddBooth)
            {
                EntityManager.LevelPiece.Hull = HullManager.ArenaBooth;
                LevelPiece boothLP = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
                // Rotated by pi, which turns the booth half a turn, before it is attached at
                // offset 0, 0.
                boothLP.SimulationState.Rotation = MathHelper.Pi;
                DoCommonAttachLogic(boothLP, 0f, 0f, "booth");
            }

            if (AddSpikes)
            {
                EntityManager.LevelPiece.Hull = HullManager.ArenaSpikes;
                LevelPiece spikeLP = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
                DoCommonSuperEntityLogic(spikeLP);
            }
            else if (AddNoSpikes)
            {
                EntityManager.LevelPiece.Hull = HullManager.ArenaNoSpikes;
                LevelPiece spikeLP = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
                DoCommonSuperEntityLogic(spikeLP);
            }

            if (AddDividers)
            {
                EntityManager.LevelPiece.Hull = HullManager.ArenaDividers;
                LevelPiece dividersLP = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
                DoCommonSuperEntityLogic(dividersLP);
            }

            if (AddCameras)
            {
                EntityManager.LevelPiece.Hull = HullManager.ArenaCenter;
                LevelPiece centerLP = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
                DoCommonSuperEntityLogic(centerLP);

                // The camera is an AI turret whose hull is replaced by a clone of ArenaCamera and
                // given three fixed pieces of equipment.
                AIShip camera = EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID) as AIShip;
                camera.SetHull(HullManager.ArenaCamera.Clone());
                camera.Equip(EquipmentManager.PH_AdvancedHub);
                camera.Equip(EquipmentManager.HS_AdvancedHeatSink);
                camera.Equip(EquipmentManager.E_AdvancedEngine);
                DoCommonAttachLogic(camera, 0.8f, 0f, "camera");

                // Jamming, phase and invulnerability are applied with float.MaxValue duration, so
                // in practice they last as long as the camera does.
                BuffManager.State_TargetJamming.Apply(camera.UID, camera.UID, float.MaxValue, 0);
                BuffManager.State_Phase.Apply(camera.UID, camera.UID, float.MaxValue, 0);
                BuffManager.E_Invulnerability.Apply(camera.UID, camera.UID, float.MaxValue, 0);
            }            
        }

        public override EventAction Clone()
        {
            // Arms the asset load and randomization for the new instance constructed on the next
            // line.
            LoadAssets = true;

            return new ACreateArena(Position, AddCameras, AddSpikes, AddDividers, AddBooth, TextureTheme, Rotation, Faction, Priority, Name, SpecularColor.R,
                SpecularColor.G, SpecularColor.B, SpecularPower, AddNoSpikes, Randomize);
        }        

        public override string ToString()
        {
            return "[ACreateArena] - " +
                "AddCameras: " + AddCameras +
                ", AddSpikes: " + AddSpikes +
                ", AddDividers: " + AddDividers +
                ", AddBooth: " + AddBooth +
                ", Theme: " + TextureTheme +
                ", Randomize: " + Randomize;
        }
    }
}
