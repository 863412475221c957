/*
 * Spawns AI ships built from hull templates. Each spawned entity gets a hull cloned from a
 * randomly chosen template, and that template is then applied to the empty ship and can also
 * supply its name. The constructor fixes the entity type from the first template's hull archetype
 * unless a type is given. The spawn count grows by NumSpawnDelta per activation. NumActivations
 * advances on local activation, on a received activation packet and after join logic, so
 * activations read from packets or replayed on join also raise the count.
 */
using CydeTia.Gameplay.Factions;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Util;
using CydeTia.Gameplay.Missions;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ASpawnTemplateEntity : ASpawnAIEntity
    {
        public HullTemplateData[] TemplatesToSpawn;
        private HullTemplateData ActiveTemplate;

        public float NumSpawnDelta;
        
        private byte BaseNumEntities;
        private ushort NumActivations;
        public bool SetEntityNameToTemplateName;

        public ASpawnTemplateEntity(string name, ETargets spawnRelativeTo, Vector2 spawnLocation, FactionType entityFaction, bool spawnImmediate = true, byte numLives = 1,
            float priority = 2, float leadershipMultiplier = 1f, float piloting = .5f, float minHostility = .5f, float maxHostility = .5f, float hostilityPower = 1f, 
            byte numEntities = 1, float spawnRadius = 0, float spawnRotation = 0,
            Entity entityType = null, params HullTemplateData[] templates)
            : base(name, spawnRelativeTo, spawnLocation, null, entityFaction, spawnImmediate, numLives, priority, leadershipMultiplier, piloting, minHostility, maxHostility, hostilityPower,
            numEntities, spawnRadius, spawnRotation, 0, null, null)
        {
            TemplatesToSpawn = templates;
            BaseNumEntities = numEntities;

                         
            // Without an explicit type, a non-turret hull gives AI_ProceduralShip. A turret gives
            // AI_Turret when piloting is above zero and AI_Dummy otherwise. TemplatesToSpawn must
            // hold at least one entry here.
            if (entityType == null)
            {
                if (HullManager.Hulls[(int)TemplatesToSpawn[0].ID].Archetype != Archetype.Turret)
                {
                    EntityID = EntityManager.AI_ProceduralShip.ID;
                }
                else
                {
                    if (piloting > 0)
                    {
                        EntityID = EntityManager.AI_Turret.ID;
                    }
                    else
                    {
                        EntityID = EntityManager.AI_Dummy.ID;
                    }
                }
            }
            else
            {
                EntityID = entityType.ID;
            }
        }

        public override void DoActionLocal()
        {
            // For example, with a base of 2 and a delta of 1.5, the third activation
            // (NumActivations 2) gives 2 + 3 = 5; fractional results are truncated by the byte
            // cast.
            NumEntities = (byte)(BaseNumEntities + NumActivations * NumSpawnDelta);

            base.DoActionLocal();
            // The increment comes after the spawn, so the first activation uses BaseNumEntities
            // unchanged.
            NumActivations++;
        }

        protected override Entity DoUniqueSpawnLogic()
        {
            // GetHull sets ActiveTemplate, so the hull has to be set before the template is
            // applied on the next lines.
            Entity e = EntityManager.GetLocalEntityByID(EntityID);
            (e as Ship).SetHull(GetHull());
            ActiveTemplate.ApplyToEmptyShip(e as Ship);

            if (SetEntityNameToTemplateName)
            {
                e.Name = ActiveTemplate.TemplateName;
            }

            return e;
        }

        protected Hull GetHull()
        {
            ActiveTemplate = TemplatesToSpawn[MissionManager.Rand.Next(TemplatesToSpawn.Length)]; ;
            // The HullManager entry is cloned rather than handed to the ship directly.
            return HullManager.Hulls[(int)ActiveTemplate.ID].Clone();
        }

        public override void FinishedOnJoinLogic()
        {
            NumActivations++;
        }

        public override void ReadActivationPacket()
        {
            base.ReadActivationPacket();
            NumActivations++;
        }
        
        public override EventAction Clone()
        {
            // The current entity type is passed explicitly, so the copy skips archetype selection,
            // and the current NumEntities becomes the copy's BaseNumEntities.
            return new ASpawnTemplateEntity(Name, SpawnRelativeTo, SpawnLocation, EntityFaction, SpawnImmediate, NumLives, Priority, LeadershipMultiplier, Piloting, MinHostility, MaxHostility, HostilityPower, NumEntities, SpawnRadius, SpawnRotation, EntityManager.Entities[EntityID], TemplatesToSpawn)
            {
                MaxEntityClamp = this.MaxEntityClamp,
                NumEntitiesLogic = this.NumEntitiesLogic,
                NumSpawnDelta = this.NumSpawnDelta,
                SetEntityNameToTemplateName = this.SetEntityNameToTemplateName,
                MaxEntityTarget = this.MaxEntityTarget
            };
        }
        public override string ToString()
        {
            return CommonToString("ASpawnTemplateEntity") + ", Templates: " + TemplatesToSpawn.ToString();
        }
    }
}
