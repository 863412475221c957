/*
 * Builds the static per-archetype lookup tables of HullManager: death burst data, death, engine
 * and afterburner sound cue names, engine, afterburner and turn vertex-stream emitters, value
 * ratios and power-up weight lists. Each table is a new Dictionary keyed by Archetype under
 * ArchetypeEqualityComparer.Default and filled with Add, so running an initializer again replaces
 * the old dictionary instead of adding to it. A duplicate key within one fill throws
 * ArgumentException. Emitter arrays come from a few base VStreamEmitter objects, some shared by
 * reference across archetypes and tables, others derived through Clone with a delegate that
 * adjusts the variant's settings.
 */
using System;
using System.Collections.Generic;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using CydeTia.Gameplay.PowerUps;

namespace CydeTia.Graphics.ThreeDimensional.Models
{
    public static partial class HullManager
    {
        /// <summary>
        /// Fills every table except the power-up weights. Each table receives the same ten
        /// archetypes. Rogue takes the Spook assets and Fighter the Superiority assets throughout,
        /// while the support archetypes (Duo, Drone, Turret, SuperEntity, WObject) mostly borrow
        /// the Arsenal or Grappler entries.
        /// </summary>
        private static void InitializeEngineAndAfterburnerByArchetypeDictionaries()
        {
            // Only Turret among the support archetypes has its own burst set; Duo, Drone,
            // SuperEntity and WObject reuse the Arsenal array, so they share the same array
            // reference.
            DeathBurstsByArchetype = new Dictionary<Archetype, BurstData[]>(ArchetypeEqualityComparer.Default);
            DeathBurstsByArchetype.Add(Archetype.Arsenal, BurstDataManager.DB_Arsenal);
            DeathBurstsByArchetype.Add(Archetype.Caster, BurstDataManager.DB_Caster);
            DeathBurstsByArchetype.Add(Archetype.Grappler, BurstDataManager.DB_Grappler);
            DeathBurstsByArchetype.Add(Archetype.Rogue, BurstDataManager.DB_Spook);
            DeathBurstsByArchetype.Add(Archetype.Fighter, BurstDataManager.DB_Superiority);
            DeathBurstsByArchetype.Add(Archetype.Duo, BurstDataManager.DB_Arsenal);
            DeathBurstsByArchetype.Add(Archetype.Drone, BurstDataManager.DB_Arsenal);
            DeathBurstsByArchetype.Add(Archetype.Turret, BurstDataManager.DB_Turret);
            DeathBurstsByArchetype.Add(Archetype.SuperEntity, BurstDataManager.DB_Arsenal);
            DeathBurstsByArchetype.Add(Archetype.WObject, BurstDataManager.DB_Arsenal);

            // Caster, Grappler, Rogue and Fighter have dedicated explosion cues; the other six,
            // Arsenal included, share the generic ship explosion cue.
            DeathSoundCuesByArchetype = new Dictionary<Archetype, String>(ArchetypeEqualityComparer.Default);
            DeathSoundCuesByArchetype.Add(Archetype.Arsenal, "shipExplosion");
            DeathSoundCuesByArchetype.Add(Archetype.Caster, "casterExplosion");
            DeathSoundCuesByArchetype.Add(Archetype.Grappler, "grapplerExplosion");
            DeathSoundCuesByArchetype.Add(Archetype.Rogue, "spookExplosion");
            DeathSoundCuesByArchetype.Add(Archetype.Fighter, "superiorityExplosion");
            DeathSoundCuesByArchetype.Add(Archetype.Duo, "shipExplosion");
            DeathSoundCuesByArchetype.Add(Archetype.Drone, "shipExplosion");
            DeathSoundCuesByArchetype.Add(Archetype.Turret, "shipExplosion");
            DeathSoundCuesByArchetype.Add(Archetype.SuperEntity, "shipExplosion");
            DeathSoundCuesByArchetype.Add(Archetype.WObject, "shipExplosion");

            // Looping engine cue names: Drone and Turret borrow the Grappler engine sound, and
            // Duo, SuperEntity and WObject borrow the Arsenal one.
            EngineSoundsByArchetype = new Dictionary<Archetype, String>(ArchetypeEqualityComparer.Default);
            EngineSoundsByArchetype.Add(Archetype.Arsenal, "engine_Arsenal");
            EngineSoundsByArchetype.Add(Archetype.Caster, "engine_Caster");
            EngineSoundsByArchetype.Add(Archetype.Grappler, "engine_Grappler");
            EngineSoundsByArchetype.Add(Archetype.Rogue, "engine_Spook");
            EngineSoundsByArchetype.Add(Archetype.Fighter, "engine_Superiority");
            EngineSoundsByArchetype.Add(Archetype.Duo, "engine_Arsenal");
            EngineSoundsByArchetype.Add(Archetype.Drone, "engine_Grappler");
            EngineSoundsByArchetype.Add(Archetype.Turret, "engine_Grappler");
            EngineSoundsByArchetype.Add(Archetype.SuperEntity, "engine_Arsenal");
            EngineSoundsByArchetype.Add(Archetype.WObject, "engine_Arsenal");

            // Engine-in cue names, paired key for key with the engine loop table above and
            // following the same borrowing pattern.
            EngineSoundsInByArchetype = new Dictionary<Archetype, String>(ArchetypeEqualityComparer.Default);
            EngineSoundsInByArchetype.Add(Archetype.Arsenal, "engineIn_Arsenal");
            EngineSoundsInByArchetype.Add(Archetype.Caster, "engineIn_Caster");
            EngineSoundsInByArchetype.Add(Archetype.Grappler, "engineIn_Grappler");
            EngineSoundsInByArchetype.Add(Archetype.Rogue, "engineIn_Spook");
            EngineSoundsInByArchetype.Add(Archetype.Fighter, "engineIn_Superiority");
            EngineSoundsInByArchetype.Add(Archetype.Duo, "engineIn_Arsenal");
            EngineSoundsInByArchetype.Add(Archetype.Drone, "engineIn_Grappler");
            EngineSoundsInByArchetype.Add(Archetype.Turret, "engineIn_Grappler");
            EngineSoundsInByArchetype.Add(Archetype.SuperEntity, "engineIn_Arsenal");
            EngineSoundsInByArchetype.Add(Archetype.WObject, "engineIn_Arsenal");

            // Grappler, Drone and Turret all use the Superiority afterburner loop here, while Duo,
            // SuperEntity and WObject use the Arsenal one.
            AfterburnerSoundsByArchetype = new Dictionary<Archetype, String>(ArchetypeEqualityComparer.Default);
            AfterburnerSoundsByArchetype.Add(Archetype.Arsenal, "afterBurner_Arsenal");
            AfterburnerSoundsByArchetype.Add(Archetype.Caster, "afterBurner_Caster");
            AfterburnerSoundsByArchetype.Add(Archetype.Grappler, "afterBurner_Superiority");
            AfterburnerSoundsByArchetype.Add(Archetype.Rogue, "afterBurner_Spook");
            AfterburnerSoundsByArchetype.Add(Archetype.Fighter, "afterBurner_Superiority");
            AfterburnerSoundsByArchetype.Add(Archetype.Duo, "afterBurner_Arsenal");
            AfterburnerSoundsByArchetype.Add(Archetype.Drone, "afterBurner_Superiority");
            AfterburnerSoundsByArchetype.Add(Archetype.Turret, "afterBurner_Superiority");
            AfterburnerSoundsByArchetype.Add(Archetype.SuperEntity, "afterBurner_Arsenal");
            AfterburnerSoundsByArchetype.Add(Archetype.WObject, "afterBurner_Arsenal");

            // Afterburner-in cues: Grappler keeps its own cue in this table even though its loop
            // above is the Superiority one; Drone and Turret take the Superiority cue.
            AfterburnerSoundsInByArchetype = new Dictionary<Archetype, String>(ArchetypeEqualityComparer.Default);
            AfterburnerSoundsInByArchetype.Add(Archetype.Arsenal, "afterBurnerIn_Arsenal");
            AfterburnerSoundsInByArchetype.Add(Archetype.Caster, "afterBurnerIn_Caster");
            AfterburnerSoundsInByArchetype.Add(Archetype.Grappler, "afterBurnerIn_Grappler");
            AfterburnerSoundsInByArchetype.Add(Archetype.Rogue, "afterBurnerIn_Spook");
            AfterburnerSoundsInByArchetype.Add(Archetype.Fighter, "afterBurnerIn_Superiority");
            AfterburnerSoundsInByArchetype.Add(Archetype.Duo, "afterBurnerIn_Arsenal");
            AfterburnerSoundsInByArchetype.Add(Archetype.Drone, "afterBurnerIn_Superiority");
            AfterburnerSoundsInByArchetype.Add(Archetype.Turret, "afterBurnerIn_Superiority");
            AfterburnerSoundsInByArchetype.Add(Archetype.SuperEntity, "afterBurnerIn_Arsenal");
            AfterburnerSoundsInByArchetype.Add(Archetype.WObject, "afterBurnerIn_Arsenal");

            // Arsenal's smoke trail, alpha blended with the thick smoke animation. This one object
            // is also used as is by Duo and Drone in all three stream tables and as the
            // SuperEntity turn stream, so any change to it or to its properties at runtime shows
            // on all of them.
            VStreamEmitter arsenalBase = new VStreamEmitter(
                ParticleSystem.Particles.BlendType.Alpha,
                1, 0,
                VStreamData.Smoke,
                0.5f, "smokeThick",
                0.05f,
                6,
                8,
                1,
                500, // mSegLife
                15, // mFadeWidth
                1, // mSegsMax
                0.2f, // mFadeInPower
                0.5f, // mFadeOutPower
                0.5f, // mUShift
                0.5f, // mVShift
                2f,
                0f,
                true
                );

            // The three emitter tables are keyed alike: the engine streams, the afterburner
            // streams, and the turn streams, which are filled from the local arrays named "Deep"
            // further down.
            EngineStreams = new Dictionary<Archetype, VStreamEmitter[]>(ArchetypeEqualityComparer.Default);
            AfterburnerStreams = new Dictionary<Archetype, VStreamEmitter[]>(ArchetypeEqualityComparer.Default);
            TurnStreams = new Dictionary<Archetype, VStreamEmitter[]>(ArchetypeEqualityComparer.Default);

            VStreamEmitter[] arsenalEngineStream = new VStreamEmitter[] { arsenalBase };
            // The afterburner variant scales FadeWidth and SegLife by MassMultiplier on a clone of
            // the base.
            VStreamEmitter[] arsenalBurnerStream = new VStreamEmitter[]
            {
                arsenalBase.Clone(delegate(VStreamEmitter emitter)
                {
                    emitter.FadeWidth *= MassMultiplier;
                    emitter.SegLife *= MassMultiplier;
                })
            };
            // The turn variant shortens the trail: SegLife 500 × 0.8 = 400 and FadeWidth 15 × 0.8
            // = 12.
            VStreamEmitter[] arsenalDeepStream = new VStreamEmitter[]
            {
                arsenalBase.Clone(delegate(VStreamEmitter emitter)
                {
                    emitter.FadeWidth *= 0.8f;
                    emitter.SegLife *= 0.8f;
                })
            };

            // Caster's additive wave-jitter stream with the inverse gradient.
            VStreamEmitter casterBase = new VStreamEmitter(
                ParticleSystem.Particles.BlendType.Additive,
                1, 0,
                VStreamData.WaveJitter,
                0.75f, "gradiantInverse",
                0,
                1,
                0,
                1,
                500, // mSegLife
                15, // mFadeWidth
                1, // mSegsMax
                0.25f, // mFadeInPower
                0.25f, // mFadeOutPower
                0.5f, // mUShift
                1f, // mVShift
                1f,
                0f,
                true
                );

            // One emitter instance sits in all three Caster arrays, so Caster's engine,
            // afterburner and turn streams look identical, and a change to casterBase reaches all
            // three.
            VStreamEmitter[] casterEngineStream = new VStreamEmitter[] { casterBase };
            VStreamEmitter[] casterBurnerStream = new VStreamEmitter[] { casterBase };
            VStreamEmitter[] casterDeepStream = new VStreamEmitter[] { casterBase };

            // Grappler's additive fire stream, with a wider fade width of 20 than the Arsenal and
            // Caster bases.
            VStreamEmitter grapplerBase = new VStreamEmitter(
                ParticleSystem.Particles.BlendType.Additive,
                1, 1,
                VStreamData.Fire,
                0.25f, "gradiant",
                0.075f,
                100,
                0,
                1,
                500, // mSegLife
                20, // mFadeWidth
                1, // mSegsMax
                0.25f, // mFadeInPower
                0.5f, // mFadeOutPower
                0.25f, // mUShift
                1f, // mVShift
                1f,
                0f,
                true
                );

            // As with Caster, one shared instance serves the engine, afterburner and turn streams.
            VStreamEmitter[] grapplerEngineStream = new VStreamEmitter[] { grapplerBase };
            VStreamEmitter[] grapplerBurnerStream = new VStreamEmitter[] { grapplerBase };
            VStreamEmitter[] grapplerDeepStream = new VStreamEmitter[] { grapplerBase };

            // Spook stream for Rogue: distortion blended, with mFadeOutPower at 0 and mUShift at
            // 1.
            VStreamEmitter spookBase = new VStreamEmitter(
                ParticleSystem.Particles.BlendType.Distortion,
                1, 0,
                VStreamData.Fire,
                1, "smokeBand",
                0.5f,
                2,
                8,
                1,
                500, // mSegLife
                15, // mFadeWidth
                1, // mSegsMax
                0.25f, // mFadeInPower
                0f, // mFadeOutPower
                1, // mUShift
                0.5f, // mVShift
                2f,
                0f,
                true
                );

            // The same spookBase reference is used for all three Rogue stream tables.
            VStreamEmitter[] spookEngineStream = new VStreamEmitter[] { spookBase };
            VStreamEmitter[] spookBurnerStream = new VStreamEmitter[] { spookBase };
            VStreamEmitter[] spookDeepStream = new VStreamEmitter[] { spookBase };

            // Superiority stream for Fighter: additive engine data with a shorter 350 segment life
            // and a fade width of 0.
            VStreamEmitter superiorityBase = new VStreamEmitter(
                ParticleSystem.Particles.BlendType.Additive,
                1, 0,
                VStreamData.Engine,
                0.333f, "gradiant",
                0,
                100,
                3,
                1,
                350, // mSegLife
                0, // mFadeWidth
                1, // mSegsMax
                0.1f, // mFadeInPower
                0.666f, // mFadeOutPower
                0, // mUShift
                0.5f, // mVShift
                0.5f,
                0,
                true
                );

            // Fighter's engine gets two emitters drawn together: the additive base plus a clone
            // turned into a distortion-blended wispy smoke layer.
            VStreamEmitter[] superiorityEngineStream = new VStreamEmitter[]
            {
                superiorityBase,
                superiorityBase.Clone(delegate(VStreamEmitter emitter)
                {
                    emitter.AnimationName = "smokeWispy";
                    emitter.Blend = ParticleSystem.Particles.BlendType.Distortion;
                    // Sets the clone's tint alpha to 40 out of a byte range of 255, making the
                    // smoke layer faint.
                    emitter.STint.A = 40;
                    emitter.FadeInPower = 0.25f;
                    emitter.ColorLerpPower = 6;
                    emitter.UShift = 0.275f;
                    emitter.FadeWidth *= 2;
                    // The clone's segment life becomes 350 × 1.1 = 385.
                    emitter.SegLife *= 1.1f;
                }),
            };

            // Afterburner and turn use only the base emitter, without the smoke layer added for
            // the engine.
            VStreamEmitter[] superiorityBurnerStream = new VStreamEmitter[] { superiorityBase };
            VStreamEmitter[] superiorityDeepStream = new VStreamEmitter[] { superiorityBase };

            // droneBase and duoBase are just further references to arsenalBase, not copies, so
            // Drone and Duo trails are the Arsenal trail.
            VStreamEmitter droneBase = arsenalBase;
            VStreamEmitter[] droneEngineStream = new VStreamEmitter[] { droneBase };
            VStreamEmitter[] droneBurnerStream = new VStreamEmitter[] { droneBase };
            VStreamEmitter[] droneDeepStream = new VStreamEmitter[] { droneBase };

            VStreamEmitter duoBase = arsenalBase;
            VStreamEmitter[] duoEngineStream = new VStreamEmitter[] { duoBase };
            VStreamEmitter[] duoBurnerStream = new VStreamEmitter[] { duoBase };
            VStreamEmitter[] duoDeepStream = new VStreamEmitter[] { duoBase };

            // Turret's additive engine stream with the shortest segment life here, 150.
            VStreamEmitter tBase = new VStreamEmitter(
                ParticleSystem.Particles.BlendType.Additive,
                1, 0,
                VStreamData.Engine,
                0.25f, "gradiant",
                0.075f,
                100,
                2.5f,
                1,
                150, // mSegLife
                0, // mFadeWidth
                1, // mSegsMax
                0.25f, // mFadeInPower
                0.75f, // mFadeOutPower
                0.125f, // mUShift
                1f, // mVShift
                1f,
                0,
                true
                );

            // One tBase instance serves all three Turret tables.
            VStreamEmitter[] turretEngineStream = new VStreamEmitter[] { tBase };
            VStreamEmitter[] turretBurnerStream = new VStreamEmitter[] { tBase };
            VStreamEmitter[] turretDeepStream = new VStreamEmitter[] { tBase };

            // First of three SuperEntity smoke layers: alpha blended thick smoke with mUShift 0.5.
            VStreamEmitter sEngineSmoke = new VStreamEmitter(
                ParticleSystem.Particles.BlendType.Alpha,
                1, 0,
                VStreamData.Engine,
                1.333f, "smokeThick",
                0.1f,
                2,
                3,
                1,
                500, // mSegLife
                0, // mFadeWidth
                1, // mSegsMax
                0, // mFadeInPower
                0.5f, // mFadeOutPower
                0.5f, // mUShift
                0.2f, // mVShift
                3,
                0,
                true
                );

            // Second layer: band smoke, with UShift scaled from 0.5 by MassMultiplier.
            VStreamEmitter sEngineSmoke2 = sEngineSmoke.Clone(delegate(VStreamEmitter emitter)
            {
                emitter.AnimationName = "smokeBand";
                emitter.UShift *= MassMultiplier;
            });
            // Third layer: wispy smoke, UShift 0.5 × 1.5 = 0.75.
            VStreamEmitter sEngineSmoke3 = sEngineSmoke.Clone(delegate(VStreamEmitter emitter)
            {
                emitter.AnimationName = "smokeWispy";
                emitter.UShift *= 1.5f;
            });

            // SuperEntity's turn stream reuses the Arsenal trail rather than its own smoke layers.
            VStreamEmitter superEngineSmokeBase = arsenalBase;

            // The engine stream draws all three smoke layers; the afterburner stream below clones
            // each of them and scales SegLife and FadeWidth by MassMultiplier, so with base
            // SegLife 500 each burner layer gets 500 × MassMultiplier.
            VStreamEmitter[] superEngineStream = new VStreamEmitter[] { sEngineSmoke, sEngineSmoke2, sEngineSmoke3 };
            VStreamEmitter[] superBurnerStream = new VStreamEmitter[]
            {
                sEngineSmoke.Clone(delegate(VStreamEmitter emitter)
                {
                    emitter.SegLife *= MassMultiplier;
                    emitter.FadeWidth *= MassMultiplier;
                }),
                sEngineSmoke2.Clone(delegate(VStreamEmitter emitter)
                {
                    emitter.SegLife *= MassMultiplier;
                    emitter.FadeWidth *= MassMultiplier;
                }),
                sEngineSmoke3.Clone(delegate(VStreamEmitter emitter)
                {
                    emitter.SegLife *= MassMultiplier;
                    emitter.FadeWidth *= MassMultiplier;
                })
            };
            VStreamEmitter[] superDeepStream = new VStreamEmitter[] { superEngineSmokeBase };

            // One empty array shared by WObject in all three stream tables; with zero elements its
            // contents can never change, so sharing it is harmless, and a caller iterating it
            // draws nothing.
            VStreamEmitter[] noStream = new VStreamEmitter[0];

            // Engine streams per archetype; WObject maps to the empty array rather than being left
            // out, so a lookup by WObject finds a key.
            EngineStreams.Add(Archetype.Arsenal, arsenalEngineStream);
            EngineStreams.Add(Archetype.Caster, casterEngineStream);
            EngineStreams.Add(Archetype.Grappler, grapplerEngineStream);
            EngineStreams.Add(Archetype.Rogue, spookEngineStream);
            EngineStreams.Add(Archetype.Fighter, superiorityEngineStream);
            EngineStreams.Add(Archetype.Duo, duoEngineStream);
            EngineStreams.Add(Archetype.Drone, droneEngineStream);
            EngineStreams.Add(Archetype.Turret, turretEngineStream);
            EngineStreams.Add(Archetype.SuperEntity, superEngineStream);
            EngineStreams.Add(Archetype.WObject, noStream);

            // Afterburner streams, same key set as the engine table.
            AfterburnerStreams.Add(Archetype.Arsenal, arsenalBurnerStream);
            AfterburnerStreams.Add(Archetype.Caster, casterBurnerStream);
            AfterburnerStreams.Add(Archetype.Grappler, grapplerBurnerStream);
            AfterburnerStreams.Add(Archetype.Rogue, spookBurnerStream);
            AfterburnerStreams.Add(Archetype.Fighter, superiorityBurnerStream);
            AfterburnerStreams.Add(Archetype.Duo, duoBurnerStream);
            AfterburnerStreams.Add(Archetype.Drone, droneBurnerStream);
            AfterburnerStreams.Add(Archetype.Turret, turretBurnerStream);
            AfterburnerStreams.Add(Archetype.SuperEntity, superBurnerStream);
            AfterburnerStreams.Add(Archetype.WObject, noStream);

            // Turn streams from the "Deep" arrays; SuperEntity's entry holds the Arsenal emitter.
            TurnStreams.Add(Archetype.Arsenal, arsenalDeepStream);
            TurnStreams.Add(Archetype.Caster, casterDeepStream);
            TurnStreams.Add(Archetype.Grappler, grapplerDeepStream);
            TurnStreams.Add(Archetype.Rogue, spookDeepStream);
            TurnStreams.Add(Archetype.Fighter, superiorityDeepStream);
            TurnStreams.Add(Archetype.Duo, duoDeepStream);
            TurnStreams.Add(Archetype.Drone, droneDeepStream);
            TurnStreams.Add(Archetype.Turret, turretDeepStream);
            TurnStreams.Add(Archetype.SuperEntity, superDeepStream);
            TurnStreams.Add(Archetype.WObject, noStream);

            // Per-archetype multipliers: 1 for Arsenal and the support archetypes, 0.8 for Caster,
            // Grappler and Rogue, 0.75 for Fighter, and 0.1 for WObject, so a value of 200 scaled
            // by the WObject ratio would give 20.
            ValueRatiosByArchetype = new Dictionary<Archetype, float>(ArchetypeEqualityComparer.Default);
            ValueRatiosByArchetype.Add(Archetype.Arsenal, 1f);
            ValueRatiosByArchetype.Add(Archetype.Caster, 0.8f);
            ValueRatiosByArchetype.Add(Archetype.Grappler, 0.8f);
            ValueRatiosByArchetype.Add(Archetype.Rogue, 0.8f);
            ValueRatiosByArchetype.Add(Archetype.Fighter, 0.75f);
            ValueRatiosByArchetype.Add(Archetype.Duo, 1f);
            ValueRatiosByArchetype.Add(Archetype.Drone, 1f);
            ValueRatiosByArchetype.Add(Archetype.Turret, 1f);
            ValueRatiosByArchetype.Add(Archetype.SuperEntity, 1f);
            ValueRatiosByArchetype.Add(Archetype.WObject, 0.1f);
        }


