/*
 * Handles a ship's shield: how it absorbs damage, and the per-direction ripple state used to draw
 * it. Initialize must run before any shield is built or drawn. It reads the length of the shader's
 * HitDirections array to set NumIntervals and builds that many unit directions evenly spaced
 * around the circle. Hits and flashes push strength into the direction slots near the hit through
 * AdjustHitDirection, which also nudges the texture scroll velocity. Each Draw call decays those
 * slots, eases alpha and radius, and renders the sphere mesh only while it is visible and still
 * lit. Equipping applies a collision-radius stat and registers the shield with the ship.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Gameplay.Entities;
using CydeTia.Util;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities.Ships;

namespace CydeTia.Gameplay.Items.Equip.Specialized
{
    public class Shield : Equipment
    {
        /// <summary>
        /// Flash passes DirEaseStiffness to the ease-distance helper. RelativeRippleMagnitude,
        /// Density and the speed and repeat values go to the shader in Draw, with both repeat
        /// values multiplied by Radius there so texture tiling scales with shield size.
        /// RigidityPower scales the first rumble value in DoHitLogic.
        /// </summary>
        public const float DirEaseStiffness = 0.015f;
        public const float AlphaEaseStiffness = 0.0275f;
        public const float Friction = 0.975f;
        public const float RelativeRippleMagnitude = 0.05f;
        public const float Density = 0.3333f;
        public const float ColorSpeed = 3f;
        public const float ColorRepeat = 0.0125f;
        public const float NormalSpeed = 1f;
        public const float NormalRepeat = 0.0125f;
        public const float RigidityPower = 0.5f;

        public static int NumIntervals;
        public static float IntervalsReciprocal;
        /// <summary>
        /// CosInterval is the cosine of the angle between neighbouring directions. A slot counts as
        /// near a hit only when its dot product with the hit direction is greater than this value.
        /// </summary>
        public static float CosInterval;

        public static Model Mesh;
        public static Texture2D ColorMap;
        public static Texture2D NormalMap;
        public static Vector2[] Directions;

        public Entity Owner;
        public Vector3[] HitDirections;
        public Vector2 TextureOffset;
        public Vector2 TextureOffsetVelocity;
        public float Alpha;
        public float CollisionRadiusMultiplier;
        public float Radius;

        public static void Initialize()
        {
            Mesh = PrimitiveManager.ShieldSphere;
            ColorMap = TextureManager.ShieldColorMap;
            NormalMap = TextureManager.ShieldNormalMap;
            EffectManager.Shield.CurrentTechnique = EffectManager.Shield.Techniques["Full"];

            // The slot count is taken from the shader itself, so each shield's HitDirections array
            // is exactly as long as the array that Draw uploads.
            NumIntervals = EffectManager.Shield.Parameters["HitDirections"].Elements.Count;
            IntervalsReciprocal = 1f / (NumIntervals);
            float interval = MathHelper.TwoPi * IntervalsReciprocal;
            CosInterval = (float)Math.Cos(interval);
            Directions = new Vector2[NumIntervals];
            Vector2 direction = Vector2.UnitX;
            // Slot i is +X rotated by i steps of 2π/NumIntervals. With 4 elements, for example,
            // the slots are a quarter turn apart.
            for (int i = 0; i < Directions.Length; i++)
            {
                Directions[i] = direction;
                direction = MathUtil.RotateVector2(direction, interval);
            }
        }

        public Shield(string name, EquipType equipSlot, float potency, byte size, Ability ability, float shieldMax, float shieldRegen, float collisionRadiusMultiplier, params StatModifier[] statModifiers)
            : base(name, equipSlot, potency, size, ability, true, 
                new StatModifier[] {
                    new StatModifier(StatType.Shield, SubStatType.Max, shieldMax),
                    new StatModifier(StatType.Shield, SubStatType.Regen, shieldRegen)
                }.Concat(statModifiers).ToArray()
            )
        {
            // The value is stored as an offset from 1, so an input of 1.2 is kept as 0.2; this
            // offset is what DoEquipLogic applies as a stat modifier.
            this.CollisionRadiusMultiplier = collisionRadiusMultiplier - 1f;

            RemoveZeroStatMods();
        }

        private Shield(string name, EquipType equipSlot, float potency, byte size, Ability ability, List<StatModifier> statModifiers, float value, ushort id, float collisionRadiusMultiplier)
            : base(name, equipSlot, potency, size, ability, statModifiers, true, value, id)
        {
            this.TextureOffsetVelocity = Vector2.Zero;
            this.TextureOffset = Vector2.Zero;

            // HitDirections is allocated here, in the constructor Clone uses, with one slot per
            // shader interval; the public constructor leaves it unallocated.
            this.HitDirections = new Vector3[NumIntervals];
            this.CollisionRadiusMultiplier = collisionRadiusMultiplier;
        }

        public void Draw()
        {
            // Calculate fadeout noise amount twidling.
            float intensity = 0f;
            Vector3 hitDirection = new Vector3();
            // Each slot shrinks by the fraction ShieldDirTS per call. The intensity sum uses the
            // squared magnitudes from before this decay, and the Y component is never written by
            // this class.
            for (int i = 0; i < HitDirections.Length; i++)
            {
                hitDirection = HitDirections[i];
                HitDirections[i].X -= hitDirection.X * ClientManager.ShieldDirTS;
                HitDirections[i].Z -= hitDirection.Z * ClientManager.ShieldDirTS;
                //magnitude
                intensity += hitDirection.X * hitDirection.X + hitDirection.Z * hitDirection.Z;
            }

            // Alpha eases toward the fourth root of the shield's current ratio, so a ratio of
            // 0.0625 gives a target of 0.5. Multiplying intensity by Alpha means an empty shield
            // draws nothing.
            Alpha += ((float)Math.Pow(Owner.Statistics.Shield.CurrentRatio, 0.25) - Alpha) * ClientManager.ShieldAlphaTS;
            intensity *= Alpha;
            
            //Update texture offset velocity and position.
            TextureOffsetVelocity.X *= ClientManager.ShieldFrictionTS;
            TextureOffsetVelocity.Y *= ClientManager.ShieldFrictionTS;
            // Friction is applied to the velocity first, then the offset moves by the damped
            // velocity scaled by the frame's time-smooth multiplier.
            TextureOffset.X += TextureOffsetVelocity.X * ClientManager.TimeSmoothMultiplier;
            TextureOffset.Y += TextureOffsetVelocity.Y * ClientManager.TimeSmoothMultiplier;

            // Ease sphere radius on client side.
            MathUtil.Ease(ref Radius, Math.Max(Owner.BoundingSphere.Radius, Owner.CollisionSphere.Radius), ClientManager.EntityCorrectionEaseTS);
            // Radius eases toward the larger of the owner's bounding and collision radii. Culling
            // uses the bounding-sphere center, while the shader's Position is the collision-sphere
            // center.
            BoundingSphere sphere = new BoundingSphere(Owner.BoundingSphere.Center, Radius);

            // Drawing is skipped when the sphere is fully outside the camera frustum, or when the
            // faded, alpha-weighted hit energy is below 1e-5, so a shield with no recent hits is
            // not drawn.
            if (CameraManager.ActiveCamera.Frustum.Contains(sphere) != ContainmentType.Disjoint &&
                intensity > 0.00001f)
            {
                //Set vertex and index buffers
                ClientManager.Device.SetVertexBuffer(Mesh.Meshes[0].MeshParts[0].VertexBuffer);
                // Only the first part of the first mesh in the sphere model is bound and drawn.
                ClientManager.Device.Indices = Mesh.Meshes[0].MeshParts[0].IndexBuffer;

                //set effect parameters
                EffectManager.Shield.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
                EffectManager.Shield.Parameters["CameraPosition"].SetValue(CameraManager.ActiveCamera.Position);
                EffectManager.Shield.Parameters["Position"].SetValue(Owner.CollisionSphere.Center);
                EffectManager.Shield.Parameters["Radius"].SetValue(Radius);
                EffectManager.Shield.Parameters["RelativeRippleMagnitude"].SetValue(Shield.RelativeRippleMagnitude);
                EffectManager.Shield.Parameters["Tint"].SetValue(Owner.Faction.BrightTint.ToVector3());
                EffectManager.Shield.Parameters["Alpha"].SetValue(Alpha);
                EffectManager.Shield.Parameters["Density"].SetValue(Shield.Density);
                EffectManager.Shield.Parameters["HitDirections"].SetValue(HitDirections);
                EffectManager.Shield.Parameters["TextureOffset"].SetValue(TextureOffset);
                EffectManager.Shield.Parameters["ColorSpeed"].SetValue(ColorSpeed);
                EffectManager.Shield.Parameters["ColorRepeat"].SetValue(ColorRepeat * Radius);
                EffectManager.Shield.Parameters["NormalSpeed"].SetValue(NormalSpeed);
                EffectManager.Shield.Parameters["NormalRepeat"].SetValue(NormalRepeat * Radius);
                EffectManager.Shield.Parameters["ColorMap"].SetValue(ColorMap);
                EffectManager.Shield.Parameters["NormalMap"].SetValue(NormalMap);

                //apply effect technique
                EffectManager.Shield.CurrentTechnique.Passes[0].Apply();
                // Pass 0 of the technique set in Initialize must be applied before the draw call
                // so the parameters above take effect.
                ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, Mesh.Meshes[0].MeshParts[0].NumVertices, 0, Mesh.Meshes[0].MeshParts[0].PrimitiveCount);
            }
        }

        /// <summary>
        /// Used only for events drawn on a different thread than the update thread.
        /// Also used for adding rumble and audio.
        /// </summary>
        public float DealDamage(float damage, Vector2 hitDirection, bool playAudio = true)
        {
            // A zero hit vector carries no direction, so (0,1,0) is used instead; its nonzero Y
            // makes DoHitLogic spread the hit over all slots.
            if (hitDirection.X != 0f || hitDirection.Y != 0f)
            {
                return DoHitLogic(damage, new Vector3(hitDirection.X, 0, hitDirection.Y), playAudio);
            }
            else
            {
                return DoHitLogic(damage, new Vector3(0, 1, 0), playAudio);
            }
        }

        public float DoHitLogic(float damage, Vector3 hitDirection, bool playAudio = true)
        {
            float realDamage;

            // Only the local owner subtracts from its own shield. Any overflow becomes realDamage
            // and the shield is clamped at zero: with 30 shield and 50 damage, the shield goes to
            // -20, so realDamage is 20 and the shield is set to 0. A non-local owner only
            // estimates the overflow and leaves its shield value unchanged.
            if (Owner.IsLocal == 1)
            {
                Owner.Statistics.Shield.Current -= damage;
                if (Owner.Statistics.Shield.Current < 0)
                {
                    realDamage = -Owner.Statistics.Shield.Current;
                    Owner.Statistics.Shield.Current = 0;
                }
                else
                {
                    realDamage = 0;
                }
            }
            else
            {
                realDamage = MathHelper.Max(0.0f, damage - Owner.Statistics.Shield.Current);
            }

            if (realDamage > 0f)
            {
                Owner.DoShieldPenetrationLogic(realDamage);
            }

            // Intensity is the cube root of damage relative to the shield's absolute maximum;
            // damage equal to one eighth of that maximum gives about 0.5.
            float intensity = (float)Math.Pow(damage * Owner.Statistics.Shield.AbsoluteMaxReciprocal, 0.333);

            float intensityValue = intensity;
            // A directional hit compares the hit's X and Z against each slot's X and Y. For
            // example, with 8 slots (45° apart, CosInterval ≈ 0.707), a hit at 20° reaches slot 0
            // (dot ≈ 0.94) and slot 1 (dot ≈ 0.91), but not slot 7 (dot ≈ 0.42).
            if (hitDirection.Y == 0)
            {
                foreach (Vector2 direction in Directions)
                {
                    float dotProduct = direction.X * hitDirection.X + direction.Y * hitDirection.Z;
                    if (dotProduct > CosInterval)
                    {
                        AdjustHitDirection(Array.IndexOf(Directions, direction),
                            MathUtil.Transform(dotProduct, CosInterval, 1f, 0f, 1f) * intensityValue);
                    }
                }
            }
            else
            {
                // A non-directional hit shares its intensity evenly, so with 8 slots each slot
                // gets one eighth. Rumble below still uses the undivided intensity.
                intensityValue *= IntervalsReciprocal;
                for (int i = 0; i < Directions.Length; i++)
                {
                    AdjustHitDirection(i, intensityValue);
                }
            }

            if (playAudio)
            {
                AudioManager.PlaySound3D(SBType.Shot, "shieldHit", ref Owner.DisplayState.Position, 1f);
            }
            Owner.AddRumblePacket(intensity * RigidityPower, 0f, intensity, 0f, 0f, 0);

            // The return value is the damage that got past the shield, and 0 when the shield
            // absorbed all of it.
            return realDamage;
        }

        private void AdjustHitDirection(int index, float amount)
        {
            Vector3 hitDirection = HitDirections[index];
            Vector2 direction = Directions[index];

            // Growth is softened past magnitude 1. When current plus amount exceeds 1, the slot's
            // new magnitude becomes the square root of that sum. For example, 0.8 plus 0.6 gives
            // 1.4, so amount becomes √1.4 − 0.8 ≈ 0.383 and the new magnitude is about 1.183.
            // Adding along the slot's own direction keeps this exact, because every write to a
            // slot is either along its direction or a uniform scaling by the decay in Draw.
            float currentMagnitude = (float)Math.Sqrt(hitDirection.X * hitDirection.X + hitDirection.Z * hitDirection.Z);
            float newMagnitude = currentMagnitude + amount;

            if (newMagnitude > 1)
            {
                amount = (float)Math.Pow(newMagnitude, 0.5) - currentMagnitude;
            }

            HitDirections[index].X += direction.X * amount;
            HitDirections[index].Z += direction.Y * amount;

            // One percent of the amount, after any softening, is added to the texture scroll
            // velocity in the slot's direction.
            amount *= 0.01f;
            TextureOffsetVelocity.X += direction.X * amount;
            TextureOffsetVelocity.Y += direction.Y * amount;
        }

        public void Flash(float flashDuration)
        {
            // The ease helper turns DirEaseStiffness and the flash duration into a strength that
            // is added to every slot. A flash deals no damage and plays no sound or rumble.
            float amount = MathUtil.CalculateDistanceForEaseToCompleteInGivenTime(
                Shield.DirEaseStiffness,
                flashDuration,
                1f
            );

            for (int i = 0; i < Directions.Length; i++)
            {
                AdjustHitDirection(i, amount);
            }
        }

        public void Flash(float flashDuration, Vector2 direction)
        {
            float amount = MathUtil.CalculateDistanceForEaseToCompleteInGivenTime(
                Shield.DirEaseStiffness,
                flashDuration,
                1f
            );

            foreach (Vector2 d2 in Directions)
            {
                float dotProduct = d2.X * direction.X + d2.Y * direction.Y;
                // A directional flash uses the same nearness test as a directional hit, comparing
                // each slot with the given 2D direction.
                if (dotProduct > CosInterval)
                {
                    AdjustHitDirection(Array.IndexOf(Directions, d2), MathUtil.Transform(dotProduct, CosInterval, 1f, 0f, 1f) * amount);
                }
            }
        }

        public void Reset()
        {
            for (int i = 0; i < HitDirections.Length; i++)
            {
                HitDirections[i] = Vector3.Zero;
            }
            // Radius restarts at the bounding radius; Draw then eases it toward the larger of the
            // bounding and collision radii.
            Radius = Owner.BoundingSphere.Radius;
            Alpha = 1f;
            TextureOffsetVelocity = Vector2.Zero;
            TextureOffset = Vector2.Zero;
        }

        public override void DoEquipLogic(Ship ship)
        {
            base.DoEquipLogic(ship);
            // The base equip logic runs first. The stored offset is then applied as a Max modifier
            // to collision radius, and the ship is given this shield. DoUnequipLogic undoes the
            // same modifier value.
            new StatModifier(StatType.CollisionRadiusMultiplier, SubStatType.Max, CollisionRadiusMultiplier).Apply(ship.Statistics);
            ship.EquipShield(this);
        }

        public override void DoUnequipLogic(Ship ship)
        {
            base.DoUnequipLogic(ship);
            new StatModifier(StatType.CollisionRadiusMultiplier, SubStatType.Max, CollisionRadiusMultiplier).Undo(ship.Statistics);
            ship.Shield = null;
        }

        public Shield Clone()
        {
            // The stored CollisionRadiusMultiplier is already an offset, and the private
            // constructor keeps it unchanged, so a clone applies the same modifier as its source.
            return new Shield(this.Name, this.EquipSlot, this.Potency, this.Size, this.Ability, this.StatModifiers, this.Value, this.ID, CollisionRadiusMultiplier);
        }
    }
}
