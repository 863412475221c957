using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Lines;
using CydeTia.Util;
using System;
using System.Collections.Generic;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    /// <summary>
    /// Shares a percentage of damage with child AI within a radius.
    /// </summary>
    public class SpiritLink : Ability
    {
        /// <summary>
        /// The valid distance for connection.
        /// </summary>
        public float ValidDistance;
        /// <summary>
        /// The distance squared.
        /// </summary>
        public float ValidDistanceSquared;
        /// <summary>
        /// Stays at infinity on instances built by the public constructor, because only the cloning
        /// constructor sets the squared distance.
        /// </summary>
        private float ValidDistanceSquaredReciprocal;
        /// <summary>
        /// The color of the lines.
        /// </summary>
        public static Color Tint = new Color(100, 255, 160, 45);
        /// <summary>
        /// The width of the lines.
        /// </summary>
        public static float LineWidth = 4;
        /// <summary>
        /// The lifetime of the lines.
        /// </summary>
        public static float LineLifetime = 0.5f;
        /// <summary>
        /// The offsetshift of the lines.
        /// </summary>
        public static float UShift = 2.25f;
        public static float UStretch = 0.75f;
        /// <summary>
        /// The ease speed multiplier towards the max alpha when valid.
        /// </summary>
        public static float AlphaEaseSpeed = 0.01f;
        /// <summary>
        /// ElapsedGameTimeSeconds multiplier for the alpha boost from damage dealt/received.
        /// </summary>
        public static float DamageAlphaDeltaMultiplier = 15;

        /// <summary>
        /// The ratio of damage to reroute.
        /// </summary>
        public float RerouteRatio;
        /// <summary>
        /// A list of valid uids for this abilty's entitiy.
        /// </summary>
        protected List<ushort> ValidActiveEntityUIDs;
        /// <summary>
        /// A weights corresponding to valid active entity uid list.
        /// </summary>
        protected List<float> Weights;
        /// <summary>
        /// A list of lines corresponding to valid active entity uid list.
        /// </summary>
        protected List<Line[]> Lines;
        /// <summary>
        /// A list of diplacement vectors pointing from valid entity (active) to this ability's entity.
        /// </summary>
        protected List<Vector2> ToOwner;

        private float TotalWeight;
        private float TotalWeightRecip;

        /// <summary>
        /// Constructs an instance of SpiritLink.
        /// </summary>
        /// <param name="rerouteRatio"></param>
        public SpiritLink(string name, float rerouteRatio, float validDistance)
            : base(name, AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0)
        {
            RerouteRatio = rerouteRatio;
            ValidDistance = validDistance;
            // The lists and event hooks are created only in the cloning constructor, so only
            // clones share damage.
            RedirectsDamage = true;
        }
        /// <summary>
        /// Constructs an instance of SpiritLink.
        /// For internal cloning purposes only.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="id"></param>
        /// <param name="rerouteRatio"></param>
        protected SpiritLink(string name, ushort id, float rerouteRatio, float validDistance)
            : base(name, AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0, id)
        {
            RerouteRatio = rerouteRatio;
            ValidDistance = validDistance;
            ValidDistanceSquared = validDistance * validDistance;
            ValidDistanceSquaredReciprocal = 1f / ValidDistanceSquared;

            ValidActiveEntityUIDs = new List<ushort>();
            Weights = new List<float>();
            Lines = new List<Line[]>();
            ToOwner = new List<Vector2>();

            EventManager.ModifyDirectDamage += ModifyDirectDamage;
            EventManager.OnDealDirectDamage += OnDealDirectDamage;
            EventManager.OnSpawn += OnSpawn;
            EventManager.OnDeath += OnDeath;
            EventManager.OnActiveEntityAdd += OnActiveEntityAdd;
            EventManager.OnEntityRemoved += OnEntityRemoved;
        }

        /// <summary>
        /// Remote/Local shared update logic.
        /// </summary>
        public override void UpdateLocalAbilityLogic()
        {
            CommonUpdate();
            base.UpdateLocalAbilityLogic();
        }

        /// <summary>
        /// Remote/Local shared update logic.
        /// </summary>
        public override void UpdateRemoteAbilityLogic()
        {
            CommonUpdate();
            base.UpdateRemoteAbilityLogic();
        }
        private void CommonUpdate()
        {
            var owner = ClientManager.EByID[OwnerUID];
            Entity e;
            var toOwner = default(Vector2);
            TotalWeight = 0;
            float d;
            // The easing stiffness is scaled by the time smoothing, so alpha fades at a
            // frame-rate-independent pace.
            var stiffness = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(AlphaEaseSpeed, ClientManager.TimeSmoothMultiplier);
            for (int i = 0; i < ValidActiveEntityUIDs.Count; i++)
            {
                e = ClientManager.EByID[ValidActiveEntityUIDs[i]];
                float oppositeAlpha;
                float stiffedAlpha;
                toOwner.X = owner.Position2D.X - e.Position2D.X;
                toOwner.Y = owner.Position2D.Y - e.Position2D.Y;
                // The weight falls from 1 at zero distance to 0 at ValidDistance. For example,
                // half the distance gives 1 - 0.25 = 0.75.
                d = Math.Max(0, 1 - (toOwner.X * toOwner.X + toOwner.Y * toOwner.Y) * ValidDistanceSquaredReciprocal);
                Weights[i] = d;
                oppositeAlpha = Tint.A * d;
                stiffedAlpha = Lines[i][0].Vertex.Tint.A;
                MathUtil.Ease(ref stiffedAlpha, oppositeAlpha, stiffness);
                // Moves both line alphas toward the weighted tint alpha. The damage flashes added
                // in OnDealDirectDamage fade back the same way.
                Lines[i][0].Vertex.Tint.A = (byte)stiffedAlpha;
                stiffedAlpha = Lines[i][1].Vertex.Tint.A;
                MathUtil.Ease(ref stiffedAlpha, oppositeAlpha, stiffness);
                Lines[i][1].Vertex.Tint.A = (byte)stiffedAlpha;
                ToOwner[i] = toOwner;
                TotalWeight += d;
            }
            // Dividing by at least 1 means the weights are normalised only when they sum above 1.
            // For example, two links at 0.75 share 1/1.5 each, while a single link at 0.5 is not
            // scaled up.
            TotalWeightRecip = 1f / Math.Max(1, TotalWeight);
        }

        /// <summary>
        /// Event occurs when direct damage is modified during calculation.
        /// </summary>
        /// <param name="ability">the origin ability</param>
        /// <param name="damage">the original and modifying damage</param>
        /// <param name="dealerUID">the dealer of direct damage</param>
        /// <param name="recieverUID">the reciever of the direct damage</param>
        /// <param name="hitDirection">the direction the damage is coming from relative to the reciever</param>
        public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // Damage that this ability routes itself is skipped, which keeps a rerouted hit from
            // being rerouted again in an endless loop.
            if (ability == this)
                return damage;
            if (TotalWeight == 0)
                return damage;
            var reciever = ClientManager.EByID[recieverUID];
            if (recieverUID == OwnerUID)
            {
                var reRoutedDamage = RerouteRatio * TotalWeightRecip * damage;
                var absorbedRerouteDamage = 0f;
                for (int i = 0; i < ValidActiveEntityUIDs.Count; i++)
                    absorbedRerouteDamage += Weights[i] * reRoutedDamage;
                // The owner keeps damage multiplied by (1 - RerouteRatio * TotalWeight / max(1,
                // TotalWeight)). For example, a ratio of 0.5 with a total weight of 0.5 leaves
                // 75%.
                damage = damage - absorbedRerouteDamage;
            }
            else if (reciever.UIDofOwner == OwnerUID)
            {
                for (int i = 0; i < ValidActiveEntityUIDs.Count; i++)
                    if (recieverUID == ValidActiveEntityUIDs[i])
                    {
                        // A linked child keeps damage multiplied by (1 - RerouteRatio * its
                        // weight). OnDealDirectDamage undoes this factor to recover the
                        // pre-reduction amount.
                        damage = damage - Weights[i] * RerouteRatio * damage;
                        break;
                    }
            }
            return damage;
        }

        /// <summary>
        /// Event occurs when direct damage has successfully been dealt.
        /// </summary>
        /// <param name="ability">the origin ability</param>
        /// <param name="damage">the received damage</param>
        /// <param name="dealerUID">the dealer of the damage</param>
        /// <param name="recieverUID">the reciever of the recieved damage</param>
        /// <param name="hitDirection">the direction the damage is coming from relative to the reciever</param>
        public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (ability == this)
                return;
            if (TotalWeight == 0)
                return;
            var reciever = ClientManager.EByID[recieverUID];
            if (recieverUID == OwnerUID)
            {
                float dealt;
                for (int i = 0; i < ValidActiveEntityUIDs.Count; i++)
                {
                    // Recovers the damage before reduction by dividing by (1 - RerouteRatio *
                    // TotalWeight * TotalWeightRecip), then sends each child its weighted share. A
                    // RerouteRatio of 1 with a total weight of at least 1 divides by zero.
                    dealt = Weights[i] * RerouteRatio * TotalWeightRecip * (damage / (1 - RerouteRatio * TotalWeight * TotalWeightRecip));
                    // Each transfer brightens the line in proportion to the damage, capped at the
                    // byte maximum.
                    Lines[i][0].Vertex.Tint.A = (byte)Math.Min(255, Lines[i][0].Vertex.Tint.A + dealt * DamageAlphaDeltaMultiplier);
                    // The child takes damage from the original dealer, coming from the direction
                    // of the owner.
                    ClientManager.EByID[ValidActiveEntityUIDs[i]].DealDirectDamage(this, dealt, dealerUID, ToOwner[i], false);
                }
            }
            else if (reciever.UIDofOwner == OwnerUID)
            {
                for (int i = 0; i < ValidActiveEntityUIDs.Count; i++)
                    if (recieverUID == ValidActiveEntityUIDs[i])
                    {
                        // The share sent back to the owner is capped by the child's current HP.
                        var dealt = Weights[i] * RerouteRatio * Math.Min(damage / (1 - RerouteRatio * Weights[i]), reciever.CurrentHP);
                        Lines[i][1].Vertex.Tint.A = (byte)Math.Min(255, Lines[i][1].Vertex.Tint.A + dealt * DamageAlphaDeltaMultiplier);
                        // Negating the vector makes the owner's hit direction point from the
                        // child.
                        ClientManager.EByID[OwnerUID].DealDirectDamage(this, dealt, dealerUID, new Vector2(-ToOwner[i].X, -ToOwner[i].Y), false);
                        break;
                    }
            }
        }

        /// <summary>
        /// Event occurs after a unique live entity is spawned.
        /// </summary>
        /// <param name="uid">the entity's unique ID</param>
        public void OnSpawn(ushort uid)
        {
            var e = ClientManager.EByID[uid];
            if (IsValidEntity(e))
                AddValidEntity(uid);
        }
        /// <summary>
        /// Event occurs when the specified entity dies.
        /// </summary>
        /// <param name="dead">the dead entity</param>
        /// <param name="killer">the killer of the dead entity</param>
        public bool OnDeath(Entity dead, Entity killer)
        {
            // Searching backwards and stopping at the first match is enough, because
            // AddValidEntity never stores a duplicate.
            for (int i = ValidActiveEntityUIDs.Count - 1; i >= 0; i--)
                if (ValidActiveEntityUIDs[i] == dead.UID)
                {
                    RemoveValidEntity(i);
                    break;
                }
            return false;
        }

        /// <summary>
        /// Event occurs when an active entity has been added which is dominion of the owner.
        /// </summary>
        /// <param name="owner">the owner of all active entities to follow</param>
        /// <param name="pet">the dominated ai</param>
        public void OnActiveEntityAdd(ushort owner, ushort pet)
        {
            if (IsValidEntity(ClientManager.EByID[pet]))
                AddValidEntity(pet);
        }
        /// <summary>
        /// Event occurs when an active entity has been removed which is dominion of the owner.
        /// </summary>
        /// <param name="uid">the entity's unique ID</param>
        public void OnEntityRemoved(ushort uid)
        {
            for (int i = ValidActiveEntityUIDs.Count - 1; i >= 0; i--)
                if (ValidActiveEntityUIDs[i] == uid)
                {
                    RemoveValidEntity(i);
                    return;
                }
        }

        private bool IsValidEntity(Entity e)
        {
            // Only live, non-world-object entities owned by this ability's owner can be linked.
            return e.UIDofOwner == OwnerUID && !e.IsWObject && e.Live == 1;
        }

        private void AddValidEntity(ushort uid)
        {
            // Skips duplicates, since OnSpawn and OnActiveEntityAdd can both report the same
            // entity.
            if (!ValidActiveEntityUIDs.Contains(uid))
            {
                var owner = ClientManager.EByID[OwnerUID];
                var e = ClientManager.EByID[uid];
                var toOwner = default(Vector2);
                toOwner.X = owner.Position2D.X - e.Position2D.X;
                toOwner.Y = owner.Position2D.Y - e.Position2D.Y;
                float d = Math.Max(0, 1 - (toOwner.X * toOwner.X + toOwner.Y * toOwner.Y) * ValidDistanceSquaredReciprocal);
                byte aBlend = (byte)(Tint.A * d);
                ValidActiveEntityUIDs.Add(uid);
                Weights.Add(d);
                // Two lines are drawn, one in each direction. Index 0 flashes on damage sent to a
                // child and index 1 on damage sent to the owner. Both live until they are
                // deactivated.
                Lines.Add(new Line[2] { LineBatch.AddAttachedLine(owner, e, LineWidth, float.MaxValue, new Color(Tint.R, Tint.G, Tint.B, aBlend), LineDataManager.Zap, UShift, UStretch),
                    LineBatch.AddAttachedLine(e, owner, LineWidth, float.MaxValue, new Color(Tint.R, Tint.G, Tint.B, aBlend), LineDataManager.Zap, UShift, UStretch) });
                ToOwner.Add(toOwner);
            }
        }
        private void RemoveValidEntity(int index)
        {
            // All four lists are indexed in parallel, so each removal must touch every one of
            // them.
            ValidActiveEntityUIDs.RemoveAt(index);
            Weights.RemoveAt(index);
            Lines[index][0].Deactivate();
            Lines[index][1].Deactivate();
            Lines.RemoveAt(index);
            ToOwner.RemoveAt(index);
        }

        /// <summary>
        /// Clears all resources used by the Ability.
        /// </summary>
        public override void Dispose()
        {
            EventManager.ModifyDirectDamage -= ModifyDirectDamage;
            EventManager.OnDealDirectDamage -= OnDealDirectDamage;
            EventManager.OnSpawn -= OnSpawn;
            EventManager.OnDeath -= OnDeath;
            EventManager.OnActiveEntityAdd -= OnActiveEntityAdd;
            EventManager.OnEntityRemoved -= OnEntityRemoved;
            base.Dispose();
        }
        /// <summary>
        /// Special case logic for transferring the ability across distribution and removal (ex. vehicle ownership transfers).
        /// </summary>
        /// <param name="originalAbility"></param>
        /// <param name="newOwner"></param>
        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            base.SpecialCaseTransferLogic(originalAbility, newOwner);
            var ability = originalAbility as SpiritLink;
            // The new instance takes the same list objects and does not copy them, so the links
            // and lines carry over.
            ValidActiveEntityUIDs = ability.ValidActiveEntityUIDs;
            Weights = ability.Weights;
            Lines = ability.Lines;
            ToOwner = ability.ToOwner;
            TotalWeight = ability.TotalWeight;
        }

        /// <summary>
        /// Clone information.
        /// </summary>
        /// <returns></returns>
        public override Ability Clone()
        {
            return new SpiritLink(Name, ID, RerouteRatio, ValidDistance);
        }
    }
}