        /// <summary>
        /// Builds the power-up weight lists, giving all ten archetypes the same list through
        /// AddPowerUpWeightList.
        /// </summary>
        private static void InitializePowerUpWeightsByArchetype()
        {
            PowerUpWeightsByArchetype = new Dictionary<Archetype, List<PowerUpType>>(ArchetypeEqualityComparer.Default);

            // Weights are expressed by repetition: each of the first five types appears twice and
            // Plex once, so the list holds 11 entries with 2 of 11 for each of the five and 1 of
            // 11 for Plex.
            List<PowerUpType> weightsBase = new List<PowerUpType>();
            weightsBase.Add(PowerUpType.DamageAmp);
            weightsBase.Add(PowerUpType.Mitigate);
            weightsBase.Add(PowerUpType.Reload);
            weightsBase.Add(PowerUpType.Haste);
            weightsBase.Add(PowerUpType.Repair);
            weightsBase.Add(PowerUpType.DamageAmp);
            weightsBase.Add(PowerUpType.Mitigate);
            weightsBase.Add(PowerUpType.Reload);
            weightsBase.Add(PowerUpType.Haste);
            weightsBase.Add(PowerUpType.Repair);
            weightsBase.Add(PowerUpType.Plex);

            // The same weightsBase object is passed in every call.
            AddPowerUpWeightList(Archetype.Arsenal, weightsBase);
            AddPowerUpWeightList(Archetype.Caster, weightsBase);
            AddPowerUpWeightList(Archetype.Rogue, weightsBase);
            AddPowerUpWeightList(Archetype.Grappler, weightsBase);
            AddPowerUpWeightList(Archetype.Fighter, weightsBase);
            AddPowerUpWeightList(Archetype.Duo, weightsBase);
            AddPowerUpWeightList(Archetype.Turret, weightsBase);
            AddPowerUpWeightList(Archetype.Drone, weightsBase);
            AddPowerUpWeightList(Archetype.SuperEntity, weightsBase);
            AddPowerUpWeightList(Archetype.WObject, weightsBase);
        }
    }
}
