namespace CydeTia.Gameplay.Abilities.LaserAbilities
{
    using System;
    using System.Collections.Generic;

    using Audio;
    using Gameplay.Entities;
    using Gameplay.Entities.Ships.AIShips;
    using Gameplay.Input;
    using Graphics.ThreeDimensional.ParticleSystem;
    using Graphics.ThreeDimensional.ParticleSystem.Emitters;
    using Graphics.ThreeDimensional.ParticleSystem.Particles;
    using Graphics.ThreeDimensional.LineSystem;
    using Microsoft.Xna.Framework;
    using Util;
    using CydeTia.Gameplay.Entities.Ships.AIShips;

    /// <summary>
    /// emits multiple beams that fire in a cone
    /// </summary>
    public class SplitBeam : Ability
    {
        public float Damage;
        /// <summary>
        /// the number of beams
        /// </summary>
        public int NumBeams;
        /// <summary>
        /// the beams min length
        /// </summary>
        public float MinLength;
        /// <summary>
        /// the beams max length
        /// </summary>
        public float MaxLength;
        /// <summary>
        /// the length power of the beams
        /// </summary>
        public float LengthPower;
        /// <summary>
        /// the beams width
        /// </summary>
        public float Width;
        /// <summary>
        /// the cone angle of the beams
        /// </summary>
        public float ConeAngle;
        /// <summary>
        /// the angle power of the beams
        /// </summary>
        public int AnglePower;

        /// <summary>
        /// the activation seed, is madeat activation and passed to the partner abilitie so that they can
        /// copy the activation perfectly remotely.
        /// </summary>
        public ushort Seed;
        /// <summary>
        /// the lengths of the beam
        /// </summary>
        public float[] Lengths;
        /// <summary>
        /// the directions of the beams
        /// </summary>
        public Vector2[] Directions;

        private Random Rand;
        private List<ushort> EnemyHits;

        /// <summary>
        /// create a split beam ability
        /// </summary>
        /// <param name="name">the name of the ability</param>
        /// <param name="type">the ability type</param>
        /// <param name="alignment">the ability alignment</param>
        /// <param name="cooldown">the cooldown of the ability</param>
        /// <param name="energyCost">the energy cost of the ability</param>
        /// <param name="heatCost">the heat cost of the ability</param>
        /// <param name="shieldCost">the shield cost of the ability</param>
        /// <param name="hullCost">the hull cost of the ability</param>
        /// <param name="payload">the max payload of the ability</param>
        /// <param name="damage">the damage the beams deal each</param>
        /// <param name="numBeams">the number of beams the ability should create</param>
        /// <param name="minLength">the min length of the beams</param>
        /// <param name="maxLength">the max length of the beams</param>
        /// <param name="lengthPower">the length power of the beams</param>
        /// <param name="width">the width of the beams</param>
        /// <param name="coneAngle">the cone angle of the beams</param>
        /// <param name="anglePower">the angle pwoer of the beams</param>
        public SplitBeam(string name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float damage, int numBeams, float minLength, float maxLength, float lengthPower,
            float width, float coneAngle, int anglePower) :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Damage = damage;
            NumBeams = numBeams;
            MinLength = minLength;
            MaxLength = maxLength;
            LengthPower = lengthPower;
            Width = width;
            ConeAngle = coneAngle;
            AnglePower = anglePower;
            IsLaserAbility = true;
            ActivationState = ButtonWrapperState.Pressed;

            // Arrays are sized once from numBeams; NumBeams must not change afterwards or the
            // loops will overrun them.
            Lengths = new float[numBeams];
            Directions = new Vector2[numBeams];

            // Holds at most one hit per beam, so the capacity is the beam count.
            EnemyHits = new List<ushort>(numBeams);
        }
        /// <summary>
        /// create a split beam ability
        /// </summary>
        /// <param name="name">the name of the ability</param>
        /// <param name="type">the ability type</param>
        /// <param name="alignment">the ability alignment</param>
        /// <param name="cooldown">the cooldown of the ability</param>
        /// <param name="energyCost">the energy cost of the ability</param>
        /// <param name="heatCost">the heat cost of the ability</param>
        /// <param name="shieldCost">the shield cost of the ability</param>
        /// <param name="hullCost">the hull cost of the ability</param>
        /// <param name="payload">the max payload of the ability</param>
        /// <param name="globalCooldown">the global cooldown on the ability</param>
        /// <param name="id">the id of the ability</param>
        /// <param name="damage">the damage the beams deal each</param>
        /// <param name="numBeams">the number of beams the ability should create</param>
        /// <param name="minLength">the min length of the beams</param>
        /// <param name="maxLength">the max length of the beams</param>
        /// <param name="lengthPower">the length power of the beams</param>
        /// <param name="width">the width of the beams</param>
        /// <param name="coneAngle">the cone angle of the beams</param>
        /// <param name="anglePower">the angle pwoer of the beams</param>
        protected SplitBeam(string name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id,
            float damage, int numBeams, float minLength, float maxLength, float lengthPower,
            float width, float coneAngle, int anglePower) :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Damage = damage;
            NumBeams = numBeams;
            MinLength = minLength;
            MaxLength = maxLength;
            LengthPower = lengthPower;
            Width = width;
            ConeAngle = coneAngle;
            AnglePower = anglePower;

            Lengths = new float[numBeams];
            Directions = new Vector2[numBeams];

            EnemyHits = new List<ushort>(numBeams);
        }

        /// <summary>
        /// do the activation logic
        /// </summary>
        public override void Activate()
        {
            // A fresh seed each activation; it is sent in the packet so remote clients rebuild the
            // same beam directions with the same Random sequence.
            Seed = (ushort)ClientManager.Rand.Next(ushort.MaxValue);
            Rand = new Random(Seed);

            Vector2 initActivateDir = ActivationDirection;
            for (int i = 0; i < NumBeams; i++)
            {
                //rotate direction vector
                float amount = MathUtil.LerpMean(-ConeAngle, ConeAngle, (float)Rand.NextDouble(), AnglePower);
                // ActivationDirection is temporarily set per beam because GetLaserCollisions reads
                // it; it is restored after the loop.
                ActivationDirection = MathUtil.RotateVector2(initActivateDir, amount);

                Directions[i] = ActivationDirection;

                //get collisions along this ray
                float length = MathUtil.RandFloat(MinLength, MaxLength, LengthPower) ;
                // The stored length is the collision-limited length, not the random length, so
                // beams visibly stop at what they hit.
                Lengths[i] = ClientManager.GetLaserCollisions(this, length, Width,
                    0, 1, 0, 0, 0);

                //copy hits to the enemy hits list 
                if (HitEnemyEntityUIDs.Count > 0)
                    EnemyHits.Add(HitEnemyEntityUIDs[0]);

                // Only the first enemy per beam is kept, then the list is cleared so the next beam
                // starts empty.
                HitEnemyEntityUIDs.Clear();
            }

            //resend the enemy hits to the hit list
            for (int i = 0; i < EnemyHits.Count; i++)
                HitEnemyEntityUIDs.Add(EnemyHits[i]);

            // EnemyHits is a reused buffer and must be empty before the next activation.
            EnemyHits.Clear();

            //restore dir
            ActivationDirection = initActivateDir;

            // Hit logic runs on the merged list before base.Activate writes the packet, and the
            // lists are only cleared afterwards so the hits are still there to send.
            DoLocalHitLogic();

            base.Activate();

            ClearHitLists();//hit lists clear after local logic

            CommonActivate();
        }
        /// <summary>
        /// activate the ability remotely
        /// </summary>
        /// <param name="latency">the latency to activate the ability with</param>
        public override void ActivateRemote(float latency)
        {
            // The draw order must match Activate exactly: one NextDouble per beam and nothing else
            // drawn from Rand, or the directions will differ.
            Rand = new Random(Seed);

            Vector2 initActivateDir = ActivationDirection;
            for (int i = 0; i < NumBeams; i++)
            {
                //rotate direction vector
                float amount = MathUtil.LerpMean(-ConeAngle, ConeAngle, (float)Rand.NextDouble(), AnglePower);
                ActivationDirection = MathUtil.RotateVector2(initActivateDir, amount);

                // Lengths are not recomputed here; they come from the packet.
                Directions[i] = ActivationDirection;
            }

            CommonActivate();
        }
        /// <summary>
        /// common logic for remote and local ability activations
        /// </summary>
        private void CommonActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            // Burst sizes scale with beam width: the start burst is four widths, end bursts three
            // widths.
            float hitSize = Width + Width;
            float hitSizeLarger = hitSize + Width;
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_LaserHit, owner.Faction.BrightTint,
                hitSize + hitSize, 1, 1, 1);

            for (int i = 0; i < NumBeams; i++)
            {
                LineBatch.AddDirLine(
                    ActivationPosition, Directions[i], Lengths[i], Width,
                    MathUtil.RandFloat(.15f, .3f), owner.Faction.BrightTint, LineDataManager.Solid, 1, 1, 1, true);

                //bursts
                ParticleCreator.Burst(
                    new Vector2(ActivationPosition.X + Directions[i].X * Lengths[i], ActivationPosition.Y + Directions[i].Y * Lengths[i]),
                    Directions[i], BurstDataManager.E_LaserHit, owner.Faction.BrightTint,
                    hitSizeLarger, 1, 1, .2f);

                ParticleCreator.Burst(
                    ActivationPosition, new Vector2(Directions[i].X * Lengths[i], Directions[i].Y * Lengths[i]),
                    BurstDataManager.L_RostrumRectCollision, owner.Faction.BrightTint,
                    hitSize, 1, 0, Lengths[i] / MaxLength * .1f);
            }

            AudioManager.PlaySound3D(Audio.SBType.Ability, "splitBeam", ref owner.Position2D);
        }
        /// <summary>
        /// called when an enemy is hit
        /// </summary>
        /// <param name="entityUID">the uid of the enemy hit</param>
        public override void OnEnemyHit(ushort entityUID)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            Entity hit = ClientManager.EByID[entityUID];

            hit.DealDirectDamage(
                this, Damage, OwnerUID,
                new Vector2(owner.Position2D.X - hit.Position2D.X, owner.Position2D.Y - hit.Position2D.Y), false);
        }
        /// <summary>
        /// apply ability specific logic to the activation packet
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            WriteActivationDirection();
            // Only the seed is sent for directions; the remote side regenerates them in
            // ActivateRemote.
            NetManager.Writer.Write(Seed);

            //get lengths as percents
            for (int i = 0; i < Lengths.Length; i++)
                NetManager.WriteAsAlpha8(Lengths[i] / MaxLength);

            WriteOnActivateHitPacket();
        }
        /// <summary>
        /// reads ability specific logic from the activation packet
        /// </summary>
        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationDirection();
            Seed = NetManager.Reader.ReadUInt16();

            // Reads one value per beam, so both ends must agree on NumBeams for the packet to stay
            // aligned.
            for (int i = 0; i < Lengths.Length; i++)
                Lengths[i] = NetManager.ReadAlpha8() * MaxLength;

            ReadHitPacket();
        }
        /// <summary>
        /// used to determine if an ai should activate the ability
        /// </summary>
        /// <param name="ai">the ai trying to activate the ability</param>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Zero without a target; otherwise the geometric mean of facing and closeness, each
            // clamped at 0, so being behind or out of range gives 0.
            if (ai.TargetUID != 0)
                return
                    (float)Math.Sqrt((
                        (Math.Max(0, ai.FaceDirectionDotToTarget)) *
                        (Math.Max(0, 1 - ai.DistanceToTarget / MaxLength))));
            else
                return 0;
        }
        /// <summary>
        /// creates a copy of the ability
        /// </summary>
        /// <returns></returns>
        public override Ability Clone()
        {
            return new SplitBeam(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                GlobalCooldown, ID, Damage, NumBeams, MinLength, MaxLength, LengthPower, Width, ConeAngle, AnglePower);
        }
    }
}
