/*
 * Builds the player-facing text for every ability the static AbilityManager holds.
 * SetAbilityDescriptions visits each ability field once, grouped by category, and gives it a
 * Description delegate and usually a FlavorText string. FlavorText is a fixed string. Each
 * Description reads, when called, current values from its own ability, from a related ability,
 * from a ModifiedAbility cast through the Proj, Lsr, Fld and Move aliases, or from shared
 * AbilityManager, BuffManager, EquipmentManager, HullManager and RostrumManager values. Every
 * ability field must already hold an object when the method runs, because each assignment
 * dereferences it.
 */
#region Using Directives

using System;
using CydeTia.Gameplay.Abilities.ConeAbilities;
using CydeTia.Gameplay.Abilities.ArchetypeAbilities;
using CydeTia.Gameplay.Abilities.MovementAbilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Util;
using Proj = CydeTia.Gameplay.Abilities.ProjectileAbilities;
using Lsr = CydeTia.Gameplay.Abilities.LaserAbilities;
using Fld = CydeTia.Gameplay.Abilities.FieldAbilities;
using Move = CydeTia.Gameplay.Abilities.MovementAbilities;

#endregion

namespace CydeTia.Gameplay.Abilities
{
    public static partial class AbilityManager
    {
		#region Static Methods

        /// <summary>
        /// Assigns every ability's Description delegate and, for most, its FlavorText. Each
        /// Description is a delegate, not a stored string, so its text is built each time it is
        /// called and always shows the stat values at that moment. Any later change to damage,
        /// range, lifetime or cooldown therefore shows up without running this method again. The
        /// "|" character in every string is the line-break marker the text renderer expects.
        /// </summary>
        private static void SetAbilityDescriptions()
		{
            
            #region Normal

			//P_DumbMine
			P_DumbMine.Description = delegate
            {
                // Numbers are concatenated with their default ToString, so a float stat such as a
                // lifetime of 2.5 prints as "2.5" and a whole value prints with no decimals.
                return "Deploy a mine that deals " + P_DumbMine.ProjectileDamage + " damage on contact.|" + P_DumbMine.LifetimeOfProjectile + " second lifespan.";
            };
			// FlavorText is a plain string stored once, so it only changes if something assigns it
			// again. Abilities given no FlavorText here, such as P_GhostRocket, keep whatever
			// value they had before this method ran.
			P_DumbMine.FlavorText = "The fruits of Centria's explosives recycling program.";

            //P_StealthMine
            P_StealthMine.Description = delegate
            {
                // A fractional stat is formatted with the current culture's decimal separator. A
                // lifespan of 2.5 can therefore show as 2,5 on a machine set to a comma locale.
                return "Deploy a mine with a cloaking device that deals " + P_StealthMine.ProjectileDamage + " damage on contact.|" + P_StealthMine.LifetimeOfProjectile + " second lifespan.";
            };
            // This FlavorText has no | marker, so the whole story is a single paragraph.
            P_StealthMine.FlavorText = "One of the few weapons ever developed on Eidola. Their illusory projectors were initially used to replace them with images of something more aesthetically appealing, like a shrub, a flowerbed, or lazy cat. They were a great way to keep nosy neighbors out of your yard, but a few Eidolan children were de-atomized trying to pet a cat, and their use was subsequently outlawed on the planet. Crafty runners have converted their projectors into cloaking devices since then, which has led to some perfectly legitimate adult disintegrations.";

            //P_NX180
            P_NX180.Description = delegate
            {
                // The rocket flies forward for Delay seconds and backward for the rest of its
                // lifetime. For example, LifetimeOfProjectile 3 with Delay 1 prints "1 seconds"
                // forward and "2 seconds" backward. If Delay is greater than the lifetime, the
                // backward time prints as a negative number.
                return "Fire a rocket that deals " + P_NX180.ProjectileDamage + " damage.|" + "Travels forward for " + P_NX180.Delay +
                    " seconds before turning around and flying straight backward for " + (P_NX180.LifetimeOfProjectile - P_NX180.Delay) + " seconds.";
            };
            // The FlavorText comes after its Description in each block. They are separate members,
            // so the order of the two assignments has no effect on either text.
            P_NX180.FlavorText = "The NX180's bizarre flight path has made it a favorite amongst space racers and acutely dyslexic individuals.";

            //P_Swarmers
            P_Swarmers.Description = delegate
            {
                // NumMissles is read with its spelling as written and printed as stored. With 5
                // missiles at 30 damage, the line reads Fire 5 guided missiles at target, dealing
                // 30 damage each.
                return "Fire " + P_Swarmers.NumMissles + " guided missiles at target, dealing " + P_Swarmers.ProjectileDamage + " damage each.";
            };
            P_Swarmers.FlavorText = "This used to be the Messier-Five Swarm, until a Skwell jokingly asked a Centrian pilot why he was firing five missiles at once.  Why not six?  Since then, a Skwellachi law has made it illegal to question a Centrian about the number of his missiles, rockets, or mines he fires.  The penalty is quarter-liquefaction, a poignant deterrent that has retarded the advent of the Messier-Seven Swarm.";
            
            //P_Longbow
            P_Longbow.Description = delegate
            {
                // The range is rounded to the nearest multiple of 5 for display only. For example,
                // a MaxDistanceOfProjectile of 1247 would show as 1245. The projectile's real
                // range is not changed.
                return "Fire a rocket that deals " + P_Longbow.ProjectileDamage + " damage with a range of " + MathUtil.RoundToNearestMultipleOf(P_Longbow.MaxDistanceOfProjectile, 5) + " meters.";
            };
            // The escaped quotes put literal quote marks around the word womprats in the shown
            // text.
            P_Longbow.FlavorText = "A perfect choice for bull's eyeing \"womprats\" or any other creature that the brain-baking suns of a desert world make you hallucinate.";

            //P_GhostRocket
            P_GhostRocket.Description = delegate
            {
                // The range uses the same step-5 rounding as P_Longbow. Everything after the range
                // is fixed wording, and this ability gets no FlavorText in this method.
                return "Fire a rocket that deals " + P_GhostRocket.ProjectileDamage + " damage with a range of " + MathUtil.RoundToNearestMultipleOf(P_GhostRocket.MaxDistanceOfProjectile, 5) + " meters. Ghost Rockets are dimensionally phased making them immune to physical forces that would obstruct them.";
            };

            //P_ASPRocket
            P_ASPRocket.Description = delegate
            {
                // The damage range is computed here as base damage up to twice the base. For
                // example, a ProjectileDamage of 40 prints "from 40 to 80". If the growth rule in
                // the projectile changes, this factor of 2 has to change with it.
                return "Fire a stealth rocket with a base range of " + MathUtil.RoundToNearestMultipleOf(P_ASPRocket.MaxDistanceOfProjectile, 5) + " meters.|This warhead deals from " + P_ASPRocket.ProjectileDamage + " to " + (2 * P_ASPRocket.ProjectileDamage) + " points of damage based on its lifespan; the longer it has lived, the more damage it will deal.";
            };
            // The escaped quotes keep the acronym's expansion in quote marks inside the single
            // string literal.
            P_ASPRocket.FlavorText = "The Asp Rocket strikes like a snake, but it isn't named after one. Its name is actually an acronym, which stands for \"A Stealth Projectile,\" making it a forerunner in the competition for the universe's most creatively named weapon.";

            //P_StealthBomb
            P_StealthBomb.Description = delegate
            {
                // Uses the same base-to-double damage range as P_ASPRocket. The impact radius is
                // printed without rounding.
                return "Fire a large, slow-moving stealth projectile with a base range of " + MathUtil.RoundToNearestMultipleOf(P_StealthBomb.MaxDistanceOfProjectile, 5) + " meters.|This warhead deals from " + P_StealthBomb.ProjectileDamage + " to " + (2 * P_StealthBomb.ProjectileDamage) + " points of damage in an area of " + (P_StealthBomb.ProjectileImpactRadius) + " meters based on its lifespan; the longer it has lived, the more damage it will deal.";
            };
            // Two literals are joined with +, and the second begins with |, so the renderer starts
            // the second paragraph on a new line. Both pieces are literals, so C# joins them into
            // one constant string.
            P_StealthBomb.FlavorText = "It took humanity hundreds of years to perfect the merger between mind and machine, yielding the Path known as Dicots. They are said to be a race of two minds and two times. To their natural brain, time is just as ephemeral as to the rest of the Paths, but their quantum mind can think at such a speed that their lives seem almost eternal. And it was for many of these eternities that the Dicots presided over the Solar System from their capitol on Mars." +
                        "|They've since relocated to the planet of Geysemar, just a few galaxies away from The Milky Way, but their charge has become no less important. While their quantum minds compute complex algorithms of fractal astronomy, their biological brains are left to tasks of creativity, such as naming this weapon. After decades of concerted effort, they've decided on \"Shadowract Bomb\"... \"Shadowract.\"";

            //P_AnathemosRelic
            P_AnathemosRelic.Description = delegate
            {
                return "Fire a large rocket that deals " + P_AnathemosRelic.ProjectileDamage + " damage with a range of " + MathUtil.RoundToNearestMultipleOf(P_AnathemosRelic.MaxDistanceOfProjectile, 5) + " meters.";
            };
            // The second literal begins with ||, two breaks in a row, so the closing sentence sits
            // after an empty line.
            P_AnathemosRelic.FlavorText = "Millennia ago, The Soheren Pyramid defeated The Anathemos Pyramid during The Veridian Schism. It is the bloodiest conflict in the long history of the Sophian people, and although it happened so long ago, some of the schematics for the weapons used then are still being fed into plex reconstitutors today -- a tribute to their brutal effectiveness." +
                        "||Not all of these are gonna be funny, people.";

            //P_SuperSineShot
            P_SuperSineShot.Description = delegate
            {
                // The damage is read from ModifiedAbility, not from P_SuperSineShot itself. The
                // "as" cast gives null if ModifiedAbility is not a Proj.ProjectileAbility, and the
                // member access would then throw when the description is shown. The orb counts 2
                // and 8 are fixed in the text and do not come from the ability.
                return "Depending on charge, fire 2 to 8 orbs of energy that follow sine wave patterns of increasing amplitude." +
                    "|Each orb deals " + ((P_SuperSineShot.ModifiedAbility as Proj.ProjectileAbility).ProjectileDamage) + " damage.";
            };
            // The escaped quotes set off the word sine inside the joke.
            P_SuperSineShot.FlavorText = "If verbal communication fails, try \"sine\" language.";

            //P_PlasmaTrail
            P_PlasmaTrail.Description = delegate
            {
                // Duration is the trail's active time and ProjectileDamage is the damage per
                // cluster. Both come straight from P_PlasmaTrail with no rounding, so a Duration
                // of 3 prints as 3 seconds.
                return "Exhaust heat to leave a trail of plasma in your wake for the next " + P_PlasmaTrail.Duration + " seconds." +
                    "|Each plasma cluster deals " + P_PlasmaTrail.ProjectileDamage + " damage.";
            };
            // FlavorText for P_PlasmaTrail, stored as a plain string.
            P_PlasmaTrail.FlavorText = "And you didn't even need to hit 88 miles per hour...";

            //P_SentinelMine
            P_SentinelMine.Description = delegate
            {
                // The detection radius MaxDistanceOfProjectile is printed unrounded here, unlike
                // the rocket ranges that use a step of 5. P_StealthSentinels later reads this
                // ability's lifetime and damage, so retuning P_SentinelMine changes that text too.
                return "Deploy a mine that deals " + P_SentinelMine.ProjectileDamage + " on contact." +
                    "|Accelerates towards the first enemy that damages you within " + P_SentinelMine.MaxDistanceOfProjectile + " meters of the mine." +
                    "|" + P_SentinelMine.LifetimeOfProjectile + " second lifespan.";
            };
            P_SentinelMine.FlavorText = "I forgive you, but my mines don't.";

            //P_Boomerang
            P_Boomerang.Description = delegate
            {
                // Fixed text only. The charge-based launch distance is described in words and no
                // stat is read, so retuning P_Boomerang leaves this description unchanged.
                return "Launch a projectile that returns to you, damaging enemies in its path." +
                    "|The longer you hold the charge, the further it will be launched.";
            };
            P_Boomerang.FlavorText = "Presumably, a larger version of The Little Bangerang, which in fact does not exist.";

            //P_RemoteMine
            P_RemoteMine.Description = delegate
            {
                // The impact radius comes before the damage, and neither is rounded. A radius of
                // 150 and a damage of 80 print exactly as 150 and 80.
                return "Deploy a mine that creates an explosion with a " + P_RemoteMine.ProjectileImpactRadius + " meter area of effect, dealing " + P_RemoteMine.ProjectileDamage + " damage on contact." +
                    "|Retriggering the ability will detonate the mine.";
            };
            P_RemoteMine.FlavorText = "The Duosol engineers that developed this weapon miscalculated a typical runner's restraint in the face of a red button.  After many of these charges were detonated while still resting in a cargo bay, a new design was released, featuring a smaller and far grayer button.";

            //P_PlasmaDisc
            P_PlasmaDisc.Description = delegate
            {
                // Rounding to a multiple of 1 shows whole seconds only. For example, a lifetime of
                // 7.6 shows as 8.
                return "Deploy a disc that rotates around your vessel for " + MathUtil.RoundToNearestMultipleOf(P_PlasmaDisc.LifetimeOfProjectile, 1) + " seconds, dealing damage to enemies upon contact." +
                    "|This projectile orbits your vessel " + (P_PlasmaDisc.CyclesPerSecond) + " time(s) every second.";
            };
            // FlavorText for P_PlasmaDisc, a single sentence with no break marker.
            P_PlasmaDisc.FlavorText = "The only thing more off-putting than a Centrian belch.";

            //P_WebRocket
            P_WebRocket.Description = delegate
            {
                // The radius and the range both use the step-5 rounding, while the damage is
                // printed as stored. The four sentences are separated by three | markers, so each
                // starts on its own line.
                return "Fire a rocket that creates an explosion with an area of effect of " + MathUtil.RoundToNearestMultipleOf(P_WebRocket.ProjectileImpactRadius, 5) +
                    " meters, snaring and grappling all targets within its range to one another." +
                    "|This weapon will detonate when it collides with an enemy or reaches its maximum range of " + MathUtil.RoundToNearestMultipleOf(P_WebRocket.MaxDistanceOfProjectile, 5) + " meters." +
                    "|Retriggering this ability while a rocket is in flight will detonate the warhead." +
                    "|Deals " + P_WebRocket.ProjectileDamage + " damage to all enemies in detonation radius.";
            };
            P_WebRocket.FlavorText = "A great way out of a sticky situation for those who value puns.";

            //P_TriShot
            P_TriShot.Description = delegate
            {
                // The count of three projectiles is written into the sentence and is not read from
                // P_TriShot. Only ProjectileDamage is live, and D_TriShotTurret reuses that same
                // damage figure.
                return "Fires three projectiles in a cone, dealing " + P_TriShot.ProjectileDamage + " damage each.";
            };
            P_TriShot.FlavorText = "A classic solution to bad aim.";

            //P_Sparks
            P_Sparks.Description = delegate
            {
                // The particle counts 3 and 9 are fixed in the text. Damage and lifespan come from
                // ModifiedAbility, which must be a Proj.ProjectileAbility for the cast to give a
                // value.
                return "Depending on charge, release from 3 to 9 particles that come to a stop in an arc in front of you." +
                    "|Each particle deals " + ((P_Sparks.ModifiedAbility as Proj.ProjectileAbility).ProjectileDamage) +
                    " damage and has a lifespan of " + ((P_Sparks.ModifiedAbility as Proj.ProjectileAbility).LifetimeOfProjectile) + " seconds.";
            };
            P_Sparks.FlavorText = "Sparks' might doesn't come from magic, it comes from billions of nanobots vigorously rubbing picoscopic balloons together.";

            //P_PounceMine
            P_PounceMine.Description = delegate
            {
                // SnareDuration and LifetimeOfProjectile both come from P_PounceMine. The ||
                // before the lifespan leaves an empty line between the effect sentence and the
                // lifespan.
                return "Deploy a mine that accelerates at the first enemy it detects within range, dealing " + P_PounceMine.ProjectileDamage + " damage and slowing the target for " + P_PounceMine.SnareDuration + " seconds upon impact." +
                    "||" + P_PounceMine.LifetimeOfProjectile + " second lifespan.";
            };
            P_PounceMine.FlavorText = "The Big Smoke Stackeries of Centrias churn out snakes of smog, removing the need for cigarettes altogether and raining down as whiskey at night. These guided mines temporarily encase a ship in such an atmosphere. The big label in the back warns about the second-hand smoke dangers associated with handling this weapon, but it's not uncommon for a Centrian to crack one of these bad boys at a party.";

            //P_GeminiSeekers
            P_GeminiSeekers.Description = delegate
            {
                // The cap of four missiles is fixed in the text and is not read from the ability.
                return "Fire up to four guided missiles at a target, one per Gemini Beacon." +
                    "|Consumes Gemini Beacons on launch." +
                    "|Each warhead deals " + P_GeminiSeekers.ProjectileDamage + " damage.";
            };
            // The escaped quotes mark the quoted word spooky inside the FlavorText.
            P_GeminiSeekers.FlavorText = "If Einstein thought quantum entanglement was \"spooky\" back in the 1900s, he'd probably fill his pants when he heard that now it guides a salvo of rockets to your goose.";

            //P_SmartRocket
            P_SmartRocket.Description = delegate
            {
                // Only the damage is live. The cost of one beacon and the note about unguided
                // flight are fixed, and the two sentences are joined by a space rather than |, so
                // they share a line.
                return "Consume one Gemini Beacon on a target to fire a guided rocket that deals " + P_SmartRocket.ProjectileDamage + " damage and plants a Gemini Beacon." +
                    " Rocket is not guided if no beacons within range and line of sight.";
            };
            P_SmartRocket.FlavorText = "An oldie-but-goldie...";

            //P_MissileSalvo
            P_MissleSalvo.Description = delegate
            {
                // The member names are spelled "Missle" here, and both P_MissleSalvo and
                // MisslesPerSalvo are used exactly as written.
                return "Fire " + P_MissleSalvo.MisslesPerSalvo + " rockets in quick succession, dealing " + P_MissleSalvo.ProjectileDamage +
                    " damage each with a range of " + MathUtil.RoundToNearestMultipleOf(P_MissleSalvo.MaxDistanceOfProjectile, 5) + " meters.";
            };
            P_MissleSalvo.FlavorText = "Many Centrians lost their lives playing Russian Roulette with this weapon. Lesson learned: just because it has multiple chambers, doesn't mean you should point it at your head.";

            //P_XBeamEmitter
            P_XBeamEmitter.Description = delegate
            {
                // Uses the same whole-second rounding as P_PlasmaDisc. No damage figure is read
                // for the spinning beams, so the damage is described only in words.
                return "Deploy a stationary, spinning cross-beam emitter with a lifespan of " + MathUtil.RoundToNearestMultipleOf(P_XBeamEmitter.LifetimeOfProjectile, 1) + " seconds.|The beams deal damage to any enemy caught in their path as they spin.";
            };
            P_XBeamEmitter.FlavorText = "A Valoraphim explorer was inspired to create this weapon after one of his journeys. He observed a preindustrial, but exceedingly well-irrigated planet, in which a large reptilian ruler thwarted several mustachioed invaders from penetrating his castle with crude, fiery forms of this device.";

            //P_TriBeamShot
            P_TriBeamShot.Description = delegate
            {
                // Same form as P_XBeamEmitter, but with a | between the two sentences, so the
                // damage sentence starts its own line.
                return "Deploy a slow-moving, fast-spinning three-beam emitter with a lifespan of " + MathUtil.RoundToNearestMultipleOf(P_TriBeamShot.LifetimeOfProjectile, 1) + " seconds." +
                    "|The beams deal damage to any enemy caught in their path as they spin.";
            };
            P_TriBeamShot.FlavorText = "A rare triumph of Mohmish engineering. Although most would claim that this weapon is largely based in the Valoraphim's Cross-Beam Emitter, its Mohmish \"inventor\" claims the inspiration came solely from Mee'Krab, Goddess of salt and serendipity. Since the CIR commissioned this weapon, his whiskers have been growing like willowy reeds.";

            //P_EnergyBarrier
            P_EnergyBarrier.Description = delegate
            {
                // Range is doubled because the text describes the full beam length. This implies
                // Range is measured from the centre to each end. For example, a Range of 150 shows
                // as 300 meters.
                return "Deploy a beam, " + MathUtil.RoundToNearestMultipleOf(P_EnergyBarrier.Range * 2, 5) + " meters in length, that acts as a barrier against enemy projectiles and lasers.";
            };
            P_EnergyBarrier.FlavorText = "Passing through a High-Frequency Barrier doesn't affect hulls, but its shrill ring will make you wish you had a Valorph's ear-sphincters.";

            //P_HeatSeeker
            P_HeatSeeker.Description = delegate
            {
                // Only ProjectileDamage is read. The choice of the hottest target is described in
                // words and is not tied to any field shown here.
                return "Fire a rocket that tracks the target with the highest heat it detects in the area, dealing " + P_HeatSeeker.ProjectileDamage + " damage.";
            };
            P_HeatSeeker.FlavorText = "My rocket thinks you're hot.";

            //P_Comet
            P_Comet.Description = delegate
            {
                // Both distances are derived as lifetime × factor × max speed. For example,
                // lifetime 2 and speed 10 give 2×30×10 = 600 meters ahead and 2×2×10 = 40 meters
                // of travel, each rounded to a multiple of 5. The factors 30 and 2 sit only in
                // this text, so they must change if the comet's spawn rule changes.
                return "Summon a comet " + MathUtil.RoundToNearestMultipleOf(P_Comet.LifetimeOfProjectile * 30f * P_Comet.MaxSpeedOfProjectile, 5) + " meters ahead of you to streak across the battlefield, damaging enemies and destroying projectiles in its path for " + MathUtil.RoundToNearestMultipleOf(P_Comet.LifetimeOfProjectile * 2.0f * P_Comet.MaxSpeedOfProjectile,5) + " meters." +
                    "|The comet has been fitted with a gravector to enhance its gravity well.";
            };
            P_Comet.FlavorText = "Gravity is the instinct of the universe, and the only impulse that drives this loyal pet.";
            
            #endregion

            #region Math

            //P_PlasmaLauncher
            P_PlasmaLauncher.Description = delegate
            {
                // Even fixed text is assigned as a delegate, because Description holds a delegate.
                // Each call returns the same literal, so retuning P_PlasmaLauncher never changes
                // it.
                return "Fire a continuous stream of plasma ahead of you, damaging and heating enemies.";
            };
            P_PlasmaLauncher.FlavorText = "Fire, in space? Don't be absurd. This is plasma, friend, hot as star hair!";

            //P_ConvergingShot
            P_ConvergingShot.Description = delegate
            {
                // Damage runs from half to double the ModifiedAbility damage, rounded to whole
                // numbers. For example, a base of 45 prints "from 23 to 90", assuming MathUtil
                // rounds 22.5 up.
                return "Fire two particles that arc out in front of you, forming a circle." +
                    "|Depending on charge, each particle deals from " + (MathUtil.RoundToNearestMultipleOf(0.5f * (P_ConvergingShot.ModifiedAbility as Proj.ProjectileAbility).ProjectileDamage, 1)) + " to " + MathUtil.RoundToNearestMultipleOf(((P_ConvergingShot.ModifiedAbility as Proj.ProjectileAbility).ProjectileDamage * 2.0f), 1) +
                    " damage in a radius of " + (P_ConvergingShot.ModifiedAbility as Proj.ProjectileAbility).ProjectileImpactRadius + " meters on impact." +
                    "|The longer the charge is held, the bigger that the arc in which the particles travel will become.";
            };
            P_ConvergingShot.FlavorText = "More mega than a super collider.";

            //P_VaultFlail
            P_VaultFlail.Description = delegate
            {
                // AttachDuration is the towing time. The impact damage depends on mass and
                // collision speed worked out elsewhere, so no damage number appears in this text.
                return "Tow a giant duril vault behind you for " + P_VaultFlail.AttachDuration + " seconds." +
                        "|The Vault damages and pushes enemies and destroys hostile projectiles on contact." +
                        "|The damage dealt by an impact depends on the target's mass and the speed of the collision.";
            };
            P_VaultFlail.FlavorText = "Your big heist proved fruitless when you discovered that the safe was coated in a micro-film of tamed duril, also known as sage silver. The wealth of an entire Ring is trapped inside, but nothing short of an anchor round can bust it open, and that would certainly destroy the loot along with it. Rather than letting it become an immeasurably expensive waste of space, you've decided to swing it around as an indestructible weapon.";

            //P_PlasmaWave
            P_PlasmaWave.Description = delegate
            {
                // No stat is read, so retuning P_PlasmaWave never changes this description.
                return "Fire a wave of plasma in an arc in front of you, dealing damage to enemies.";
            };
            // The escaped quotes keep the camp's name in quote marks inside the single FlavorText
            // literal.
            P_PlasmaWave.FlavorText = "Everyone has a different way of teaching their children about plasma, matter's fourth state. The Sophians are born remembering dozens of centuries spent studying it. The Dicots live in ignorance of it until their fourteenth birthday, after which a hole is drilled in their skulls just wide enough for a quantum computer containing all the universe's scientific knowledge. The Skwellachi cook with it. The Valoraphim dance around it at \"Little Wings Camp.\" First Path Solarians have Ponticello the Plasma Puppy. And the Centrians have this.";

            //P_GatlingLaserCannon
            P_GatlingLaserCannon.Description = delegate
            {
                // Shots per second is 1/Cooldown rounded to the nearest integer by adding 0.5 and
                // truncating. For example, a Cooldown of 0.15 gives 6.67 + 0.5 = 7.17, which
                // prints 7. A Cooldown of 0 makes the float division infinite, and the int cast of
                // that is not a meaningful rate.
                return "Rapid fire bolts at a rate of " + (int)((1.0f / P_GatlingLaserCannon.Cooldown) + 0.5f) + " per second, dealing " + P_GatlingLaserCannon.ProjectileDamage + " damage each with a range of " + MathUtil.RoundToNearestMultipleOf(P_GatlingLaserCannon.MaxDistanceOfProjectile, 5) + " meters.|Continuous fire decreases the Photocaster's accuracy.";
            };
            // A single literal with escaped quotes around the adage. It has no | marker, so the
            // whole anecdote is one paragraph.
            P_GatlingLaserCannon.FlavorText = "There's an old Centrian adage that goes: \"Don't worry about what you're gun's gonna hit, worry about what it's gonna miss.\" Of course, that's after translating it from its original form, which was little more than a stream of curses spoken through burps. The saying was given new meaning when a bounty hunter by the name of Moddrick spotted his old friend with a newly modified skull. It was flat on the top, perfect for resting drinks, so Moddrick bet him that he could knock a snifter off his head with his ship's new Repeating Photocaster. The man tentatively agreed. He knew the boast was going to be proven one way or the other, so he might as well cooperate. He stood outside, trembling enough for the drink to wet his scalp. And with whisky tears streaming down his temples, he saw Moddrick raise his ship's cannon several degrees and start firing into the stars. Minutes passed before the first bolt whizzed overhead, and it may have been half an hour before the glass shattered. Moddrick had placed the snifter on the outer rim of his Repeater's cone of fire at maximum spread, and the bolts played the odds.";

            //P_HeavyGatlingLaserCannon
            P_HeavyGatlingLaserCannon.Description = delegate
            {
                // Uses the same 1/Cooldown rounding as the gatling cannon above.
                return "Rapid fire bolts at a rate of " + (int)((1.0f / P_HeavyGatlingLaserCannon.Cooldown) + 0.5f) + " per seconds, dealing " + P_HeavyGatlingLaserCannon.ProjectileDamage + " damage each with a range of " + MathUtil.RoundToNearestMultipleOf(P_HeavyGatlingLaserCannon.MaxDistanceOfProjectile, 5) + " meters.|Continuous fire decreases the Photocaster's accuracy.";
            };
            P_HeavyGatlingLaserCannon.FlavorText = "This modification of a classic was first achieved by Sir Thomas Chak, a self-knighted and thoroughly insane hermit living on a roaming asteroid in the third stratum.";

            //P_Shotgun
            P_Shotgun.Description = delegate
            {
                // NumShots and ProjectileDamage are read from P_Shotgun. The heavy variant below
                // builds the same sentence from its own fields, so the two texts differ only in
                // their numbers.
                return "Fire a spread of " + P_Shotgun.NumShots + " bolts, dealing " + P_Shotgun.ProjectileDamage + " damage each.";
            };
            P_Shotgun.FlavorText = "Good, bad, I'm the guy with the photocaster.";

            //P_HeavyShotgun
            P_HeavyShotgun.Description = delegate
            {
                // Mirrors P_Shotgun but reads P_HeavyShotgun's own NumShots and ProjectileDamage,
                // so each shotgun can be tuned without touching the other's text.
                return "Fire a spread of " + P_HeavyShotgun.NumShots + " bolts, dealing " + P_HeavyShotgun.ProjectileDamage + " damage each.";
            };
            P_HeavyShotgun.FlavorText = "Groovy.";

            //P_BlackNeedle
            P_BlackNeedle.Description = delegate
            {
                // The intercept distance is LifetimeAfterAttack × 2 × MaxSpeedOfProjectile,
                // rounded to a multiple of 5. For example, 1.5 × 2 × 100 gives 300 meters.
                return "Deploy a stealth warhead with a " + MathUtil.RoundToNearestMultipleOf(P_BlackNeedle.LifetimeOfProjectile, 1) + " second lifespan that lies in wait until you place a Gemini Beacon on an enemy within range. The Blackthorn can intercept targets up to " + (MathUtil.RoundToNearestMultipleOf(P_BlackNeedle.LifetimeAfterAttack * 2.0f * P_BlackNeedle.MaxSpeedOfProjectile, 5)) + " meters away." +
                            "|All active Blackthorns within range will accelerate towards that enemy, dealing " + P_BlackNeedle.ProjectileDamage + " damage each if they hit.";
            };
            P_BlackNeedle.FlavorText = "The thinking man's backup.";

            //P_HeatCanister
            P_HeatCanister.Description = delegate
            {
                // The radius is wrapped in parentheses but not rounded. The half-heat damage rule
                // and the Running Hot requirement are fixed wording, not read from fields.
                return "Drain all your heat into a canister and launch it behind your ship. The resulting explosion will transfer this heat to all enemies within its " + (P_HeatCanister.ProjectileImpactRadius) + " meter blast radius and deal damage equal to half the heat transferred." +
                       "|This ability can only be activated while Running Hot.";
            };
            // The escaped quotes set off the spelling, the slogan and the acronym inside one
            // literal.
            P_HeatCanister.FlavorText = "If you doubt the lobbying power of weapons manufacturers on Centrias: currently the word \"cylinder\" is spelled with an \"s\" there to increase the marketability of the Core Heat Ejection Sylinder System's acronym. The product's slogan read: \"Checkmate your opponents with C.H.E.S.S.!\" It was a resounding failure as only 1% of Centrians surveyed knew what the hell chess was.";

            //P_SpiralShot
            P_SpiralShot.Description = delegate
            {
                // The count 12 and radius 300 are literals in the text and are not read from
                // P_SpiralShot.
                return "Fire a ring of " + 12 + " particles in a spinning ring that grows to a radius of " + 300f + "." +
                        "|Each particle deals " + ((P_SpiralShot.ModifiedAbility as Proj.ProjectileAbility).ProjectileDamage) + " damage.";
            };
            P_SpiralShot.FlavorText = "Helicoid Barrage, making irrational fears of spirals rational for over ten years.";

            //P_BlossomShot
            P_BlossomShot.Description = delegate
            {
                // The particle count comes from a static on Proj.Normal.FireBlossomShot, and the 6
                // seconds is a literal. The damage is read from P_SpiralShot's ModifiedAbility,
                // not from P_BlossomShot.
                return (Proj.Normal.FireBlossomShot.NumProjectiles) + " particles draw out rose-curves for " + (6.0f) + " seconds, dealing " + ((P_SpiralShot.ModifiedAbility as Proj.ProjectileAbility).ProjectileDamage) + " damage each.";
            };
            P_BlossomShot.FlavorText = "A weaponized version of a Skwellachi firework, the Rhodonea Field has been known to mesmerize runners with its graceful curves, luring them to their doom like the sirens of Solarian myth.";

            //P_GrenadeLauncher
            P_GrenadeLauncher.Description = delegate
            {
                // Damage and radius both come straight from P_GrenadeLauncher with no rounding, so
                // a radius of 120.5 would print with its decimal.
                return "Fire a grenade a short distance, dealing " + P_GrenadeLauncher.ProjectileDamage + " damage in a radius of " + P_GrenadeLauncher.ProjectileImpactRadius + " meters upon detonation.";
            };
            // The escaped quotes keep the weapon's nickname in quote marks.
            P_GrenadeLauncher.FlavorText = "The Dicots can't resist a good pun. As the creator's slave-mind was drawing up the schematics for this weapon, he was enjoying tart lemonade in the Geysemar summer. The grenade's core holds a charge of Luminant energy. Somewhere between the electrons of a quantum computer and a ganglion with poor taste, the name \"Luminade\" was born.";

            //P_PlasmaOrb
            P_PlasmaOrb.Description = delegate
            {
                // Bolts per second comes from the orb's TickInterval with the same add-0.5
                // rounding as the gatling rate. Lifespan and damage are read from static arrays on
                // FirePlasmaOrb at indices 0 and 1, so those arrays must have at least two
                // entries.
                return "Release a moving orb that fires " + (int)((1.0f / (P_PlasmaOrb.ModifiedAbility as Proj.Normal.FirePlasmaOrb).TickInterval) + 0.5f) + " bolts per second in random directions." +
                        "|At the end of its " + Proj.Normal.FirePlasmaOrb.Lifetimes[0] + " second lifespan, a ring of " + ((P_PlasmaOrb.ModifiedAbility as Proj.Normal.FirePlasmaOrb).NumLancesOnDeath) + " bolts is released." +
                        "|Each bolt deals " + Proj.Normal.FirePlasmaOrb.Damages[1] + " damage." +
                        "|Activating again a short period after firing will detonate the orb early.";
            };
            // Two | markers split this FlavorText into three paragraphs, and escaped quotes keep
            // the quoted word greats in quote marks.
            P_PlasmaOrb.FlavorText = "Hi! Milly Bays here for the MADRATi (Mohmish Astronautical Defensive Research and Technology Institute) Pulsar, the Personal Pulsar that's so good, you'll want to share it! What makes the Personal Pulsar so great? Is it the condensed power of a supernova? Is it the fact that astronomers around the universe will be able to see the Personal Pulsars you fire for the next 10 billion years? Is it that they look stunning in your living room (when contained by the MADRATi-Personal-Pulsar-in-a-Bottle-System)? You be the judge.|Deatomize your enemies. Deatomize your friends. Deatomize strangers or pets. Deatomize undomesticated animals. With the Personal Pulsar, you're in command.|Got a few lockless relatives collecting too many \"greats\" in front of their names? Don't wait for wanderlust to claim their threads! Order now and we'll include The MADRATi Uncle Spooler. Use your relative's trapped souls to perpetually power your Personal Pulsar. Program the Personal Pulsar cannon to fire over your gravitationally locked planet for a peppy day and night cycle you can really dance to!";

            //P_ClusterBomb
            P_ClusterBomb.Description = delegate
            {
                // The main blast uses index 0 of the static Damages and ImpactRadii arrays, and
                // the capsules use Damages index 1.
                return "Fire a rocket that deals " + Proj.Normal.FireClusterBomb.Damages[0]
                        + " damage in a " + Proj.Normal.FireClusterBomb.ImpactRadii[0] + " meter radius." +
                        "|Upon detonating, this weapon will release " + P_ClusterBomb.NumClusterShots + " cluster bombs capsules, dealing " + Proj.Normal.FireClusterBomb.Damages[1] + " damage each.";
            };
            P_ClusterBomb.FlavorText = "The Centrians are experts at turning space garbage into explosives. The Cent-7 Cluster Bomb is comprised primarily of historical scrap that a Centrian scavenger found in a series of bins in one of Shattered Earth's many orbital junkyards. They were labeled \"National Aeronatics and Space Administration Museum.\"";

            //P_Teleorb
            P_Teleorb.Description = delegate
            {
                // The range is printed as stored, without the step-5 rounding the rocket ranges
                // use. The velocity-matching sentence after the | is fixed text.
                return "Fire an orb with a range of " + P_Teleorb.MaxDistanceOfProjectile + " meters that teleports you to the first enemy it contacts." +
                       "|Your vessel will automatically match the target's velocity.";
            };
            P_Teleorb.FlavorText = "The Telepass Orb is operated by a fine-gauge threaded core, only a few atoms thick, but even such a small quantity of duril is worth more than most ships.";

            //P_IlliadMissle
            P_IlliadMissle.Description = delegate
            {
                // The range is rounded with step 5 before the damage is appended, and the damage
                // is printed as stored.
                return "Fire a guided missile at the target with a maximum range of " + MathUtil.RoundToNearestMultipleOf(P_IlliadMissle.MaxDistanceOfProjectile, 5) + " that deals " + P_IlliadMissle.ProjectileDamage + " damage.";
            };
            P_IlliadMissle.FlavorText = "The Duosol engineers that developed this weapon initially called it the Paris Missile after the Trojan Prince, but they didn't want to give any misplaced credit to their rival engineers on Planet Paris, so they decided to broaden their reference, whilst still paying homage to Homer.";

            //P_GeminiTrail
            P_GeminiTrail.Description = delegate
            {
                // Duration is printed as stored while the mine lifetime is rounded to whole
                // seconds. For example, a Duration of 4.5 and a lifetime of 2.4 would show as 4.5
                // and 2 under nearest rounding.
                return "For the next " + P_GeminiTrail.Duration + " seconds, leave a trail of small Gemini mines behind your ship.|Each mine has a " + MathUtil.RoundToNearestMultipleOf(P_GeminiTrail.LifetimeOfProjectile, 1) + " second lifespan and inflicts enemies with a Gemini Beacon on contact.";
            };
            P_GeminiTrail.FlavorText = "Less edible than a trail of crumbs.";

            //P_StealthSentinels
            P_StealthSentinels.Description = delegate
            {
                // The orbit time and damage are read from P_SentinelMine, not from
                // P_StealthSentinels, so changing P_SentinelMine's stats changes this text too.
                return "Three stealth mines orbit the ship for " + P_SentinelMine.LifetimeOfProjectile + " seconds." +
                        "|These mines deal " + P_SentinelMine.ProjectileDamage + " damage on contact and block any projectiles that strike them; in either instance the mine is consumed.";
            };
            P_StealthSentinels.FlavorText = "A good shield is as much a weapon as defense.";

            //P_PhotonTorpedoes
            P_PhotonTorpedoes.Description = delegate
            {
                // Only the damage is live. The rule about double damage to hulls is fixed wording,
                // shared word for word with P_PhotonSalvo's second line.
                return "Fire a short ranged torpedo that deals " + P_PhotonTorpedoes.ProjectileDamage + " damage." +
                        "|Photorpedoes are short ranged, but deal double damage to hulls.";
            };
            // The escaped quotes make the FlavorText a quotation.
            P_PhotonTorpedoes.FlavorText = "\"To be or not to be...\"";

            //P_DarkMatterOrb
            P_DarkMatterOrb.Description = delegate
            {
                // Both values come from ModifiedAbility through the same deferred as-cast used by
                // P_SuperSineShot. The radius is cast to int, which drops the fraction, so a
                // radius of 37.9 prints as 37.
                return "Fire an orb with its own gravitational pull, dealing " + ((P_DarkMatterOrb.ModifiedAbility as Proj.ProjectileAbility).ProjectileDamage) +
                    " damage in a " + ((int)((P_DarkMatterOrb.ModifiedAbility as Proj.ProjectileAbility).ProjectileImpactRadius)) + " meter radius on impact." +
                    "|Charging this ability will launch the orb with greater force.";
            };
            P_DarkMatterOrb.FlavorText = "If you compress enough science into a ball, it's always going to hurt.";

            //P_NanoCluster
            P_NanoCluster.Description = delegate
            {
                // NumClusterShots gives the Ruebot count. The list of Ruebot effects after the |
                // is fixed text, and no Ruebot damage is shown.
                return "Fire a rocket that unleashes " + P_NanoCluster.NumClusterShots + " Ruebots on detonation." +
                    "|These Ruebots track down nearby enemies, dealing damage to shields, directly to hulls, adding heat, or siphoning energy.";
            };
            P_NanoCluster.FlavorText = "You will rue the day you crossed a Ruebot.";

            //P_DualCannon
            P_DualCannon.Description = delegate
            {
                // The damage is printed as stored and the range is rounded with step 5. The word
                // two is fixed, and P_DualCannon gets no FlavorText in this method.
                return "Fire two bolts in tandem, dealing " + P_DualCannon.ProjectileDamage + " damage each with a range of " + MathUtil.RoundToNearestMultipleOf(P_DualCannon.MaxDistanceOfProjectile, 5) + " meters.";
            };

            
            // The count of three is fixed text. Only ProjectileDamage is read from P_PhotonSalvo.
            P_PhotonSalvo.Description = delegate
            {
                return "Fire three photorpedoes in quick succession, dealing " + P_PhotonSalvo.ProjectileDamage + " damage each." +
                        "|Photorpedoes are short ranged, but deal double damage to hulls.";
            };
            P_PhotonSalvo.FlavorText = "Instead of androids, flying cars, Mars bases, and torpedoes of pure light, we have sepia filters for our pictures and bathrobes you wear backwards. We live in a \"future\" that would disappoint most authors of Science Fiction.";

            // Fixed text with two | markers. The charge levels it mentions are not read from
            // P_PulseCannon.
            P_PulseCannon.Description = delegate
            {
                return "Shoot high velocity rounds in either rapid fire or charged mode.|The higher the charge, the more damage.|A fully charged shot deals damage in an area.";
            };

            // Fixed text. It reads none of the rocket stats, so no damage or count appears.
            P_NX180360.Description = delegate
            {
                return "Fire a circular barrage of NX180 Missiles.";
            };

            //P_TimeBomb
            P_TimeBomb.Description = delegate
            {
                // Fixed text. The charge scaling of fuse time, damage and radius is described, not
                // computed here.
                return "Drop a bomb that explodes after a period of time, dealing area of effect damage.|Fuse time, damage, and explosion radius are all increased when the ability is charged.";
            };

            //P_ChargedCasterCore
            P_ChargedCasterCore.Description = delegate
            {
                // Fixed text. Its final ||, two breaks in a row, sets the energy-on-hit sentence
                // after an empty line.
                return "Gain a charge for each manned ship you defeat.|Charges cause your ship to fire a bolt at a foe periodically.|The period is based on the number of active charges, more charges equal a shorter period.|Activating the ability will consume a charge in order to produce an energy nova.||You gain a small amount of energy any time a bolt strikes a foe.";
            };

            //P_SmartGatling
            P_SmartGatling.Description = delegate
            {
                // The rate range runs from the base rate to twice it, each rounded with +0.5. For
                // example, a Cooldown of 0.2 gives "5 to 10".
                return "Rapid fire bolts at a rate of " + (int)((1.0f / P_SmartGatling.Cooldown) + 0.5f) +
                        " to " + (int)((1.0f / P_SmartGatling.Cooldown) * 2 + 0.5f) + " per second depending on the amount of Gemini Beacons on the target.  Each bolt deals " +
                        MathUtil.RoundToNearestMultipleOf(P_SmartGatling.ProjectileDamage, 1) + " damage with a range of " + MathUtil.RoundToNearestMultipleOf(P_SmartGatling.MaxDistanceOfProjectile, 5) + " meters.";
            };
            // FlavorText for P_SmartGatling, a single sentence.
            P_SmartGatling.FlavorText = "Don't complain to us if you get banned for aimbotting.";

            //P_ScrapnelGun
            var scrapnel = P_ScrapnelGun.ModifiedAbility as Proj.Normal.ScrapnelGun;
            // scrapnel is cast once, when this method runs, and the delegate captures that local.
            // The text keeps reading the object ModifiedAbility held at setup, even if
            // ModifiedAbility is later pointed elsewhere. If the cast gave null, the first call
            // throws.
            P_ScrapnelGun.Description = delegate
            {
                // Damage, NumShots, ProjectileDamage and Ammo all come from the captured scrapnel
                // object, while the 2 ammo gained per hit and the 1 ammo spent are fixed. The ||
                // markers leave empty lines between the three parts.
                return "Partial Charge Activation: A medium ranged melee attack that deals " + scrapnel.Damage + " damage. Gain 2 ammo for each enemy hit by this strike." +
                    "||Max Charge Activation: Consume 1 ammo to launch " + scrapnel.NumShots + " pieces of scrapnel in a shotgun like burst. Each piece of scrapnel deals " + scrapnel.ProjectileDamage + " damage." +
                    "||Maximum of " + scrapnel.Ammo + " ammo held at time.";
            };
            P_ScrapnelGun.FlavorText = "Ability design inspired by Morgan \"Mo\" Lane Quillfield, aka curiousTinkerer.";

            //P_ContraNova
            P_ContraNova.Description = delegate
            {
                // The total time is DelayBetweenOrbs × NumOrbs, rounded to a multiple of
                // GlassCannonNerf.
                return "Fire " + P_ContraNova.NumOrbs + " projectiles over " + MathUtil.RoundToNearestMultipleOf(P_ContraNova.DelayBetweenOrbs * P_ContraNova.NumOrbs, GlassCannonNerf) + " seconds out in a spiraling pattern. Each projectile deals " + P_ContraNova.ProjectileDamage + " damage.";
            };

            #endregion

            #region Cone

            //C_EnergyLash
            C_EnergyLash.Description = delegate
            {
                // C_EnergyLash.Damage is read directly from the ability, not from its
                // ModifiedAbility as the shield bash text below does.
                return "A short-range ability that fires a concentrated burst of energy in a wide cone ahead of you, dealing " + C_EnergyLash.Damage + " damage.";
            };
            C_EnergyLash.FlavorText = "As the name implies, Asteroid Breakers were originally used to reduce space boulders into more manageable stones. They're effective on hulls and bones as well.";

            //C_ShieldBash
            C_ShieldBash.Description = delegate
            {
                // The 0.5 and 0.25 ratios are fixed here. The damage shown on release is read from
                // the ShieldBash held in ModifiedAbility.
                return "[Held] - Raise an energy shield that mitigates " + MathUtil.ToPercent(0.5f, GlassCannonNerf) + " percent of damage taken from the front, " + MathUtil.ToPercent(0.25f, GlassCannonNerf) + " percent of damage mitigated is drained from your energy." +
                    "|[On Release] - A short-range ability that fires a concentrated burst of energy in a wide cone ahead of you, dealing " + (C_ShieldBash.ModifiedAbility as ShieldBash).Damage + " damage and pushing enemies back. You take less damage from the front for a short period after release.";
            };

            //C_MiningLaser
            C_MiningLaser.Description = delegate
            {
                // The total is damage per tick times the tick count. For example, Damage 5 with
                // Lifetime 2 and TickInterval 0.25 gives 5 × 8 = 40. A TickInterval of 0 would
                // make this infinite.
                return "A medium-range melee ability that fires a narrow cone of energy for " + C_MiningLaser.Cone.Lifetime + " seconds, dealing continuous damage up to a total of " + (C_MiningLaser.Damage * (C_MiningLaser.Cone.Lifetime / C_MiningLaser.Cone.TickInterval)) + ".";
            };
            C_MiningLaser.FlavorText = "Always use protective UV goggles while operating Drilling Beam. Do not point Drilling Beam at eyes; may cause congealment of vitreous humor and fusing of retinas.";

            //C_GeminiLash
            C_GeminiLash.Description = delegate
            {
                // The two beacons planted per hit are fixed text. Only Damage is read from
                // C_GeminiLash.
                return "A short-range ability that fires a wide cone, which deals " + C_GeminiLash.Damage + " damage and plants two Gemini Beacons on enemies it hits.";
            };
            C_GeminiLash.FlavorText = "Gemini relays allow instant communication across any distance. Because there is no signal or transmission involved, the two ends of the Gemini pair must be physically distanced from one another typically by cargo ship or drone. Destroying one of the entangled particles renders the other useless. Runners commonly attack Gemini relays in the stratums, severing communication in an area and leaving them free to ply their trade without external interference for as long as it takes to shuttle in new Gemini particles, since radio signals could take hundreds or thousands of years to reach the nearest outpost.";

            //C_GrowthRay
            C_GrowthRay.Description = delegate
            {
                // The growth duration shown is the Lifetime of the ability's Cone, printed as
                // stored.
                return "Fire a cone ahead of you that increases the size of enemies in its range for " + C_GrowthRay.Cone.Lifetime + " seconds.";
            };
            C_GrowthRay.FlavorText = "Originally developed by Mohmish scientists for male enhancement... their whiskers. Whiskers are a sign of great prosperity among Mohmils; they're only grown during stress-free times of opulent nutrition.";

            // Fixed text. No stat of C_NewtonianWave is read, so the strength of the push is never
            // shown.
            C_NewtonianWave.Description = delegate
            {
                return "Create a wave that pushes away opponents and hostile projectiles while thrusting your ship in the opposite direction.";
            };
            C_NewtonianWave.FlavorText = "In the era of Sages, it can be more surprising to follow the laws of physics than to break them.";

            // Fixed text. The hold time before the throw is described only as a short period.
            C_CargoLoader.Description = delegate
            {
                return "A short ranged attack that grabs and holds enemies within its reach. After a short period, all held enemies are thrown away violently.";
            };
            C_CargoLoader.FlavorText = "Not to be used with cargo marked \"fragile\".";

            //C_TractorBeam
            C_TractorBeam.Description = delegate
            {
                // Cone.Length and Cone.Lifetime are printed as stored, so this cone length is not
                // rounded the way laser lengths are rounded with step 5.
                return "Create a narrow, " + C_TractorBeam.Cone.Length + " meter long cone that draws enemies and objects towards you with a duration of " + C_TractorBeam.Cone.Lifetime + " seconds.";
            };
            C_TractorBeam.FlavorText = "If you thought this was a beam to harvest your space-corn, you might be an asteroid billy.";

            // Fixed text, and C_ResonantLash is given no FlavorText in this method.
            C_ResonantLash.Description = delegate
            {
                return "A short range cone attack that has its cooldown reduced each time it deals damage.|The reduced cooldown effect dissipates if damage is not dealt with Resonant Lash in a short period.";
            };

            // Length and Damage are read through a PhotonBat cast of ModifiedAbility on every
            // call, and the 180 degree arc is fixed. The Damage is shown as an up-to figure,
            // because the text says the amount dealt depends on charge.
            C_PhotonBat.Description = delegate
            {
                return "Charge up and swing in a 180 degree arc with a reach of " + (C_PhotonBat.ModifiedAbility as PhotonBat).Length + " meters. Deal up to " + (C_PhotonBat.ModifiedAbility as PhotonBat).Damage + " damage and knock back foes, dependent on charge level.||This ability can push friendly and enemy projectiles as well.";

            };
            // FlavorText for C_PhotonBat; the region ends right after it.
            C_PhotonBat.FlavorText = "A.k.a The P-Bat.";
            #endregion

            #region Laser

            //L_EnergyChain
            L_EnergyChain.Description = delegate
            {
                // Length is the beam range, rounded with step 5. No damage is shown, because the
                // text only describes the pull.
                return "Fire a beam with a range of " + MathUtil.RoundToNearestMultipleOf(L_EnergyChain.Length, 5) + " meters, which pulls the first enemy it strikes towards you.";
            };
            L_EnergyChain.FlavorText = "Get over here!";

            //L_SteppingEnergy
            L_SteppingEnergy.Description = delegate
            {
                // Damage and Length are the first beam's values. The reductions on each jump are
                // described in words and are not computed here.
                return "Fire a beam that deals " + L_SteppingEnergy.Damage + " damage with a range of " + MathUtil.RoundToNearestMultipleOf(L_SteppingEnergy.Length, 5) +
                       " meters." +
                       "|If the beam strikes a target, it will automatically jump to the nearest hostile." +
                       "|Multiple jumps can occur, but each time the beam's damage and range are reduced.";
            };
            // FlavorText for L_SteppingEnergy; L_HeatLaser below is given this same string.
            L_SteppingEnergy.FlavorText = "Nothing brings folks together like fusing their hulls to one another with arcs of protovoltic energy.";

            //L_HeatLaser
            L_HeatLaser.Description = delegate
            {
                // Damage runs from half of Intensity, truncated, to twice Intensity. For example,
                // an Intensity of 25 prints "from 12 to 50".
                return "Fire a beam that deals from " + (((int)(L_HeatLaser.Intensity * 0.5f))) + " to " + ((L_HeatLaser.Intensity) * 2) + " damage, depending on the target's current heat levels. Higher heat levels result in more damage." +
                    "|Also increases target's heat level by " + L_HeatLaser.Intensity + " units.";
            };
            L_HeatLaser.FlavorText = "Nothing brings folks together like fusing their hulls to one another with arcs of protovoltic energy.";

            //L_MoltenBeam
            L_MoltenBeam.Description = delegate
            {
                // The heat cost prints as 75 from a literal. Math.Abs only flips the sign for
                // display and does not read the ability's own cost.
                return "Discharge " + Math.Abs(-75) + " points of heat to fire a beam, dealing " + L_MoltenBeam.Intensity + " damage and heating the target for " + ((int)(L_MoltenBeam.Intensity * 0.5f)) + ".|Can only be activated when Running Hot.";
            };
            L_MoltenBeam.FlavorText = "Maxwell's Demons' most devilish work.";

            //L_Gemini
            L_Gemini.Description = delegate
            {
                // Damage is read from L_Gemini, and the one beacon per hit is fixed text.
                return "Fire a beam that deals " + L_Gemini.Damage + " damage and plants a Gemini Beacon on the target.";
            };
            L_Gemini.FlavorText = "You would think that a laser would be just about the fastest way to send an entangled particle across space, but the average speed of anchor space in the inner rings is around 300 billion times faster than the speed of light. The further you move from the Prime Axis at the center of the universe, the greater this discrepancy becomes.";

            //L_MercurialBeam
            L_MercurialBeam.Description = delegate
            {
                // Damage comes from L_MercurialBeam. D_MercurialBeamTurret reuses both this Damage
                // and this Length, so retuning the beam also changes the turret's text.
                return "A short-range, fast-firing beam that deals " + L_MercurialBeam.Damage + " damage.";
            };
            L_MercurialBeam.FlavorText = "It's hard to crack jokes about the shortness of this laser when staring into the glowing muzzle of such a long cannon.";

            //L_BebopBeam
            L_BebopBeam.Description = delegate
            {
                // MaxChargeTime is read from L_BebopBeam, but Duration comes from the
                // Lsr.BebopBeam cast of ModifiedAbility, so the two numbers may come from
                // different objects. The cast is repeated on every call.
                return "The fixed cannon powers up for " + L_BebopBeam.MaxChargeTime + " seconds to unleash a constant stream of energy for " + ((L_BebopBeam.ModifiedAbility as Lsr.BebopBeam).Duration) + " seconds that damages enemies it contacts and destroys hostile projectiles.|Speed of rotation is reduced while the beam is discharging.";
            };
            // Escaped quotes mark the two names in the story, and the bracketed phrase is plain
            // text, not markup.
            L_BebopBeam.FlavorText = "The Solarian inventor of this weapon wanted to call it \"The Starmelter Ray.\" The synthetic lab assistant that was renting a small bit of space in his skull informed him that the weapon could not, in fact, melt a star. \"It won't not melt a star either,\" said the inventor. \"But it will make you sound like a mentally deficient child,\" replied the assistant, and so the far more mature [citation needed] name of \"Titan Beam\" was agreed upon.";

            //L_SappingBeam
            L_SappingBeam.Description = delegate
            {
                // EnergyCost is turned positive for the siphon amount, and ×1.5 is truncated for
                // the return. For example, an EnergyCost of 20 prints 20 and 30. The return is not
                // wrapped in Abs, so a negative EnergyCost would print a negative return.
                return "Fire a beam that siphons " + (Math.Abs((int)(L_SappingBeam.EnergyCost * -1))) + " energy from the target and returns " + (int)(L_SappingBeam.EnergyCost * 1.5f) + " energy to you." +
                    "|Deals from " + L_SappingBeam.MinDamage + " to " + L_SappingBeam.MaxDamage + " damage depending on the enemy's current energy level." +
                    "|Higher energy levels will result in greater damage.";
            };
            L_SappingBeam.FlavorText = "The old zap and sap.";

            //L_OverchargeBeam
            L_OverchargeBeam.Description = delegate
            {
                // The energy added is twice EnergyCost with the sign removed.
                return "Fire a beam of energy, dealing " + L_OverchargeBeam.Damage + " damage and adding " + Math.Abs(L_OverchargeBeam.EnergyCost * 2) + " energy to target.|Must be in an Overcharged state to fire.";
            };
            L_OverchargeBeam.FlavorText = "The Earth has been shattered, and its atmosphere has dispersed into the vacuum of space. Only veins of quick-cooling magma still flow where oceans once churned as the planet quietly bleeds to death. But long ago, ancient mariners observed a phenomenon they called St. Elmo's Fire. These blue sprites of electricity were considered a blessing by some sailors, until their masts were incinerated, and they were left stranded beneath the stars.";

            //L_FrictionBeam
            L_FrictionBeam.Description = delegate
            {
                // Duration is the slow time. D_SnareBuoy later prints this beam's Radius and
                // Cooldown, which this text does not show.
                return "Fire a piton that automatically aims at the nearest hostile target, slowing them for " + L_FrictionBeam.Duration + " seconds.";
            };
            L_FrictionBeam.FlavorText = "Many would say that the acronym of this weapon is an apt description of those who use it.";

            //L_RedirectBeam
            L_RedirectBeam.Description = delegate
            {
                // Duration is the redirect window. The rule that all damage is redirected is fixed
                // wording.
                return "Fire a beam; for " + L_RedirectBeam.Duration + " seconds, redirect all damage you would take to the target hit by that beam.";
            };
            L_RedirectBeam.FlavorText = "It's like going eye-for-an-eye while retaining perfect vision.";

            //L_RailGun
            L_RailGun.Description = delegate
            {
                // Length is printed as stored, not rounded with step 5 as L_EnergyChain's range
                // is.
                return "Fire a beam that deals " + L_RailGun.Damage + " damage with a range of " + L_RailGun.Length + " meters. Can hit multiple targets.";
            };

            //L_SplitBeam
            L_SplitBeam.Description = delegate
            {
                // NumBeams, MaxLength and Damage come from L_SplitBeam, and Damage is per laser.
                // Five lasers at 20 damage would read Each laser deals 20 damage, not 100.
                return "Fire " + L_SplitBeam.NumBeams + " lasers in a narrow cone up to " + L_SplitBeam.MaxLength + " meters in length. Each laser deals " + L_SplitBeam.Damage + " damage.";
            };

            //L_DeathBlossom
            L_DeathBlossom.Description = delegate
            {
                // Duration is how long the flurry runs. The loss of control is fixed wording after
                // the |.
                return "Fire an increasingly quick flurry of lasers in all directions over " + L_DeathBlossom.Duration + " seconds." +
                    "|You lose control of your ship while death blossom is active.";
            };

            //L_GravectorBeam
            L_GravectorBeam.Description = delegate
            {
                // Only Damage is read, so the strength of the push is not shown.
                return "Fire a focused beam of force that deals " + L_GravectorBeam.Damage + " damage and pushes away the first enemy it hits.";
            };
            #endregion

            #region Field

            //F_SolarFlare
            F_SolarFlare.Description = delegate
            {
                // Damage, Radius and Duration print as stored. Duration is presented as the
                // build-up time before the flare discharges.
                return "Summon a solar flare that deals " + F_SolarFlare.Damage + " damage in a radius of " + F_SolarFlare.Radius + " meters." +
                        "|It takes " + F_SolarFlare.Duration + " seconds for the flare to build up enough energy to discharge. The flare also destroys all enemy projectiles caught in its blast.";
            };
            F_SolarFlare.FlavorText = "Most parents tell their children not to stare directly into whatever star their planet happens to orbit, except for Midorans, whose giant red star, The Planter's Lantern, occupies their entire daytime sky. But all parents should tell their children to steer clear of solar flares. This is a compelling lesson for space-orphans.";

            //F_GravityField
            F_GravityField.Description = delegate
            {
                // Duration is the field's lifetime and is placed after a |, so it shows on its own
                // line.
                return "Create a field that attracts projectiles and ships towards its center.|Lasts " + F_GravityField.Duration + " seconds.";
            };
            F_GravityField.FlavorText = "Attracts projectiles and ships like boozers to a buxom Blank in blue.";

            //F_RepulseField
            F_RepulseField.Description = delegate
            {
                // Same form as F_GravityField, using F_RepulseField's own Duration.
                return "Create a field that pushes projectiles and ships away from its center.|Lasts " + F_RepulseField.Duration + " seconds.";
            };
            F_RepulseField.FlavorText = "Antigravity doesn't make you float, it pushes you away.";

            //F_KirbyPortal
            F_KirbyPortal.Description = delegate
            {
                // AbsorbedDuration is how long the target stays stored. The last sentence is
                // joined with a space rather than |, so it continues the same line.
                return "Create a portal directly behind your target." +
                        "|Upon entering the portal, the target is absorbed and stored in your Plex-Banks for " + F_KirbyPortal.AbsorbedDuration + " seconds before being automatically released in front of you." +
                        " The portal is enhanced with a mild attraction force.";
            };
            // The FlavorText is a quoted remark, so it opens with an escaped quote.
            F_KirbyPortal.FlavorText = "\"Wouldn't it be funny if your ship put on a mask to appear like the hull it just swallowed?\" -- A designer was nearly fired from his own company for making this suggestion.";

            //F_EnergeticBurst
            F_EnergeticBurst.Description = delegate
            {
                // Radius is cast to int, which drops the fraction, so 249.9 prints as 249. Damage
                // is printed as stored.
                return "Unleash a blast of energy around you, dealing " + F_EnergeticBurst.Damage + " damage in a radius of " + (int)F_EnergeticBurst.Radius + " meters.";
            };
            F_EnergeticBurst.FlavorText = "This weapon was first developed as something of a bug-zapper for outer-ring mining operations. If you think it's overkill, you've never seen Kavishan asteroid hoppers, which jump from rock to rock on a couple of thorny legs, eating everything short of duril. Even after these blasts are weaponized, they aren't enough to fry the hoppers, just enough to spoil their appetites and send them running, making sounds like someone playing an organ with their elbows to anyone listening with an LTS array.";

            //F_DistantIgnition
            F_DistantIgnition.Description = delegate
            {
                // Range, damage and radius are all read from the DistantIgnition held in
                // ModifiedAbility.
                return "Create a blast of energy from " + (F_DistantIgnition.ModifiedAbility as Fld.DistantIgnition).MinRange + " to " + (F_DistantIgnition.ModifiedAbility as Fld.DistantIgnition).MaxRange + " meters ahead of you, depending on charge amount, that deals " + (F_DistantIgnition.ModifiedAbility as Fld.DistantIgnition).Damage + " damage in a radius of " + (F_DistantIgnition.ModifiedAbility as Fld.DistantIgnition).Radius + " meters." +
                        "|Longer charge time results in further distance.";
            };
            F_DistantIgnition.FlavorText = "A more proactive approach to bug-zapping, this modification made sure that asteroid hoppers didn't think twice about turning back around for a little nibble.";

            //F_DampeningRing
            F_DampeningRing.Description = delegate
            {
                // Radius is cut to a whole number by the int cast before it is joined into the
                // text.
                return "Create a ring with a radius of " + (int)F_DampeningRing.Radius + " meters that slows all hostile ships and projectiles that pass through it.";
            };
            F_DampeningRing.FlavorText = "If it's just a ring, why don't you fly above it or beneath it?";

            //F_StaticDischarge
            F_StaticDischarge.Description = delegate
            {
                // Radius is truncated. The cap is computed as DamagePerHit × MaxHitEffectiveness,
                // so 10 per hit with an effectiveness of 5 shows a cap of 50. The cap is not a
                // stored field.
                return "Create a field with a radius of " + (int)F_StaticDischarge.Radius + " meters that deals " + F_StaticDischarge.DamagePerHit +
                        " damage for every target it hits to all enemies in range." +
                        "|This ability can deal no more than " + (F_StaticDischarge.DamagePerHit * F_StaticDischarge.MaxHitEffectiveness) + " damage to any one target per use.";
            };
            F_StaticDischarge.FlavorText = "They laughed when I built a weapon that relied on striking multiple targets at once in the vastness of space. They called me crazy. And then, at the front door of their docking bay, surrounded by turrets and structures meant to ensure their safety, they met their respective gods.";

            F_FragilityField.Description = delegate
            {
                // The 100f literal prints as 100, so the damage bonus is fixed text. Radius is
                // truncated and Duration is printed as stored.
                return "Create a field with a radius of " + (int)F_FragilityField.Radius + " meters and a duration of " + F_FragilityField.Duration +
                    " seconds. All enemies that enter the field have damage dealt to them increased by " + 100f + " percent." +
                    "|This effect persists as long as the field is active, even if the target has left the affected area.";
            };
            // The | splits the FlavorText into the nickname and the explanation.
            F_FragilityField.FlavorText = "There are runners who call this weapon \"Antican Love Spray.\"|Anticans secrete a strong pheromone that weakens each other before mating. This allows for the act of coitus to take place without resulting in as many casualties and permanent injuries.";

            //F_Combust
            F_Combust.Description = delegate
            {
                // Radius is truncated and Damage is printed as stored. The overheated condition is
                // wording only.
                return "All enemies within " + (int)F_Combust.Radius + " meters who are overheated are dealt " + (F_Combust.Damage) + " damage.";
            };

            //F_MassGrapple
            F_MassGrapple.Description = delegate
            {
                // Only the truncated Radius is read, so the strength of the pull is not shown.
                return "All enemies within " + (int)F_MassGrapple.Radius + " meters are pulled in towards you.";
            };

            F_DetonateDecoys.Description = delegate
            {
                // Range and Radius are both truncated with int casts while Damage prints as
                // stored. A Range of 800.5 and a Radius of 120.7 print as 800 and 120.
                return "Detonate all decoys within " + (int)F_DetonateDecoys.Range + " meters, dealing " + F_DetonateDecoys.Damage + " damage in a " + (int)F_DetonateDecoys.Radius + " meter radius.";
            };

            // AimTime and Duration print as stored. The per-second figure is recomputed on every
            // call, so changing either tick field updates it. A DamageTickInterval of 0 leaves the
            // division without a usable result.
            F_CruiserStrike.Description = delegate
            {
                // DPS is DamagePerTick / DamageTickInterval. For example, 20 / 0.5 gives 40 per
                // second.
                return "Call in a cruiser strike on target's predicted position. The strike takes " + F_CruiserStrike.AimTime + " seconds to calibrate. Once locked in, the strike bombards the area for " + F_CruiserStrike.Duration + " seconds, dealing " + (F_CruiserStrike.DamagePerTick / F_CruiserStrike.DamageTickInterval) + " damage per second.";
            };

            //F_StarDust
            F_StarDust.Description = delegate
            {
                // Fixed text. No stat of F_StarDust is read, so the friction strength and trail
                // lifetime are not shown.
                return "Leave a trail of \"Star Dust\" as you fly.|The dust applies friction to any hostile ship or projectile which flies through it.";
            };

            //F_WarpChaff
            F_WarpChaff.Description = delegate
            {
                // Fixed text. No stat of F_WarpChaff is read.
                return "Leave a trail of \"Warp-Chaff\" as you fly.|The chaff shifts all enemy projectiles and lasers that traverse it into another dimension, effectively creating a barrier.";
            };

            //F_GammaHammer
            F_GammaHammer.Description = delegate
            {
                // Damage, SweepDamage and AERadius() come from a Fld.GammaHammer cast of
                // ModifiedAbility, repeated for each value. AERadius is a method call, so its
                // result is worked out each time the text is built.
                return "Normal Activation: Deal " + ((F_GammaHammer.ModifiedAbility as Fld.GammaHammer).Damage) + " damage in a small circle ahead of you." +
                        "||Max Charge Activation: Deal " + ((F_GammaHammer.ModifiedAbility as Fld.GammaHammer).SweepDamage) + " damage and push all enemies within " + ((F_GammaHammer.ModifiedAbility as Fld.GammaHammer).AERadius()) + " meters." +
                        " Also pushes enemy projectiles.";
            };
            F_GammaHammer.FlavorText = "AKA Tha Gamma Hamma.";

            #endregion

            #region Movement

            //M_Blink
            M_Blink.Description = delegate
            {
                // Distance is printed as stored, not rounded.
                return "Instantly teleport " + M_Blink.Distance + " meters ahead of you, shifting your velocity in that direction.";
            };
            M_Blink.FlavorText = "You'd think that Telefolding space would be as easy as touching one end to the other, creased neatly down the middle, but it's actually a 758-step process. Of course, you don't have to worry about that. You just need to flick your stick and let the \"Astrogami\" Drive take care of the rest.";

            //M_PowerToEngines
            M_PowerToEngines.Description = delegate
            {
                // Fixed text. The size of the damage trade and of the mobility gain is not shown.
                return "Lower damage you deal, and increase damage you receive in order to greatly increase mobility for a short period of time. Your ship is immune to collision damage for the duration of the ability.";
            };
            M_PowerToEngines.FlavorText = "If you add from somewhere, you've got to take from somewhere, but you shouldn't need shields if you don't get hit.|*Note* Saying \"I'm giving her all she's got, Captain!\" during the use of this ability has not shown to increase its effectiveness in clinical trials.";

            //M_Pounce
            M_Pounce.Description = delegate
            {
                // Fixed text. The heat consumed and the joust damage are not read from M_Pounce.
                return "Consume heat to gain a burst of speed in the direction you are facing, damaging enemies in your path.|While jousting, your forward shields are enhanced, but your ship is temporarily disabled.";
            };
            M_Pounce.FlavorText = "Who needs brakes when you've got shields?";

            //M_Displace
            M_Displace.Description = delegate
            {
                // Range is shown per beacon, so a Range of 400 reads as 400 meters per beacon. The
                // total for several beacons is left for the reader to work out.
                return "Consume all Gemini Beacons on your target to swap places.|Effective range is " + M_Displace.Range + " meters per beacon on target.";
            };
            M_Displace.FlavorText = "Not even perlite can disrupt the bond between two Gemini particles, but it can certainly cause interference with most modern sensors.|A Centrian on patrol in his big bad CA50 Strata was attacked by a little DS3 Spook on day. The Spook plinked his hull and raced for the nearest star. The Centrian couldn't stop laughing as the DS3 turned into a speck in the sun's corona. \"Smarter to fly straight to hell than to stay and fight me,\" he'd convinced himself, when his sensors finally alerted him to the presence of a tiny Gemini Beacon on the aft section of his hull. In a flash he found himself in the vice grip of a star's gravity well, streaking towards the roiling surface. His smile melted, and a moment later, so did his ship.";

            //M_EnergyHooks
            M_EnergyHooks.Description = delegate
            {
                // Fixed text. No beam length or pull strength is read.
                return "Fire a beam that pulls you towards the first enemy it hits.";
            };
            M_EnergyHooks.FlavorText = "If clinginess is not a trait you look for in a significant other, never fall for a Skwellachi; this is their idea of a phone call. But if love conquers reason, remember to shave; their gelatinous bodies are impossible to get out of your hair.";

            //M_SpookSwoop
            M_SpookSwoop.Description = delegate
            {
                // The 25 percent bonus is typed into the sentence and (int)1 prints as 1. Neither
                // the bonus nor its one-second window is read from M_SpookSwoop.
                return "Consume one Gemini Beacon to appear directly behind your target, automatically matching their velocity." +
                    "|The target must have at least one Gemini Beacon to activate this ability." +
                    "|You deal damage 25 percent more damage for " + (int)1 + " second after activation.";
            };
            M_SpookSwoop.FlavorText = "A Gemini Beacon can be as small as a granule of sugar, but they're not nearly as easy to digest. It is possible to slip them into Halloween candy and make haunting children easy - easier than usual - for the rest of the week. Materializing the glowing barrel of a semi-invisible war-machine behind kiddies at night makes for a great Halloween gag.";

            //M_RecallBeacon
            M_RecallBeacon.Description = delegate
            {
                // PortalRange is the maximum recall distance, printed as stored.
                return "Deploy a portal buoy at your current location." +
                        "|Retriggering this ability will teleport you back to this portal as long as you are within the " + M_RecallBeacon.PortalRange + " meter range, consuming the buoy.";
            };
            M_RecallBeacon.FlavorText = "When the creator of this piece of technology approached his peers, they said: \"This looks familiar. It seems like we've seen this before. Where did you find your inspiration?\" To which the creator slyly replied, \"I do not... recall,\" and was from that day forward regarded as a \"pun-galactic\" idiot.";

            //M_CasterCharge
            M_CasterCharge.Description = delegate
            {
                // MaxRadius and MaxDamage come from a CasterCharge cast of ModifiedAbility, so the
                // text always shows the full-charge values. Smaller charges are described only in
                // words.
                return "Generate a large burst of speed in the direction you are facing." +
                        "|This burst of speed is accompanied by an explosion with a radius of up to " + (M_CasterCharge.ModifiedAbility as CasterCharge).MaxRadius + " meters that deals up to " + (M_CasterCharge.ModifiedAbility as CasterCharge).MaxDamage + " damage." +
                        "|Depending on how long the charge is held, the burst of speed will be greater, and the resulting explosion's radius and damage will be increased.";
            };
            M_CasterCharge.FlavorText = "The Caster Drive is an unofficial precursor to the Anchor Drive; both were developed in the astrolabs of Veredos under the direct supervision of their era's Capstone. Although it's capable of bending space and fracturing time, Capstone Teros Soheren-Greyan regards the Caster Drive as a failed experiment.";

            //M_SwapWithDeployed
            M_SwapWithDeployed.Description = delegate
            {
                // Fixed text. The choice of the nearest deployed entity is described, not computed
                // here.
                return "Instantly swap places with your nearest deployed entity.";
            };
            M_SwapWithDeployed.FlavorText = "How to say, \"Better you than me,\" in Turretese.";

            //M_GatherDeployed
            M_GatherDeployed.Description = delegate
            {
                // Range and Duration come from M_GatherDeployed and print as stored.
                return "Tow all of your deployed entities within a " + M_GatherDeployed.Range + " meter range for " + M_GatherDeployed.Duration + " seconds.";
            };
            M_GatherDeployed.FlavorText = "Now you know how Jupiter feels with all those moons.";

            //M_AllStop
            M_AllStop.Description = delegate
            {
                // Fixed text with no stat read.
                return "Come to an instant and complete stop.";
            };
            M_AllStop.FlavorText = "It's not a trivial matter to stop in space; in fact the technology for this particular form of braking didn't come around until long after the light-barrier was broken.";

            //M_Holoport
            M_Holoport.Description = delegate
            {
                // Fixed text. Picking the nearest decoy is described, not computed here.
                return "Instantly swap places with your nearest decoy.";
            };
            M_Holoport.FlavorText = "One of the safest places to be is where your opponent thinks you want him to think you are.";

            //M_ZeroStop
            M_ZeroStop.Description = delegate
            {
                // ZeroStop.CooldownMultiplier is the share of cooldown kept, so the percent shown is 1 −
                // ratio. For example, a ratio of 0.7 shows as 30 percent reduced.
                return "Come to an instant and complete stop.|Your acceleration is boosted for " + M_ZeroStop.Duration + " seconds.|All movement abilities on cooldown have their remaining cooldown reduced by " + MathUtil.ToPercent(1 - ZeroStop.CooldownMultiplier, GlassCannonNerf) + " percent.";
            };
            M_ZeroStop.FlavorText = "Any runner will tell you: stopping is only good if you can go again.";
            //M_TheRocket
            M_TheRocket.Description = delegate
            {
                // Duration, Damage and Radius all print as stored from M_TheRocket.
                return "Generate massive forward thrust for " + M_TheRocket.Duration + " seconds, followed by an explosion that deals " + M_TheRocket.Damage + " damage to all opponents within " + M_TheRocket.Radius + " meters.";
            };
            M_TheRocket.FlavorText = "The first Centrian to ignite a salvo of rockets still fastened to their racks claimed it was not only done purposefully, but that it was a brilliant military maneuver. She wanted the technique to bear her name forever, but unless her name was \"Rocket\" - which knowing Centrians, it very well could have been - her efforts failed to persuade the crowd of like-minded runners with enough spunk to employ the tactic themselves.";

            //M_RocketOnARope
            M_RocketOnARope.Description = delegate
            {
                // The 300 damage is a literal, and the radius reuses MultiplicationModuleRange
                // instead of a value on this ability.
                return "Fire a large, fast, rocket which is attached to your ship by a chain. The rocket pulls you with it until it is destroyed or expires. The rocket explodes on death and deals up to " + 300 + " damage in a " + MultiplicationModuleRange + " meter radius." +
                    "|You can choose to detonate the rocket early by activating the ability a second time.";
            };
            M_RocketOnARope.FlavorText = "A Sage once dropped one of these in a Centrian prison and made a clean getaway... well, relatively clean. Cellblock B became a small-scale asteroid belt.";

            //M_GhostJoust
            M_GhostJoust.Description = delegate
            {
                // Duration is printed with the second(s) wording, so any value reads correctly.
                // The damage is described as inertia-based and is not shown.
                return "Come to an immediate, complete stop and fire a projection of yourself that continues at the velocity you had when you triggered this ability." +
                    "|The projection lasts " + M_GhostJoust.Duration + " second(s) and deals damage to any enemies it contacts based on your inertia.";
            };
            M_GhostJoust.FlavorText = "These were used in haunted houses across the universe until parents started complaining about too many mortal bowl-overs of would-be trick-or-treaters.";

            // Fixed text, and M_XStrike gets no FlavorText in this method.
            M_XStrike.Description = delegate
            {
                return "Your ship phases as you travel quickly along current heading. Three seperate paths are drawn as you travel, at the end of travel damage is dealt along each path.";
            };

            // Fixed text. No stream length or damage is read from M_PlasmaThruster.
            M_PlasmaThruster.Description = delegate
            {
                return "Fire a continuous stream of plasma out of your exhaust, thrusting you forward and burning all enemies caught in its path.";
            };

            M_FalconDive.Description = delegate
            {
                // Damage and Radius are read through a Move.FalconDive cast of ModifiedAbility on
                // every call.
                return "Lunge forward a short distance and deal " + (M_FalconDive.ModifiedAbility as Move.FalconDive).Damage + " damage in a " + (M_FalconDive.ModifiedAbility as Move.FalconDive).Radius + " meter radius.|Your ship is disabled as this ability charges.";
            };
            M_FalconDive.FlavorText = "Ability design inspired by Dana R. Westbrook.";
            #endregion

            #region Stealth

            //S_Vanish
            S_Vanish.Description = delegate
            {
                // Duration is the boosted-regeneration window. The beacon removal after the | is
                // fixed wording.
                return "Achieve maximum cloak and increase your stealth regeneration for " + S_Vanish.Duration + " seconds.|Removes all hostile Gemini Beacons from your hull.";
            };
            S_Vanish.FlavorText = "Midoran children don't understand permanence until their seventh year of life. Several companies have marketed personal versions of a Perlite Flash Emitter to their parents, which allows them to play high-tech rounds of peek-a-boo. These companies have seen much success, which economists attribute to the products' effectiveness, though perhaps not for the advertised purpose. The kids seem to hate them, but the personal emitters offer parents an easy way to escape their pineapple-like children.";

            //S_SwoopFeint
            S_SwoopFeint.Description = delegate
            {
                // Fixed text. The decoy lifetime is not shown.
                return "Generate a decoy behind your target that matches their velocity.";
            };
            S_SwoopFeint.FlavorText = "Spooks didn't earn their name by not being spooky.";

            //S_MirroredDecoy
            S_MirroredDecoy.Description = delegate
            {
                // Duration comes from S_MirroredDecoy, and this ability gets no FlavorText in this
                // method.
                return "Creates a decoy that mirrors your movement along direction of activation. The decoy lasts for " + S_MirroredDecoy.Duration + " seconds.";
            };

            //S_Scanner
            S_Scanner.Description = delegate
            {
                // Fixed text. The size of the cloak reduction is not shown.
                return "Lowers cloaked amount of all enemies caught in the scan.";
            };
            #endregion

            #region Gemini

            //G_DampeningBeams
            G_DampeningBeams.Description = delegate
            {
                // DurationPerBeacon is shown per beacon. With 2 seconds and three beacons the text
                // implies 6 seconds, a total it leaves for the reader to work out.
                return "Consume all Gemini Beacons on a target to reduce their speed for " + G_DampeningBeams.DurationPerBeacon + " seconds per Beacon.";
            };
            G_DampeningBeams.FlavorText = "This technology finds its origins in air-conditioning. The weapon is actually far weaker than the original, which is not surprising since it's the same climate control system that lets people live comfortably in Stellar Fonts on the face of a star.";

            //G_DetonateBeacons
            G_DetonateBeacons.Description = delegate
            {
                // The radius is shown for 1 to 4 beacons, RadiusPerBeacon × 1 to × 4. This assumes
                // at most four beacons on a target.
                return "Detonate all Gemini Beacons on a target, dealing " + G_DetonateBeacons.DamagePerBeacon + " damage per beacon with a radius of " + (G_DetonateBeacons.RadiusPerBeacon*1.0f) + " to " + (G_DetonateBeacons.RadiusPerBeacon*4.0f) + " meters, depending on the amount of Beacons consumed.";
            };
            G_DetonateBeacons.FlavorText = "Gemini Beacons are a thinker's weapon. Proper use requires patience, strategy, coordination, and cunning. Your every attack is an investment. You bide your time, and only when the moment is right do you reveal your elegant plan in one masterstroke, consuming all the Beacons to unleash the perfect attack for the situation... Or you could just blow them all up.";

            //G_SabotageShields
            G_SabotageShields.Description = delegate
            {
                // Same per-beacon pattern as G_DampeningBeams, reading G_SabotageShields' own
                // DurationPerBeacon.
                return "Consume all Gemini Beacons on a target to deactivate their shields for " + G_SabotageShields.DurationPerBeacon + " seconds per Beacon.";
            };
            G_SabotageShields.FlavorText = "Disabling a shield from the inside isn't difficult. It's just a matter of drilling into the hull and cutting a key cable, forcing the real-time reconstruction system into action. But the real question is, how the heck did those Beacons smuggle tiny drills past the shields to begin with?";

            //G_Attract
            G_Attract.Description = delegate
            {
                // Seconds per beacon is MaxDuration / 4, truncated. This matches the four-beacon
                // limit assumed elsewhere.
                return "Consume all Gemini Beacons on a target to apply a gravector field that attracts all hostile projectiles in a " + MathUtil.RoundToNearestMultipleOf(G_Attract.Range, 5) + " meter range for " + (int)(G_Attract.MaxDuration/4) + " seconds per Beacon.";
            };
            G_Attract.FlavorText = "A Gravector can make even the most repulsive of opponents \"attractive.\"";

            //G_SabotageSystems
            G_SabotageSystems.Description = delegate
            {
                // Same per-beacon pattern, reading G_SabotageSystems' own DurationPerBeacon.
                return "Consume all Gemini Beacons on a target to Disable them for " + G_SabotageSystems.DurationPerBeacon + " seconds per Beacon.";
            };
            G_SabotageSystems.FlavorText = "Losing a limb in the future is just an excuse to get an upgrade. Handicap parking is for ships, not people, and most spaces are filled with victims of a Gemini Lock.";

            //G_SabotageWeapons
            G_SabotageWeapons.Description = delegate
            {
                // Same per-beacon pattern, reading G_SabotageWeapons' own DurationPerBeacon.
                return "Consume all Gemini Beacons on a target to Disarm them for " + G_SabotageWeapons.DurationPerBeacon + " seconds per Beacon.";
            };
            G_SabotageWeapons.FlavorText = "In case of a rocket jam, fly straight into the enemy's city-leveling mega laser as it fires; that's been proven to work.";

            //G_SabotageHeatSink
            G_SabotageHeatSink.Description = delegate
            {
                // Same per-beacon pattern, reading G_SabotageHeatSink' own DurationPerBeacon.
                return "Consume all Gemini Beacons on a target to disable their heatsink for " + G_SabotageHeatSink.DurationPerBeacon + " seconds per Beacon.";
            };
            G_SabotageHeatSink.FlavorText = "It's hard to say what's likelier to get someone \"heated,\" disabling their Heatsink or telling a terrible pun like this one. Either way, they're going to need to let off some steam.";

            //G_SiphonShields
            G_SiphonShields.Description = delegate
            {
                // SiphonPerBeacon is printed per beacon. The heal equal to the damage dealt is
                // fixed wording.
                return "Consume all Gemini Beacons to deal " + G_SiphonShields.SiphonPerBeacon + " damage to per Beacon.|You are healed for the amount of damage dealt.";
            };
            G_SiphonShields.FlavorText = "The first step to getting along is sharing; The Lazarus Laser also makes it one of the last steps of not getting along.";

            //G_GrappleChain
            G_GrappleChain.Description = delegate
            {
                // DurationPerBeacon is stated per beacon, as in the sabotage abilities.
                return "Consume all Gemini Beacons to tether the target to you for " + G_GrappleChain.DurationPerBeacon + " seconds per Beacon.";
            };
            G_GrappleChain.FlavorText = "By solidifying the EPR entanglement coils between the two counter-concurrent ends of the Gemini Beacon with a stream of prototheons, an unbreakable tether of photonic energy can be formed. [The preceding technobabble is in no way supported or endorsed by the IRQPA- The Inner Rings Quantum Physics Administration.]";

            //G_FractionalCannon
            G_FractionalCannon.Description = delegate
            {
                // The ratio is shown as a percent. The 2000 cap is a literal in the text only.
                return "Consume all Gemini Beacons on a target, dealing damage equal to " + (G_FractionalCannon.RatioPerBeacon * 100) + " percent of the sum of their current shields and hull per beacon." +
                    "|The maximum premultiplied damage this ability can deal is " + (2000) + ".";
            };
            G_FractionalCannon.FlavorText = "Not a Dicot? Don't worry; it does the math for you.";
            #endregion

            #region Deployment

            //D_ForkedPath
            D_ForkedPath.Description = delegate
            {
                // Fixed text. The number of copies and the size of their reductions are not read
                // from D_ForkedPath.
                return "Generate two copies identical to yourself, who pilot independently.|These copies have the same abilities as your ship, but have their offensive and defensive potency reduced, as well as suffering constant damage over time.";
            };
            D_ForkedPath.FlavorText = "The Forking Path Catalyst splits time into three branches. Only one of these branches will continue to grow in this reality. The other two slowly drift away at slight angles.|You hold your breath as you activate the Catalyst mechanism, praying your branch grows straight.";

            //D_TetherBuoy
            D_TetherBuoy.Description = delegate
            {
                // The 750 radius is a literal passed through the step-5 rounding rather than a
                // field, so only Duration depends on D_TetherBuoy.
                return "Deploy a buoy that tethers all enemies within a " + MathUtil.RoundToNearestMultipleOf(750, 5) + " meter radius upon release.|The buoy has a lifespan of " + D_TetherBuoy.Duration + " seconds.";
            };
            D_TetherBuoy.FlavorText = "These buoys were originally designed to facilitate space-goat herding. The weaponized version may pull a space-goat's skeletal frame straight out its aft sphincter, but the tether has to be significantly more powerful to hold against the thrust of most modern engines.";

            //D_ExplosiveDecoy
            D_ExplosiveDecoy.Description = delegate
            {
                // Damage and Duration print as stored, while Radius is rounded with step 5.
                return "Come to a complete stop and release a decoy that continues at your current velocity.|The decoy will detonate, dealing " + D_ExplosiveDecoy.Damage + " damage in a radius of " + MathUtil.RoundToNearestMultipleOf(D_ExplosiveDecoy.Radius, 5) + " meters, after " + D_ExplosiveDecoy.Duration + " seconds or if it's damaged.";
            };
            D_ExplosiveDecoy.FlavorText = "There are certain malls that fill a few docking spots with Explosive Decoys to dissuade ship thieves. The decoys can appear as any make or model of ship. This strategy has led to a drastic reduction in the number of ship thefts, but just make sure you remember where you've docked. More than one whisky-weary spacefarer has been de-atomized as he tried to board a decoy that was identical to his own ship - and a few that weren't even identical where the drinks are cheap.";

            //D_LaserSnapBuoy
            D_LaserSnapBuoy.Description = delegate
            {
                // The 700 meter attach radius and the 1000 meter snap distance are int literals in
                // the text. Only Damage and Duration come from D_LaserSnapBuoy.
                return "Deploy a buoy that attaches a targeting beam to all enemies within a " + 700 + " meter radius." +
                    "|If a targeted enemy goes further than " + 1000 + " meters, the Buoy strikes them with a laser that deals " + D_LaserSnapBuoy.Damage + " damage and releases them from the targeting beam." +
                    "|The Buoy has a lifespan of " + D_LaserSnapBuoy.Duration + " seconds and low durability.";
            };
            D_LaserSnapBuoy.FlavorText = "This is a lot like snapping a rubber band made of pure light. You have to draw back a good distance to put the right amount of sting in it.";

            //D_StealthFieldGenerator
            D_StealthFieldGenerator.Description = delegate
            {
                // Radius is printed as stored.
                return "Deploy a generator that increases the stealth regeneration rate of all friendly entities within a " + D_StealthFieldGenerator.Radius + " meter range.";
            };
            D_StealthFieldGenerator.FlavorText = "There's a non-profit organization on the planet of Narcissia, whose goal it is to buy a Stealth Field Generator large enough to cloak the entire planet of Eidola. They claim it is to increase the aesthetic wellbeing of the universe, and the Eidolans have agreed to allow it; they prefer to avoid folks without an Eidolan reticulum, which allows them to be viewed as the avatar of their choice. Unfortunately, the device would cost more than the sum of Narcissia's wealth, so efforts have been slowed. If you're a runner making a stop at one of the planet's famous resorts, you can expect to be solicited by one of the non-profit's agents for any plex you can spare, as if there could be such a thing as spare plex.";

            //D_ShieldGenerator
            D_ShieldGenerator.Description = delegate
            {
                // The shield radius is read from the T_Vortop hull scale × 20, rounded to a
                // multiple of 5, and not from D_ShieldGenerator.
                return "Deploy a generator that emits a shield with an initial radius of " + MathUtil.RoundToNearestMultipleOf(HullManager.T_Vortop.DefaultScale * 20f, 5) + " meters.|The shield's size decreases as it takes damage.";
            };
            D_ShieldGenerator.FlavorText = "The Solarians abandoned the shattered remains of Earth, but Valoraphs still dwell in the asteroid field that used to be their homeworld of Miraval. Valoraphs can survive in the void of space, but they had to do something about inter-asteroid collisions. These shields are designed to protect the remaining reliquaries, palaces, and golden temples that shine in Atamal's light amongst the rubble.";

            //D_LongbowTurret
            D_LongbowTurret.Description = delegate
            {
                // The rocket stats come from P_InfiniteLongbow, the turret's own weapon, not from
                // the player's P_Longbow.
                return "Deploy an automated turret armed with Longbow Rockets that deal " + P_InfiniteLongbow.ProjectileDamage + " damage with a range of " + MathUtil.RoundToNearestMultipleOf(P_InfiniteLongbow.MaxDistanceOfProjectile, 5) + " meters.|You can have " + D_LongbowTurret.MaxActive + " of these turrets active at a time.";
            };
            D_LongbowTurret.FlavorText = "It's not an easy list to top, but one of Centrians' most annoying habits is their tendency to keep turrets as pets, guarding the front star-lawn of their space-shack. The Hecebolus Turret doesn't make for a particularly neighborly pet due to its long range.";

            //D_MercurialBeamTurret
            D_MercurialBeamTurret.Description = delegate
            {
                // MaxActive comes from D_MercurialBeamTurret, while damage and range are the
                // player beam's. Length is not rounded here.
                return "Deploy a lightly armored turret armed with a Mercurial Beam Cannon that deals " + L_MercurialBeam.Damage + " damage with a range of " + L_MercurialBeam.Length + " meters.|You can have " + D_MercurialBeamTurret.MaxActive + " of these turrets active at a time.";
            };
            D_MercurialBeamTurret.FlavorText = "Contrary to Hecebolus Turrets, Agriphontes Turrets make great Centrian pets, in fact, they're the most common breed. They litter the back channels of the Zappaloosa Space Flats. It seems like the only folks that don't own a couple are the ones that live near Grappler pilots. The Argiphontes Turret has been known to melt space-shacks when pointed by uncivil neighbors.";

            //D_TriShotTurret
            D_TriShotTurret.Description = delegate
            {
                // Damage and MaxDistanceOfProjectile come from P_TriShot, with the range printed
                // unrounded. MaxActive comes from the turret itself.
                return "Deploy an automated turret armed with a Trident Cannon that fires three projectiles, dealing " + P_TriShot.ProjectileDamage + " damage each with a range of " + P_TriShot.MaxDistanceOfProjectile + " meters.|You can have " + D_TriShotTurret.MaxActive + " of these turrets active at a time.";
            };
            D_TriShotTurret.FlavorText = "The manufacturers of this turret saved money on its targeting processor by equipping it with a Trident Cannon.";

            //D_GatlingTurret
            D_GatlingTurret.Description = delegate
            {
                // The range comes from P_GatlingLaserCannon with step-5 rounding. No damage or
                // fire rate is shown for the turret.
                return "Deploy an automated turret armed with a Repeating Photocaster with a range of " + MathUtil.RoundToNearestMultipleOf(P_GatlingLaserCannon.MaxDistanceOfProjectile, 5) + " meters.|You can have " + D_GatlingTurret.MaxActive + " of these turrets active at a time.";
            };
            D_GatlingTurret.FlavorText = "Comes fully equipped with a praying algorithm.";

            //D_ASPTurret
            D_ASPTurret.Description = delegate
            {
                // The range is P_ASPRocket's, rounded with step 5. The damage is left out of this
                // text.
                return "Deploy a stealth turret armed with Asp Rockets with a range of " + MathUtil.RoundToNearestMultipleOf(P_ASPRocket.MaxDistanceOfProjectile, 5) + " meters.|You can have " + D_ASPTurret.MaxActive + " of these turrets active at a time.";
            };
            D_ASPTurret.FlavorText = "This is the only kind of turret that Centrians don't typically keep as pets; they're easy to lose and hard to depict in a 'lost' poster.";

            //D_HealBuoy
            D_HealBuoy.Description = delegate
            {
                // The heal figures are read from Def_MaintenanceBeam, and the slow figures below
                // from L_FrictionBeam. Retuning those abilities also changes these buoy texts.
                return "Deploy a buoy that will heal any damaged friendlies within a radius of " + MathUtil.RoundToNearestMultipleOf(Def_MaintenanceBeam.Radius, 5) + " meters for " + Def_MaintenanceBeam.HealAmount + " points of damage every " + Def_MaintenanceBeam.Cooldown + " seconds.|You can have " + D_HealBuoy.MaxActive + " of these turrets active at a time.";
            };
            D_HealBuoy.FlavorText = "The only Centrian pet that will actually hug them back.";

            //D_SnareBuoy
            D_SnareBuoy.Description = delegate
            {
                // MaxActive is D_SnareBuoy's own. The Cooldown shown as the slow interval is
                // L_FrictionBeam's and is printed as stored.
                return "Deploy a buoy that will slow the movement of hostiles within a radius of " + MathUtil.RoundToNearestMultipleOf(L_FrictionBeam.Radius, 5) + " meters every " + L_FrictionBeam.Cooldown + " seconds.|You can have " + D_SnareBuoy.MaxActive + " of these turrets active at a time.";
            };
            D_SnareBuoy.FlavorText = "Snare Buoys have long since replaced all traffic lights on Centrias.";

            //D_DecoyProjector
            D_DecoyProjector.Description = delegate
            {
                // Fixed text. The projection interval and the decoy count are not shown.
                return "Deploy a buoy that will periodically create projections of nearby friendly ships in order to confuse enemies.";
            };

            //D_EchoTurrets
            D_EchoTurrets.Description = delegate
            {
                // Shots per second is 1 / LaserCooldown, rounded to a multiple of GlassCannonNerf.
                return "Create a pair of turrets that stay fixed at your side, firing lasers whenever you fire a projectile. These turrets deal " + D_EchoTurrets.LaserDamage + " damage and can fire at a rate of " + MathUtil.RoundToNearestMultipleOf(1.0f / D_EchoTurrets.LaserCooldown, GlassCannonNerf) + " shots per second.";
            };

            //D_ScannerBuoy
            D_ScannerBuoy.Description = delegate
            {
                // Fixed text. The scan range and the no-cloak period are not read.
                return "Deploy a buoy that rotationally scans a large area for cloaked enemies.|Scanned enemies are taken out of cloaking and are unable to cloak for a short period.";
            };

            //WO_Drill
            WO_Drill.Description = delegate
            {
                // Fixed text. WO_Drill is set up in this region but gets no FlavorText here.
                return "Drop a large drill that damages any enemy it contacts. The drill generates a magnetic field, attracting enemies.";
            };
            #endregion

            #region Defensive

            //Def_ShieldBoost
            Def_ShieldBoost.Description = delegate
            {
                // The doubling is fixed wording. Only Duration is read.
                return "Doubles the regeneration of your shields for " + Def_ShieldBoost.Duration + " seconds.";
            };
            Def_ShieldBoost.FlavorText = "Are you feeling a little worn at the seams? Do you seem to be lacking that courage you used to have? Tired of watching your buddies have all the fun from the sidelines? Shield Boost can get you off that bench, so you can start enjoying the best part of life again: not dying.";

            //Def_LaserDefenseSystem
            Def_LaserDefenseSystem.Description = delegate
            {
                // Radius is rounded with step 5 and Duration is printed as stored.
                return "Rapidly destroys hostile projectiles within a " + MathUtil.RoundToNearestMultipleOf(Def_LaserDefenseSystem.Radius, 5) + " meter radius for " + Def_LaserDefenseSystem.Duration + " seconds.";
            };
            Def_LaserDefenseSystem.FlavorText = "Real men don't dodge. Real men punch rockets in the face with laser-fists.";

            //Def_AmpShields
            Def_AmpShields.Description = delegate
            {
                // 600 is an int literal and 75 is typed into the text, so only Duration comes from
                // Def_AmpShields. The string spans two source lines joined with + and has no |
                // between them.
                return "Increases the radius of your shields by " + 600 + " percent and reduces damage taken by 75 percent for "
                    + Def_AmpShields.Duration + " seconds.";
            };
            Def_AmpShields.FlavorText = "Most people would want to keep their shield size down to a minimum so that they're harder to hit, but not you. You're a titan. You're a beast. You're a hero.";

            //Def_RepelTethers
            Def_RepelTethers.Description = delegate
            {
                // Length is used as the tether radius and printed as stored.
                return "Automatically attaches beams to all enemies within a " + Def_RepelTethers.Length + " meter radius that push them away for " + Def_RepelTethers.Duration + " seconds.";
            };
            Def_RepelTethers.FlavorText = "A Centrian restraining order.";

            //Def_Repulse
            Def_Repulse.Description = delegate
            {
                // Fixed text. The strength of the push is not read.
                return "Pushes hostile ships and projectiles away from you.";
            };
            Def_Repulse.FlavorText = "Reversing the direction of gravity must have sounded like Sci Fi nonsense to ancient Solarians, but in the age of Subrostral manipulation, it's elementary.";

            //Def_RLS
            Def_RLS.Description = delegate
            {
                // The 100 percent return is typed into the text. Only Duration is read.
                return "For the next " + Def_RLS.Duration + " seconds, if you are damaged by an enemy, the Nemesis Retaliation Array will fire a laser that deals 100 percent of the damage back to the attacker.";
            };
            Def_RLS.FlavorText = "This device was initially developed by the Sophians as a form of Antican contraception.";

            //Def_ShieldTap
            Def_ShieldTap.Description = delegate
            {
                // The hull repair is HullCost × 0.3333, truncated. For example, a HullCost of 90
                // prints 29, because 29.997 is cut to 29.
                return "Consumes " + Def_ShieldTap.ShieldCost + " points of shielding to repair " + (int)(Def_ShieldTap.HullCost * 0.3333f) + " points of damage to your hull.";
            };
            Def_ShieldTap.FlavorText = "And if I could bust off a piece of hull to repair my skin, I would too.";

            //Def_SolidifyShields
            Def_SolidifyShields.Description = delegate
            {
                // Duration of the invulnerability, printed as stored.
                return "Disable shield regeneration to become invulnerable for " + Def_SolidifyShields.Duration + " seconds.";
            };
            Def_SolidifyShields.FlavorText = "With shields like these, who needs enemies?";

            //Def_FractureTime
            Def_FractureTime.Description = delegate
            {
                // Duration is the delay before the return. Three sentences are separated by two |
                // markers.
                return "Create a fracture in time that stores your current location and status." +
                    "|After " + Def_FractureTime.Duration + " seconds elapse, you are returned to this location and status, but the effects of your actions remain." +
                    "|If you are destroyed before the Time Fracture's charge period elapses, it will not activate.";
            };
            Def_FractureTime.FlavorText = "Researchers of various worlds have tested on mice and other small creatures since before their respective cultures developed a proper scientific method. It's no surprise that in the modern age, Mohmils have emerged as the most popular test subjects.|The Time Fracturer's first prototype only managed to slow down time. The test happened a decade ago, but the chroneon clusters have yet to disperse. The Mohmish subject is still bubbling in the third question to his exit survey. There are thirty more questions to go, which means he should be done in about a century. The effects on the Mohmil pilot were of scientific interest, but the system has been refined for more practical use since then.";

            //Def_MaintenanceSystem
            Def_MaintenanceSystem.Description = delegate
            {
                // Duration is how long the disable lasts. The repair itself is described as
                // instant.
                return "Instantly repairs your hull, but Disables you for " + Def_MaintenanceSystem.Duration + " seconds.";
            };
            Def_MaintenanceSystem.FlavorText = "Real-time reconstruction systems can be found in two places: ships designed for combat and bars on Centrias, which see more damage on a good day than a battlefield's worst.";

            //Def_MaintenanceBeam
            Def_MaintenanceBeam.Description = delegate
            {
                // HealAmount is printed as stored. D_HealBuoy reads this same field along with
                // this beam's Radius and Cooldown.
                return "Automatically targets the nearest and most damaged friendly entity, healing it for " + Def_MaintenanceBeam.HealAmount + ".";
            };
            Def_MaintenanceBeam.FlavorText = "Maintenance is the job of these nanos, but don't call them janitors, or they'll get inside your bloodstream and tweak your DNA until you develop an unhealthy affinity for Mohmils - though that's not to imply that there are any healthy affinities for Mohmils.";

            //Def_FortifyStructures
            Def_FortifyStructures.Description = delegate
            {
                // Radius and Duration print as stored.
                return "All friendly unmanned structures within " + Def_FortifyStructures.Radius + " meters are made invulnerable for " + Def_FortifyStructures.Duration + " seconds.";
            };

            //Def_HunkerDown

            Def_HunkerDown.Description = delegate
            {
                // 0.7 is a literal passed to ToPercent, so only Duration comes from
                // Def_HunkerDown. The || sets the engine note after an empty line.
                return "Reduces damage taken by " + MathUtil.ToPercent(0.7f, GlassCannonNerf) + " percent for " + Def_HunkerDown.Duration + " seconds.||Your engines are disabled and you become harder to move for the duration of the mitigation.";
            };

            //Def_RechargeShields

            Def_RechargeShields.Description = delegate
            {
                // Fixed text. The length of the conversion is described in words, not computed.
                return "Reroutes energy from all systems to shields, converting energy into shields. Your ship will be disabled and your shields will be down while the conversion takes place. The duration of the conversion process depends on the amount of energy being converted into shielding.";
            };

            //Reload
            Reload.Description = delegate
            {
                // Fixed text. The refill amount and the disable time are not read from Reload.
                return "Refill your energy.|Ship is Disabled during core cycling.";
            };
            Reload.FlavorText = "Even endless power supplies like threaded cores can be taxed to a point in which they can't keep up with basic ship functions, rendering the vessel temporarily stranded. The Consortium decreed that every ship must be equipped with redundant power cores that cannot be run in tandem. This is to avoid another disaster like The Mont Azul incident, in which a freighter overtaxed its engines and was left stranded inside the Third Ring. Another vessel, traveling in anchor space, collided with the freighter and caused an explosion that claimed over 20 billion sentient lives and turned hundreds of star systems to dust. The Mont Azul Mandate is the only Consortium regulation that runners commonly follow.";

            //DisperseHeat
            DisperseHeat.Description = delegate
            {
                // Fixed text with no stat read.
                return "Release all the heat stored in your heatsink.";
            };
            DisperseHeat.FlavorText = "Despite being categorized as \"cold-blooded,\" an Ikan's blood at normal body temperature would burn right out of a Solarian's veins. A remarkable adaptation has allowed them to develop as cave-dwellers, only resurfacing a few times per day to store their heat from their sun between their tightly woven scales - much as the whales of Earth once drew breath.|This exhaust system is an adaptation of an Ikan seat warmer. The ducts that normally connect to grills beneath pyrothane cushions instead lead directly into space.";

            //Restock
            Restock.Description = delegate
            {
                // Fixed text. The energy cost and the amount restocked are not shown.
                return "Consumes energy to replenish payloads.";
            };
            Restock.FlavorText = "Restockers are amongst the most common threaded machines, but they rarely contain a duril core. Since turning energy into plex requires a high degree of threadwidth, it is one of the few devices that uses semi-sentient life as its thread-point. This fungal slavery is a subject of much controversy around The Rings today and is even outlawed in a few galaxies, though the laws are not strictly enforced.";

            //ForcedVent
            ForcedVent.Description = delegate
            {
                // Fixed text. The Running Hot requirement after the | is wording only.
                return "Triggers Overheated state on command, allowing ship to enter emergency venting process.|Must be Running Hot in order to activate.";
            };

            //A_Evasive
            A_EvasiveManuever.Description = delegate
            {
                // Fixed text with no stat read.
                return "Perform acrobatic maneuvers, capable of redirecting your ship's velocity.";
            };
            A_EvasiveManuever.FlavorText = "Do a barrel roll!";

            //A_GrappleTether
            A_GrappleTether.Description = delegate
            {
                // Fixed text. The grapple range is not shown.
                return "Pull your ship towards the nearest enemy in the direction of choice.";
            };
            A_GrappleTether.FlavorText = "Contents of digestive track might shift during use. Do not operate after eating Mohmish cuisine.";

            //A_Joust
            A_Joust.Description = delegate
            {
                // Fixed text. The damage is described as inertia-based and is not shown.
                return "Propel your ship in any direction, shifting your velocity, and dealing damage to enemies based on the inertia of the collision.";
            };
            A_Joust.FlavorText = "How to joust in space without the benefit of an ostrich.";

            //A_MissleTurret
            A_MissleTurret.Description = delegate
            {
                // The range, rounded with step 5, comes before the damage. The any-direction
                // wording is fixed.
                return "Fire a guided missile with a range of " + MathUtil.RoundToNearestMultipleOf(A_MissleTurret.MaxDistanceOfProjectile, 5) + " meters that deals " + A_MissleTurret.ProjectileDamage + " damage in any direction.";
            };
            A_MissleTurret.FlavorText = "The Skwell don't have a front or back, right or left, top or bottom; they only have sides. Most of the weapons designed on Skwellos are designed to be as multi-directional as the natives.";

            //A_DirectionalRepulse
            A_DirectionalRepulse.Description = delegate
            {
                // Fixed text. The cone size and push strength are not read.
                return "Create a cone of force that pushes away enemies and hostile projectiles in the direction of choice.";
            };
            A_DirectionalRepulse.FlavorText = "The OmniShock Platform is a multidirectional array capable of firing arcs of intense gravector packets. This technology first gained popularity after The Great Land Rush during Earth's early spacesteading days. Gravector defense systems were essential for avoiding collisions between neighboring asteroids in The Belt. The inhabitants of these rocks also commonly employed gravectors to put distance between themselves and their garbage. The trash was pin-balled between the settled stones before falling into Jupiter's immense gravity well. Those who dwelled in the top layers of the Jovian's atmosphere were treated to year-round garbage-showers, which were far more aesthetically pleasing than they sound. The way the trash lit up the multicolored clouds was enough to warrant tourism.";

            //A_DecoyRing
            A_DecoyRing.Description = delegate
            {
                // NumImages is the decoy count and Radius is rounded with step 5. With 8 images
                // the text reads a ring of 8 decoys.
                return "Create a ring of " + A_DecoyRing.NumImages + " decoys at a radius of " + MathUtil.RoundToNearestMultipleOf(A_DecoyRing.Radius, 5) + " meters.|You take the place of the decoy in the direction of your choice.";
            };
            // One | splits the story into two paragraphs.
            A_DecoyRing.FlavorText = "This technology originated on a small Mohmish outpost located in the mouth of an anchorspace channel from Centrias to Duosol. The concept was simple: participants would sign over everything they owned in a will, stepped into a small, unshielded pod, and were subjected to a form of roulette. Seven decoys and a pod containing the participant formed a ring, and a turret would randomly destroy one target. If the participant was destroyed, the Mohmil proprietors now owned his or her entire estate, but if they survived, they earned free accommodations in a casino on Duosol, in which most of them would end up losing everything they owned anyway.|The Duosol Shuffle, as it was called, preyed off the Centrians' weakness for gambling and potentially life-ending games. Unfortunately, The Duosol Shuffle had to be shut down, not because it'd claimed so many losers' lives during its several decades of operation, but because so many winners were dying as well. It had become popular for opportunist pirates to fire cluster bombs at their buddies during the roulette's operation, when they happened to own a copy of a drunkenly written will consigning all of the victim's estate to them. In fact, this practice had become so common that a bar just a jump upspin had started to print templates of wills on their napkins.";

            //A_DecoyFeint
            A_DecoyFeint.Description = delegate
            {
                // Fixed text describing both activation directions.
                return "Activating this ability in the direction in which you're facing will cause your ship to thrust forward and leave a decoy in your place.|Activating the ability in the opposite direction will cause you to come to an immediate stop and launch a decoy forward.";
            };
            A_DecoyFeint.FlavorText = "An old Valoraphim proverb: A feint is only as good as the reality of the threat it presents.";

            //A_ProjectDecoy
            A_ProjectDecoy.Description = delegate
            {
                // Duration is printed as stored.
                return "Generate a moving decoy that deflects projectiles with a lifetime of " + A_ProjectDecoy.Duration + " seconds.";
            };
            A_ProjectDecoy.FlavorText = "Fooling a machine is not difficult; it's a certainty. But the methods by which they are fooled are very precise, and the same technique can rarely trick two kinds of computers.|Taking this fact to heart, the Dicots that developed this piece of technology on Geysemar wanted to ensure that it would be useful regardless of the enemy it is deployed against. They designed it for deception and defense. Its duality is a natural extension of their own mind, which is half human and half quantum processor.";

            //A_TriMine
            A_TriMine.Description = delegate
            {
                // ProjectileDamage per mine and ProjectileImpactRadius print as stored. The count
                // of three is fixed text.
                return "Release three mines that deal " + A_TriMine.ProjectileDamage + " damage each in a radius of " + A_TriMine.ProjectileImpactRadius + " meters.";
            };
            A_TriMine.FlavorText = "The Centrians believe that a good mine is a terrible thing to waste. The ability to release in 360 degrees helps make every boom count.";

            //A_ShiftShields
            A_ShiftShields.Description = delegate
            {
                // The reduction is 1 − DamageMultiplier shown as a percent. For example, a
                // multiplier of 0.4 shows 60.
                return "Reduce the damage dealt to you from chosen direction by " + (1 - BuffManager.DSP_ShiftShield.DamageMultiplier) * 100 + " percent. Greatly reduces damage taken from chosen direction for a short duration.";
            };
            A_ShiftShields.FlavorText = "When this shielding technique was first introduced, it was sold with a slogan, which claimed that it was \"excellent in dogfights against single-opponents.\" Today, this bullet point comes accompanied by an asterisk, as there are many hulls that are capable of singlehandedly forming a pincer attack.";

            //A_CasterPulse
            A_CasterPulse.Description = delegate
            {
                // Fixed text. The speed burst and explosion size are not read from A_CasterPulse.
                return "Generate a burst of speed, accompanied by an explosion that deals damage to nearby enemies.";
            };
            A_CasterPulse.FlavorText = "The leadership and strategies of The Great Capstone, Diovox Soheren, are often credited for victory in the Veridian Schism, yet it could not have been won without the caster drive. Many would say the point is moot, since it was Diovox Soheren who invented the caster drive as well, but for a race that so prides itself on embodying its own history, cataloguing the facts of its bloodiest conflict should not be trivial. Its not that the Sophians don't remember the effects of this technology, quite the contrary; they're still written on the face of their homeworld, though it lies beneath the cold mask of the Solid City. The scars are willfully left unacknowledged.";

            //A_TelePot
            A_Telepotentiaton.Description = delegate
            {
                // Radius is used as the portal distance and printed as stored.
                return "Create a portal " + A_Telepotentiaton.Radius + " meters away. An image of your ship is sent in the direction of the portal. When it arrives, you are teleported to that location.";
            };
            A_Telepotentiaton.FlavorText = "The nefarious Sage, Julius Mavenbolt, is known as much for his saucy one-liners as he is for his phenomenal threadwidth. Once, after defeating an upstart CIR courier in mid-teleport, he said: \"It's a shame when kids fail to live up to their telepotential.\"";

            //A_FlickFlail
            A_FlickFlail.Description = delegate
            {
                // Only Duration is read. Four sentences are joined by three | markers.
                return "Fling a flail that damages and pushes enemies and destroys hostile projectiles on contact." +
                    "|The damage dealt by an impact is dependent on the inertia of the collision." +
                    "|The Space Flail will be active for " + A_FlickFlail.Duration + " seconds once deployed." +
                    "|Activating this ability while the Flail is out will fling the flail in desired direction.";
            };
            A_FlickFlail.FlavorText = "This is a mace in space - a space mace. Turn and look at the nearest clock. If the time is earlier than 9 p.m. - or you have no neighbors (that you care about) - feel free to scream in excitement.";

            //A_ElectricFlail
            A_ElectricFlail.Description = delegate
            {
                // Radius is rounded to whole meters with step 1. DamagePerTick is printed without
                // the tick interval, so the period is left unstated.
                return "Fling a flail that damages all enemies within " + MathUtil.RoundToNearestMultipleOf(A_ElectricFlail.Radius, 1) + " meters for " + A_ElectricFlail.DamagePerTick + " damage periodically.|The flail has a strong magnetic field that attracts enemy ships.";
            };
            A_ElectricFlail.FlavorText = "Ever wonder what would happen if you took the center part out of a plasma globe?";

            //A_DirectionalBlink
            A_DirectionalBlink.Description = delegate
            {
                // MultiplicationModuleRange is the AbilityManager value also used by
                // M_RocketOnARope and Passive_MultiplicationModule. Changing it changes all three
                // texts.
                return "Instantly teleport " + MultiplicationModuleRange + " meters in any direction, shifting your velocity.";
            };
            A_DirectionalBlink.FlavorText = "Pro: Allows instant teleportation in the direction of your choice.|Con: Can't fold space into a swan.";

            //A_DirectionalThrusters
            A_DirectionalThrusters.Description = delegate
            {
                // Fixed text. The thrust strength is not read.
                return "Generate thrust in any direction.";
            };
            A_DirectionalThrusters.FlavorText = "Not recommended for use in the space beyond the Seventh Ring. Thrust generated may mimic the movements of local fauna and encourage space sharks to ingest your hull.";

            //A_MineLayer
            A_MineLayer.Description = delegate
            {
                // NumMines, ProjectileDamage and LifetimeOfProjectile come from A_MineLayer and
                // print as stored.
                return "Launch a drone that lays " + A_MineLayer.NumMines + " mines in a row, dealing " + A_MineLayer.ProjectileDamage + " damage each with a lifespan of " + A_MineLayer.LifetimeOfProjectile + " seconds.";
            };
            A_MineLayer.FlavorText = "The Sophians have a saying: \"The most successful mine is one not detonated.\" Whether or not you subscribe to that belief, a wall of explosives is certainly a good deterrent.";

            //A_HeavySaw
            A_HeavySaw.Description = delegate
            {
                // Distance is the one-way run to the hub, printed as stored.
                return "Deploy a large saw blade that travels " + A_HeavySaw.Distance + " meters along a line to a hub before returning to the point of launch, dealing constant damage to enemies on contact.";
            };
            A_HeavySaw.FlavorText = "This tool was originally designed for use in Centrian scrapyards. Its purpose was to reduce derelict ships into more manageable scrap. As it happens, it works equally well on non-derelict ships - pilot and all.";

            //A_HeatShift
            A_HeatShift.Description = delegate
            {
                // Duration and ProjectileDamage come from A_HeatShift. The || puts the
                // heat-scaling note after an empty line.
                return "Consume heat to generate thrust in any direction.|For the next " + A_HeatShift.Duration + " second(s) after activation, leave a trail of plasma that deals " + A_HeatShift.ProjectileDamage + " per cluster.||Thrust generated is effected by current heat level, higher heat results in higher thrust.";
            };
            A_HeatShift.FlavorText = "A Mohmish proprietor of an intergalactic circus once attempted to set up a sort of bullfight that pitted a Type-99 Fighter class vessel against a captive space shark. The Type-99 was fitted with Heat Shift, so that a timely dodge could also act as an attack. Unfortunately the Mohmish pilot was reduced to \"shark rocks,\" but an important discovery was made: plasma acts as an appetite enhancer for space sharks in a manner similar to the chum of yore.";

            //A_DisruptorCone
            A_DisruptorCone.Description = delegate
            {
                // The disable time 0.5f is fixed in the text. Duration is the only stat read.
                return "Increase your stealth and project a cone in front of you that cloaks friendly entities and disrupts the stealth detection of hostiles. These effects last for " + A_DisruptorCone.Duration + " seconds." +
                    "|Friendlies affected by this ability also have a Gemini Beacon removed from them." +
                    "|Enemies affected by this ability are disabled for " + 0.5f + " seconds.";
            };
            A_DisruptorCone.FlavorText = "Space-age dirt in your eye.|Let's hope that your enemies are not space-age ninjas that become more powerful when blinded.";

            //A_StealthBomberStrike
            A_StealthBomberStrike.Description = delegate
            {
                // ProjectileDamage is rounded to whole numbers and TimeBetweenProjectiles to a
                // multiple of GlassCannonNerf. The three Rogues are fixed text.
                return "Call in three Rogues to go on a bombing run, firing projectiles that deal " + MathUtil.RoundToNearestMultipleOf(A_StealthBomberStrike.ProjectileDamage, 1) + " damage each every " + MathUtil.RoundToNearestMultipleOf(A_StealthBomberStrike.TimeBetweenProjectiles, GlassCannonNerf) + " second(s).";
            };

            //A_TargetLock
            A_TargetLock.Description = delegate
            {
                // 0.35 is a literal passed to ToPercent, so nothing is read from A_TargetLock.
                return "Amplifies damage dealt to target by " + MathUtil.ToPercent(0.35f, GlassCannonNerf) + " percent as well as impeding its cloaking.|Can only be active on one target at a time.";
            };

            //A_PIN
            A_PIN.Description = delegate
            {
                // Duration and Radius print as stored, and Radius is the selection range.
                return "Slow target nearest to activation direction for " + A_PIN.Duration + " seconds. This ability has a range of " + A_PIN.Radius + " meters.";
            };
            A_PIN.FlavorText = "Pivoting Inertia Nullifier.";

            Passive_Salvage.Description = delegate
            {
                // 0.1 is a literal passed to ToPercent. The reload percentage and haste duration
                // are described as rank-based and are not shown.
                return "Triggered when you or one of your deployables defeat a manned ship or destroy a structure.||Reload a percentage of all payloads and gain a " + MathUtil.ToPercent(0.1f, GlassCannonNerf) + " percent cooldown reduction to all payload abilities for a short period.||Reload percentage and haste duration is determined by rank of enemy defeated.";
            };
            Passive_Salvage.FlavorText = "It's like having a swarm of microscopic Mohmils under your employ.";

            Passive_DeadlyManuevers.Description = delegate
            {
                // Damage is printed as stored, the range is rounded with step 5, and 0.2 is a
                // literal passed to ToPercent.
                return "Automatically fire a rocket that deals " + Passive_DeadlyManuevers.ProjectileDamage + " damage with a range of " + MathUtil.RoundToNearestMultipleOf(Passive_DeadlyManuevers.MaxDistanceOfProjectile, 5) + " meters after using any movement ability. If the fired rocket hits, all movement abilities on cooldown have their cooldowns reduced by " + MathUtil.ToPercent(0.2f, GlassCannonNerf) + " percent.";
            };
            Passive_DeadlyManuevers.FlavorText = "These automated cannons were originally used to please crowds at Air Shows, popping off a firework in the middle of a fancy maneuver. They've been refitted with higher-grade explosives since then, but they're still crowd pleasers.";

            Passive_DeadlyBeacons.Description = delegate
            {
                // The high end is DamagePerBeacon × 4, so 15 per beacon prints from 15 to 60. The
                // factor 4 is fixed in this text.
                return "Planting a Beacon deals from " + Passive_DeadlyBeacons.DamagePerBeacon + " to " + (Passive_DeadlyBeacons.DamagePerBeacon * 4) + " to target.|The more Beacons the target contains, the higher the damage.";
            };
            Passive_DeadlyBeacons.FlavorText = "It's difficult to market Gemini Beacons to Centrias, which just so happens to be the largest weapons market in the universe. A Mohmish manufacturer developed this technology because they knew that Centrians don't want to wait to hurt someone. The addition of instant gratification has made Gemini Beacons the weapon of choice for Centrians with high-grade thinking gyros.";

            Passive_TacticalWeaponsBoost.Description = delegate
            {
                // 0.25 is a literal passed to ToPercent. Only Duration is read.
                return "All hostile abilities have their cooldowns reduced by " + MathUtil.ToPercent(0.25f, GlassCannonNerf) + " percent for " + Passive_TacticalWeaponsBoost.Duration + " seconds after you deal damage to an enemy's hull.";
            };
            Passive_TacticalWeaponsBoost.FlavorText = "If your opponent were a sick horse, this would be the shotgun you keep above the fireplace.";

            Passive_FeignDeath.Description = delegate
            {
                // 0.75 is a literal passed to ToPercent as the hull threshold for the trigger. The
                // || sets it after an empty line.
                return "Create a decoy that appears to be destroyed, while you enter maximum stealth and gain a burst of speed in the opposite direction of the attacker that triggered this effect.||This effect triggers when your hulls are damaged to below " + MathUtil.ToPercent(0.75f, GlassCannonNerf) + " percent.";
            };
            Passive_FeignDeath.FlavorText = "While it's true that people are less likely to kill you if they think you're already dead, the Feign Death Device was initially created to avoid love, not death. A winged Valoraphim royal was well loved by a Skwell maid, a rather large glop of goo. Being no lover of hair gel, the royal fled the gelatinous advances, but his maid would always find a way to drip into luggage and follow him wherever he went, from down in The Mire to the chaotic heights of The Blanket. He made sure she was watching when his ship appeared to blow. Although she corroded a hull with her tears, the royal was finally free.";

            Passive_MinorRepulsion.Description = delegate
            {
                // Fixed text. The field strength is not read.
                return "Creates a constant, weak repulsion field around your ship that pushes away hostile projectiles and enemy hulls.";
            };
            Passive_MinorRepulsion.FlavorText = "The closest thing to cheating...";

            Passive_AuxiliaryShielding.Description = delegate
            {
                // ShieldBackRatio is the value passed to ToPercent, and ShieldRegenDuration prints
                // as stored.
                return "Immediately boosts shields by " + MathUtil.ToPercent(Passive_AuxiliaryShielding.ShieldBackRatio, GlassCannonNerf) + " percent when they are penetrated and doubles their regeneration for " + Passive_AuxiliaryShielding.ShieldRegenDuration + " seconds.";
            };
            Passive_AuxiliaryShielding.FlavorText = "Auxillary Shielding hardly requires an inspiration, but if there was one for this system it would be the Shellican of Antica, a plucky little creature whose soft skin quickly turns into a second shell when the first is cracked. Two shells might seem like overkill elsewhere, but not on the black banks of the lava streams that cut throw the snow-capped mountains of Antica.";

            Passive_ImplosiveDeath.Description = delegate
            {
                // CooldownReductionRatio goes to ToPercent. The || separates the death effect from
                // the cooldown bonus.
                return "Creates a strong attraction field when your ship is destroyed.||Reduces cooldowns of all non-hostile field abilities found in the Mass Emitter by " + MathUtil.ToPercent(Passive_ImplosiveDeath.CooldownReductionRatio, GlassCannonNerf) + " percent.";
            };
            Passive_ImplosiveDeath.FlavorText = "Anyone who's said, \"if I die, I'm taking you with me,\" without a Gravectric Core was lying.";

            Passive_IgniteCore.Description = delegate
            {
                // ExplosionDamageRatio × 100 goes into the text with no rounding, so 0.5 prints as
                // 50. ExplosionRadiusMultiplier prints as stored.
                return "Creates an explosion at an enemy location when you destroy them, dealing " + (Passive_IgniteCore.ExplosionDamageRatio * 100) + " percent of their maximum shields and hulls combined. The radius of this explosion is " + Passive_IgniteCore.ExplosionRadiusMultiplier + " times the size of the entity destroyed.";
            };
            Passive_IgniteCore.FlavorText = "Turn overwhelming odds into a row of tottering dominos.";

            Passive_HeatWave.Description = delegate
            {
                // Fixed text. The ring damage and heat are not read.
                return "Fires a ring of plasma that damages and heats enemies when you are Overheated.";
            };
            Passive_HeatWave.FlavorText = "The Starfarer's Strand that courses through the blood of every Solarian allows them to subsist on most of the rocks and gases found throughout the universe, but it's not enough to stomach Antican Magma Apples. Not even a Valoraph with all their steely sphincters can handle them. Only an Antican can enjoy this phosphorescent melange of capsaicin, allyl isothiocyanate, and thermal energy. Things might be different if the genetic engineers of Duosol or Miraval could find a way to install a Critical Exhaust into their respective species' digestive systems, but as it stands neither can swallow one of these zesty apples without burning a new exit in their G.I. tract.";

            Passive_EMP.Description = delegate
            {
                // Fixed text. The pulse damage and energy added are not read.
                return "Discharge an Electromagnetic Pulse that damages and adds dangerous levels of energy to all nearby enemies when you are Overloaded.";
            };

            // Damage, Radius, TickInterval and Energy print as stored.
            // SecurityShieldingHealPerSecond is also a factor in Passive_SecurityShielding and
            // Passive_MendingDrive, so it scales all three texts.
            Passive_ArcingOverload.Description = delegate
            {
                // Extra energy per second is the Energy regen stat per capacity × EnergyRegen ×
                // SecurityShieldingHealPerSecond, rounded to a multiple of GlassCannonNerf. It
                // depends on the EquipmentManager table having an entry for Energy and Regen.
                return "Deal up to " + Passive_ArcingOverload.Damage + " damage to enemies within a " + Passive_ArcingOverload.Radius + " meter range every " + Passive_ArcingOverload.TickInterval + " seconds when you're Overloaded.|The more energy an opponent has, the more damage they will receive.|Struck enemies gain " + Passive_ArcingOverload.Energy + " energy.||Generate an additional " + MathUtil.RoundToNearestMultipleOf(EquipmentManager.StatPerCapacity[StatType.Energy][SubStatType.Regen] * Passive_ArcingOverload.EnergyRegen * SecurityShieldingHealPerSecond, GlassCannonNerf) + " energy per second when in an overcharged state.";
            };
            Passive_ArcingOverload.FlavorText = "This is certainly a dangerous way to zap someone, but as Master Not-So-Lao-Tsu once said: \"a coin cannot exist in three-dimensional space without two sides.\" The adage has since become famous, despite that when it was first uttered, a young pupil by the name of Julius Mavenbolt had quickly pointed out its inaccuracy.";

            Passive_ShedBeacons.Description = delegate
            {
                // Cooldown is printed as stored with the second(s) wording.
                return "Removes a Gemini Beacon from your ship every " + Passive_ShedBeacons.Cooldown + " second(s).";
            };
            Passive_ShedBeacons.FlavorText = "How to put six degrees of separation between you and a \"Beacon.\"";

            Passive_DumpPayload.Description = delegate
            {
                // CooldownReductionRatio goes to ToPercent. The || separates the two effects.
                return "Release a volley of mines and rockets, dealing damage over a large area, when your ship is destroyed.||Reduces cooldowns of payload abilities by " + MathUtil.ToPercent(Passive_DumpPayload.CooldownReductionRatio, GlassCannonNerf)  + " percent.";
            };
            Passive_DumpPayload.FlavorText = "If you pause to read the nearly indecipherable last will and testaments scrawled into the synthetic oak surfaces in Centrian bars, you will find that this device fulfills several of the most common requests.";

            Passive_MigrateBeacons.Description = delegate
            {
                // 1500f prints as 1500, so the migration range is fixed text.
                return "If an enemy that was still afflicted with Gemini Beacons is destroyed, transfer those Beacons to the closest enemy within a " + 1500f + " meter range.";
            };
            Passive_MigrateBeacons.FlavorText = "One of the tenets of the Ikani religion is that no one should have to pay for another's mistake, and it is for this reason that they consider the Gemini Migrator to be a sacrilegious weapon. Blowing up people who've earned it is entirely kosher.";

            Passive_PiercingBeacons.Description = delegate
            {
                // (DamageMultiplier − 1) × 100 comes from the BuffManager.DSN_PiercingGemini buff
                // rather than the passive, so a multiplier of 1.25 prints as 25.
                return "Each Beacon on a target amplifies the damage dealt to its aft by " + ((BuffManager.DSN_PiercingGemini.DamageMultiplier - 1) * 100) + " percent.";
            };
            Passive_PiercingBeacons.FlavorText = "Turn your beacons into nano-sized conspirators.";

            Passive_HarnessEnergy.Description = delegate
            {
                // The range of 1 to 5 orbs is fixed text.
                return "Generate 1 to 5 orbs with varying helpful properties upon destroying an enemy.|These orbs are attracted to your ship, and you receive their benefits when they reach you.";
            };
            Passive_HarnessEnergy.FlavorText = "It's not easy convincing most people to care about the environment or conservation when there's an entire universe of worlds to pillage and pollute, but even the most callused runners may find themselves avid recyclers thanks to the Kratonic Harvester.";

            Passive_MagneticAttraction.Description = delegate
            {
                // Fixed text. The field strength is not read.
                return "Generates a constant, weak field that attracts enemy hulls to you.";
            };
            Passive_MagneticAttraction.FlavorText = "This technology got its start in docking bays before it became militarized. Since then, magnetism has gained favor amongst Sages as a means for manipulating the velocity of ships. By rescripting the \"newtonic tetherae\" (yes, this is a legitimate preterscientific term) that impose the law of equal and opposite reactions, Sages are able to pull ships great distances and at great speeds consuming very little energy. This use of focused magnetic power is commonly referred to as \"carrot-on-a-stick magnetism.\" There are even stories of Sages using it to tow planets.";

            Passive_AvoidanceGyros.Description = delegate
            {
                // Each reduction is 1 − multiplier as a percent. The second figure is the extra
                // reduction applied only to area-of-effect damage.
                return "Reduce damage suffered by " + ((1 - BuffManager.AvoidanceGyroDmgMultiplier) * 100) + " percent and an additional " + ((1 - BuffManager.AvoidanceGyroAEDmgMultiplier) * 100) + " percent for area of effect abilities for " + AvoidanceGyroDuration + " second(s) after executing a Movement Ability.";
            };
            Passive_AvoidanceGyros.FlavorText = "There's plenty of wisdom in the old adage: \"if you can't beat 'em, join 'em,\" but you're not always going to be welcome - in which case you'd better avoid 'em.";

            Passive_StationaryCloaking.Description = delegate
            {
                // Fixed text. The speed threshold is described only in words.
                return "Automatically activates a minor cloaking device when your vessel comes to a near or complete stop.|The cloak is dropped as soon as the ship gathers speed.";
            };
            Passive_StationaryCloaking.FlavorText = "The Istreyans, with their seemingly endless leisure time, hosted a game of hide 'n' seek in space. They quickly discovered that without the gnarled nooks, opaque waterfalls, crowded fronds, sloping toadstools, and other inviting hidey holes, the game was not as much fun. In space, there is nowhere clever to hide, although hiding requires that you be clever - clever and still.";

            Passive_MinorDampeningField.Description = delegate
            {
                // Fixed text. The friction strength and field size are not read.
                return "Generates a constant, small field of weak friction around your hull.";
            };
            Passive_MinorDampeningField.FlavorText = "It's one thing to generate friction in space; it's entirely a different matter to create it without slowing yourself down, which is precisely what the engineers that designed this emitter have done... with one minor side-effect: a terrible stench. Luckily, most organisms are not designed to smell in space, one exception being asteroid hoppers, who are known to have one of the keenest olfactory senses in all of existence. Consequently, an Ionic Friction Emitter doubles as an asteroid hopper repellent.";

            Passive_CriticalTimeLoop.Description = delegate
            {
                // The 2 second rewind is an int literal. Only Cooldown is read.
                return "If you are destroyed, revert to the location and state you were in " + 2 + " seconds before.|This effect can only activate once every " + Passive_CriticalTimeLoop.Cooldown + " seconds.";
            };
            Passive_CriticalTimeLoop.FlavorText = "Automatically saving yourself from death may sound like a violation of combat etiquette, but you can't really cheat if there're no rules.";

            Passive_DEAD.Description = delegate
            {
                // Energy runs from one rank's ratio up to five ranks. For example, 0.04 per rank
                // prints 4 to 20 percent.
                return "Recharge from " + (Passive_DEAD.ReloadRatioPerRank * 100) + " to " + (Passive_DEAD.ReloadRatioPerRank * 100 * 5) + " percent of your maximum energy and gain a short energy regeneration buff after defeating an enemy.|The higher the rank of the ship defeated, the higher that the amount of energy regained will be.|Only triggered if defeated enemy is a manned ship or a structure.";
            };
            Passive_DEAD.FlavorText = "The Dimensional Energy Absorption Device was named by a programmer that grew tired of waiting for a writer's \"inspiration\".";

            Passive_ReflectedDecoy.Description = delegate
            {
                // 240f prints as 240, the fixed damage threshold. Duration comes from
                // Passive_ReflectedDecoy.
                return "Creates a decoy that mirrors your velocity when you deal " + 240f + " or more points of damage. Damage dealt beneath this amount has a chance to activate this ability.|The decoy generated has a " + Passive_ReflectedDecoy.Duration + " second lifespan.";
            };
            Passive_ReflectedDecoy.FlavorText = "The last son of the Vanagand family hunted down Sull Zerren, the bounty hunter responsible for the collapse of his father's criminal empire. As the story goes, Zerren allowed himself to be found one day, traveling in his preferred hull type, the R5 Ghost. He was armed with a variety of illusory devices, including a Perseus Projector. Vanagand said, \"Even divided among a dozen images, my hatred for you is without end.\" And although there may've been no limit to his anger, there was for his weapons. Today, only Sull Zerren remains to tell the tale.";

            Passive_ActiveLaserDefense.Description = delegate
            {
                // Radius is printed as stored. The chance is not shown.
                return "Has a chance to automatically destroy a hostile projectile within " + Passive_ActiveLaserDefense.Radius + " meters.";
            };
            Passive_ActiveLaserDefense.FlavorText = "Another one of the Sophian's failed efforts to regulate the Antican population. If it can't dissuade an Antican from mating, at least it can defend a ship from high yield warheads.";

            Passive_ReplaySalvo.Description = delegate
            {
                // Damage is printed as stored and the range is rounded with step 5.
                return "Whenever you hit an enemy with a rocket, Replay Salvo has a chance to launch another rocket at that target, dealing " + Passive_ReplaySalvo.ProjectileDamage + " damage with a range of " + MathUtil.RoundToNearestMultipleOf(Passive_ReplaySalvo.MaxDistanceOfProjectile, 5) + " meters.";
            };
            Passive_ReplaySalvo.FlavorText = "Like having a little guardian angel on your shoulder - if guardian angels were capricious imps with rocket launchers.";

            Passive_ReactiveShielding.Description = delegate
            {
                // The negative side is 1 − multiplier times −100. A multiplier above 1, such as
                // 1.15, prints 15.
                return "Reduce the damage you take by " + ((1 - BuffManager.DSP_Light_MediumSpread_WithFade.DamageMultiplier) * 100) + " percent after receiving damage.|The bonus is directional, and the opposite direction suffers a " + ((1 - BuffManager.DSN_VeryLight_MediumSpread_WithFade.DamageMultiplier) * -100) + " percent negative.|This effect can stack multiple times, and its duration is variable; suffering more damage will cause it to last longer.";
            };
            Passive_ReactiveShielding.FlavorText = "When smart piloting is not an option for you, smart shields may be your only hope.";

            Passive_EscapeThrusters.Description = delegate
            {
                // Fixed text. The burst strength is not read.
                return "Gain a short burst of speed whenever you take damage.";
            };
            Passive_EscapeThrusters.FlavorText = "There've been 134 Defensive Edge Conferences to date, but according to its Istreyan hosts, each one is special because it's the only Defensive Edge Conference taking place in its respective present.|It was in the respective present of the 84th conference that Doctor Swellgell of Skwellos introduced the Escape Thruster to applause and accolades. But when a stern-faced Sophian asked why the thrusters didn't fire before your ship was struck instead of after, the good doctor's only response was to dither awhile on stage before proceeding with his suddenly humble presentation.";

            Passive_ViolentImpulses.Description = delegate
            {
                // Fixed text. The damage-to-force ratio is not shown.
                return "Add a damaging effect to your Impulse Abilities, proportional to applied force.|The stronger the impulse, the more damage is dealt.";
            };
            Passive_ViolentImpulses.FlavorText = "How to spike your space punch.";

            Passive_DeceptiveWarheads.Description = delegate
            {
                // Multiplication binds tighter than string concatenation, so DecoyChance is scaled
                // before it is joined. 0.25 prints as 25.
                return "Your rockets have a " + Passive_DeceptiveWarheads.DecoyChance * 100 + " percent chance to create a decoy at point of impact.";
            };
            Passive_DeceptiveWarheads.FlavorText = "A good Spook pilot will tell you, if you want to break an enemy, start with their minds.";

            Passive_HarvestMineCores.Description = delegate
            {
                // DamageRatioPerSecond × 100 is printed unrounded, so 0.25 shows as 25 percent per
                // second.
                return "Increases a mine's damage by " + (Passive_HarvestMineCores.DamageRatioPerSecond * 100) + " percent per second. The bonus continues to accumulate until the end of the mine's lifespan.";
            };
            Passive_HarvestMineCores.FlavorText = "Patience is the hunter's virtue.";

            Passive_PeriliumPhasing.Description = delegate
            {
                // MaxAbsorbtion × 100 is the upper bound, so 0.5 prints as 50.
                return "Reduce the amount of damage received by up to " + (Passive_PeriliumPhasing.MaxAbsorbtion * 100) + " percent based on your current level of stealth against the target.";
            };
            Passive_PeriliumPhasing.FlavorText = "Much to the chagrin of Spook pilots everywhere, the saying, \"You can't hit what you can't see,\" isn't always true. Perilium Phasing helps mend your lost innocence.";

            Passive_PredatorSystem.Description = delegate
            {
                // DamageBonus × 100, so 0.5 prints as 50.
                return "Increase the damage dealt to unshielded hulls by " + (Passive_PredatorSystem.DamageBonus * 100) + " percent.";
            };
            Passive_PredatorSystem.FlavorText = "A good predator preys on the weak.";

            Passive_OpportuneBlows.Description = delegate
            {
                // MaxDamageBonus × 100 is the upper bound on the stealth-based bonus.
                return "Increase the amount of damage you deal by up to " + (Passive_OpportuneBlows.MaxDamageBonus * 100) + " percent based on your current level of stealth against that target.";
            };
            Passive_OpportuneBlows.FlavorText = "Honor not included.";

            Passive_KineticHarvest.Description = delegate
            {
                // The 50 percent is fixed text. Only Duration is read.
                return "Increase the damage you deal by 50 percent for " + Passive_KineticHarvest.Duration + " seconds after using a movement ability. This effect does not stack.";
            };
            Passive_KineticHarvest.FlavorText = "Valoraphs were known for manually flinging rockets at Sophian vessels as they scoured the asteroid field that was once Miraval. The boldest amongst them claimed that the strength with which they hurled the warheads actually made a difference on how much damage they dealt. The resistance was short lived, but their hopeful spirit is embodied by this weapon.";

            Passive_ZealShielding.Description = delegate
            {
                // The stack count is Duration / Cooldown, rounded to a whole number. For example,
                // 6 / 2 gives 3 stacks.
                return "Reduce the amount of damage you receive by " + 10 + " percent for " + Passive_ZealShielding.Duration + " seconds after a successful melee attack. This effect can stack " + MathUtil.RoundToNearestMultipleOf(Passive_ZealShielding.Duration / Passive_ZealShielding.Cooldown, 1) + " times.";
            };
            Passive_ZealShielding.FlavorText = "What is the difference between magic and science? In the case of this technology, not much.";

            Passive_ImprovedPhotocell.Description = delegate
            {
                // (DamageMultiplier − 1) × 100, so a multiplier of 1.25 prints as 25.
                return "Increases damage you deal with laser abilities by " + ((Passive_ImprovedPhotocell.DamageMultiplier - 1) * 100) + " percent.";
            };
            Passive_ImprovedPhotocell.FlavorText = "Be the sun and make ants of your opponents with this magnifying glass.";

            Passive_AmplifyRig.Description = delegate
            {
                // Same form as Passive_ImprovedPhotocell, reading Passive_AmplifyRig's own
                // multiplier.
                return "Increases damage you deal with Mining Rig abilities by " + ((Passive_AmplifyRig.DamageMultiplier - 1) * 100) + " percent.";
            };
            Passive_AmplifyRig.FlavorText = "Said one Centrian to the other, \"Science is great! I can't believe that this one mod can make my lasers, flames, whips, chains, whistles, and yo-yos all more hurtful.\"";

            Passive_EfficientManuevers.Description = delegate
            {
                // Fixed text. The adjusted rate is not shown.
                return "Inverts the energy and heat cost of movement abilities at an adjusted rate.";
            };
            Passive_EfficientManuevers.FlavorText = "Comes included with a large \"Hybrid\" decal, so you can let people know that you are a conscientious pilot who cares about energy conservation. An ampere not used to melt an opponent is an ampere wasted.";

            Passive_EfficientCannon.Description = delegate
            {
                // The parentheses make the subtraction happen before scaling, so a CostMultiplier
                // of 0.75 prints as 25.
                return "Reduces the activation cost of Fixed Cannon abilities by " + (1 - Passive_EfficientCannon.CostMultiplier) * 100 + " percent.";
            };
            Passive_EfficientCannon.FlavorText = "The mark of a professional is an interest in the actual cost of murder.";

            Passive_OptimizedRig.Description = delegate
            {
                // Same form as Passive_EfficientCannon, reading Passive_OptimizedRig's own
                // CostMultiplier.
                return "Reduces the activation cost of Mining Rig abilities by " + (1 - Passive_OptimizedRig.CostMultiplier) * 100 + " percent.";
            };

            Passive_AdvancedAntiMinePlating.Description = delegate
            {
                // (1 − DamageMultiplier) × 100, so a multiplier of 0.5 prints as 50.
                return "Reduces the damage taken from mines by " + (1 - Passive_AdvancedAntiMinePlating.DamageMultiplier) * 100 + " percent.";
            };
            Passive_AdvancedAntiMinePlating.FlavorText = "And you thought this game was a remake of Asteroids, when it was actually Minesweeper all along.";

            Passive_AdvancedAvoidancePlating.Description = delegate
            {
                // Same reduction form, reading Passive_AdvancedAvoidancePlating's own multiplier.
                return "Reduce the damage suffered from area of effect abilities by " + (1 - Passive_AdvancedAvoidancePlating.DamageMultiplier) * 100 + " percent.";
            };
            Passive_AdvancedAvoidancePlating.FlavorText = "Why would you ever not calibrate your Inertial Breakers?";

            Passive_AntiMinePlating.Description = delegate
            {
                // Same mine-damage reduction form as the advanced plating, reading this passive's
                // own multiplier.
                return "Reduces the damage taken from mines by " + (1 - Passive_AntiMinePlating.DamageMultiplier) * 100 + " percent.";
            };
            Passive_AntiMinePlating.FlavorText = "You have all of space, and you can't manage to avoid a glowing orb a few meters in diameter?";

            Passive_MirroredPlating.Description = delegate
            {
                // Same reduction form, applied to laser damage through Passive_MirroredPlating's
                // own multiplier.
                return "Reduces the damage taken from lasers by " + (1 - Passive_MirroredPlating.DamageMultiplier) * 100 + " percent.";
            };
            Passive_MirroredPlating.FlavorText = "This plating was developed on Narcissia as a way of beautifying their ships. It turned out to be quite useful at deflecting high frequency light.";

            Passive_AvoidancePlating.Description = delegate
            {
                // Same reduction form, reading Passive_AvoidancePlating's own multiplier.
                return "Reduce the damage suffered from area of effect abilities by " + (1 - Passive_AvoidancePlating.DamageMultiplier) * 100 + " percent.";
            };
            Passive_AvoidancePlating.FlavorText = "If you want to kill me, the least you can do is be personal about it.";

            Passive_AntiProjectilePlating.Description = delegate
            {
                // This one passes 1 − DamageMultiplier to ToPercent with GlassCannonNerf instead
                // of multiplying by 100 inline.
                return "Reduces the damage taken from projectiles by " + MathUtil.ToPercent(1 - Passive_AntiProjectilePlating.DamageMultiplier, GlassCannonNerf) + " percent.";
            };
            Passive_AntiProjectilePlating.FlavorText = "This technology is illegal on Quatron, which just so happens to be the headquarters of The Society for the Preservation of Nano-Synthetic Lifeforms.";

            Passive_MeleePlating.Description = delegate
            {
                // Same reduction form, reading Passive_MeleePlating's own multiplier.
                return "Reduces the damage taken from melee abilities by " + (1 - Passive_MeleePlating.DamageMultiplier) * 100 + " percent.";
            };

            // FlavorText is set before Description here. The order does not matter because the two
            // are separate properties.
            Passive_AdvancedMeleePlating.FlavorText = "The developer of this defensive technology famously once had time to crack a hatch in the middle of a dogfight against a plucky Mohmish grappler. \"Excuse me,\" he said, \"do you have a permit for that drill?\" The Mohmil did not, and he'd have plenty of time to consider his transgression in a tight cube of scrap orbiting a Centrian junkyard.";

            // Same reduction form, reading Passive_AdvancedMeleePlating's own multiplier.
            Passive_AdvancedMeleePlating.Description = delegate
            {
                return "Reduces the damage taken from melee abilities by " + (1 - Passive_AdvancedMeleePlating.DamageMultiplier) * 100 + " percent.";
            };

            Passive_QuickenCannon.Description = delegate
            {
                // CooldownReductionRatio is scaled before joining because * binds tighter than +,
                // so 0.25 prints as 25.
                return "Reduce the cooldown of all Fixed Cannon abilities by " + Passive_QuickenCannon.CooldownReductionRatio * 100 + " percent.";
            };
            Passive_QuickenCannon.FlavorText = "Tired of waiting on light?";

            Passive_QuickenRig.Description = delegate
            {
                // Same form as Passive_QuickenCannon, reading Passive_QuickenRig's own ratio.
                return "Reduce the cooldown of all Mining Rig abilities by " + Passive_QuickenRig.CooldownReductionRatio * 100 + " percent.";
            };
            Passive_QuickenRig.FlavorText = "On Quatron, this modification is called Supplemental Servos, as the word \"redundant\" was considered to be insensitive to servos.";

            Passive_SiphonRig.Description = delegate
            {
                // SiphonRatio is passed to ToPercent.
                return "Your shields are charged by " + MathUtil.ToPercent(Passive_SiphonRig.SiphonRatio, GlassCannonNerf) + " percent of the damage dealt by your melee abilities.";
            };
            Passive_SiphonRig.FlavorText = "There can be no vampires in space; the suns are always out.";

            Passive_GrapplingStrikes.Description = delegate
            {
                // Duration is the length of the grapple, printed as stored.
                return "Your melee abilities will also connect a " + Passive_GrapplingStrikes.Duration + " second grapple on any enemies they hit.";
            };
            Passive_GrapplingStrikes.FlavorText = "Several hundred years ago, Spartias, one of the smallest moons in the Centrian system, was hollowed by the Double-Fisted Piston Entertainment Company. The walls of this shell were shielded and reinforced with ferrekondite before being lined with seats. It now serves as a giant, spherical arena for Grappler combat. Although the arena is hundreds of kilometers in diameter, the speed at which these ships are capable of moving makes these fights close-quarters. Grappling Pitons were mandatory on all hull load outs to reduce collision damage against the arena walls. Throughout many centuries of operation, Spartias has only seen the death of a few thousand spectators, which is remarkably low for any Centrian sporting event.";

            Passive_DampeningStrikes.Description = delegate
            {
                // Fixed text. The friction strength is not read.
                return "Add a friction effect to all of your melee abilities.";
            };
            Passive_DampeningStrikes.FlavorText = "It takes a great deal of science to make space sticky.";

            Passive_PiercingStrikes.Description = delegate
            {
                // Reads the same BuffManager.DSN_VeryLight_MediumSpread_WithFade multiplier that
                // Passive_ReactiveShielding uses for its negative side. Here (DamageMultiplier −
                // 1) × 100, so 1.25 prints as 25.
                return "Your melee abilities increase the damage dealt to an enemy by " + ((BuffManager.DSN_VeryLight_MediumSpread_WithFade.DamageMultiplier - 1) *100) + " percent for " + Passive_PiercingStrikes.Duration + " seconds in the direction in which they were struck.|This effect can stack multiple times.";
            };
            Passive_PiercingStrikes.FlavorText = "There was a saying on ancient Earth: \"When you are wronged, turn the other cheek.\" It seems particularly poignant when discussing this weapon.";

            Passive_DampeningWarheads.Description = delegate
            {
                // Duration is printed as stored.
                return "Add a mild friction effect to all of the rockets you fire. This effect has a duration of " + Passive_DampeningWarheads.Duration + " seconds.";
            };
            Passive_DampeningWarheads.FlavorText = "On the edges of known space, there exists a race of planet-sized life forms known as Jovians. These ravenous gas giants hurl themselves from star system to star system, using a form of elasticized gravity. When they've devoured enough matter, a small moon erupts from one of their poles and is corralled by the parent using a constant stream of Io-Static atmosphere. This technology existed before the discovery these grand beings, but it was perfected after years of research in extrannular space.";

            Passive_ArachnidWarheads.Description = delegate
            {
                // FDuration and GDuration are each stated per DamagePerDuration damage. With an
                // FDuration of 1 and DamagePerDuration of 50, a 150 damage hit reads as 3 seconds
                // of snare, a sum left to the reader.
                return "Add a friction effect to all of the rockets you fire. Enemies are snared for " + Passive_ArachnidWarheads.FDuration + " seconds per " + Passive_ArachnidWarheads.DamagePerDuration + " damage your rockets deal them." + 
                    "||Any enemy within " + Passive_ArachnidWarheads.Range + " meters of target struck by a rocket is grappled toward target. The grappling effect lasts " + Passive_ArachnidWarheads.GDuration + " seconds per " + Passive_ArachnidWarheads.DamagePerDuration + " damage dealt.";
            };
            Passive_ArachnidWarheads.FlavorText = "Arachnid Warheads are also known as Centrian Speed Bumps. It takes a lot of SAM sites equipped with these warheads to ensure Centrians obey the speed limit.";

            Passive_DampeningMineCores.Description = delegate
            {
                // Duration is printed as stored.
                return "Add a friction effect to all of the mines you deploy. This effect lasts " + Passive_DampeningMineCores.Duration + " seconds.";
            };
            // Three literals joined with +, the later two starting with |, give three paragraphs.
            Passive_DampeningMineCores.FlavorText = "This device was developed by none other than Sam Dolucre, the Solarian merchant responsible for developing Dolucre Street in Mammon." + 
                "|Today, Dolucre Street is renown as the universe's premier marketplace. It owes its success to a very simple strategy: allowing only two shops of a kind, placed across the street from one another. In order to replace one of these shops, a prospective businessman must be able to propose a model to sell equal or better quality goods at a reduced price. The margin of profit has become exceedingly low due to competition, but the flow of customers is such that the locations are highly coveted." + 
                "|Dolucre has since become the richest man in the third ring, but his aesthetic is still Centrian. He has a smile like a cracked geode.";

            Passive_DisablingMineCores.Description = delegate
            {
                // Fixed text. The damage-to-disable ratio is not shown.
                return "Add a short disabling effect to all of the mines you deploy. Disable duration determined by damage dealt.";
            };
            // The second literal starts with |, so the closing line stands alone.
            Passive_DisablingMineCores.FlavorText = "Originally it was mines equipped with Gorgon Mine Cores that regulated the speed of traffic in the skies above Centrias. Such barbaric methods are no longer employed." + 
                "|Today they use guided missiles.";

            Passive_MobileCannon.Description = delegate
            {
                // Fixed text. The burst strength is not read.
                return "Gain a short burst of speed after dealing damage with a Fixed Cannon ability.";
            };
            Passive_MobileCannon.FlavorText = "Also known as the Mohmish Shoot 'n' Scoot.";

            // This passive supplies its own GetDescription method instead of an inline delegate.
            Passive_StellarWindFunnels.Description = Passive_StellarWindFunnels.GetDescription;
            Passive_StellarWindFunnels.FlavorText = "Stellar Wind Funnels can provide your ship with an endless supply of energy. Older models were capable of overloading a vessel's power core. This was particularly a problem for conventional autopilots. An overload prevention mechanism was added to the device after a Centrian, who was using a Photocaster as an exhaust system, accidently shotgun-blasted a diplomatic vessel as he slept, nearly causing an intergalactic incident. When reached for a comment the Centrian said: \"Thankfully it was a Mohmish ambassador and not someone important.\"";

            // Assigns a method group instead of an anonymous method. GetDescription must fit the
            // Description delegate type, and its text is built inside that method.
            Passive_SteadfastShielding.Description = Passive_SteadfastShielding.GetDescription;
            Passive_SteadfastShielding.FlavorText = "Roughly every two decades, Midorans enter a short period of torpor. Their ferny hair wraps around them, and their fruits shrink to buds. Their plump white skin turns harder than ferrekondite, and they come to rest as statues in forests of their peers. It was this event that led a Polyhapteran that visited Midore every Sunspot Festival to develop Steadfast Shielding for personal use. The prototype protected his orb-like body as he rested; since then the technology has been adapted to benefit entire ships.";

            // Same method-group form. The text comes from
            // Passive_VentilationSystem.GetDescription.
            Passive_VentilationSystem.Description = Passive_VentilationSystem.GetDescription;
            Passive_VentilationSystem.FlavorText = "This technology is anything but trivial in space where there's no air to carry away heat. In fact, this device is an advanced piece of Valoraphim bioengineering. It's an adaptation of the organ that helps them respire in the void.";

            Passive_EnergyShield.Description = delegate
            {
                // The text opens with DamageAbsorbedRatio × 100, which becomes text when joined to
                // the following string, so 0.5 prints as 50 percent.
                return (Passive_EnergyShield.DamageAbsorbedRatio * 100) + " percent of damage taken is instead deducted from your energy reserves at an adjusted cost.";
            };
            Passive_EnergyShield.FlavorText = "There's no need to transfer more energy to your shields if you can direct damage to your energy.";

            Passive_AbsorbantShield.Description = delegate
            {
                // DamageConversionRatio × 100, so 0.25 prints as 25.
                return "Add energy equal to " + (Passive_AbsorbantShield.DamageConversionRatio * 100) + " percent of the damage you take to your energy reserves.";
            };
            Passive_AbsorbantShield.FlavorText = "Suiro shielding is the fruit of one of Tsubasa's side projects. He is quoted as having said, \"Attacks are an enemy's effort to transfer energy to you. This technology transforms hostility into generosity.\"";

            Passive_ThermalShield.Description = delegate
            {
                // Same form as Passive_EnergyShield, reading Passive_ThermalShield's own ratio.
                return (Passive_ThermalShield.DamageAbsorbedRatio * 100) + " percent of damage taken is instead deducted from your heat levels at an adjusted cost.";
            };
            Passive_ThermalShield.FlavorText = "One Mohmil asked the other: \"What would happen if a ship with these shields were hit by Molten Exhaust Beam?\" His friend stroked his whiskers at length and replied: \"Many, many, science...\"";

            Passive_ThermalWarheads.Description = delegate
            {
                // DamageToStatConversionRatio × 100, so 0.5 prints as 50.
                return "Add an effect to your rockets that heats enemies by " + (Passive_ThermalWarheads.DamageToStatConversionRatio * 100) + " percent of their damage.";
            };
            Passive_ThermalWarheads.FlavorText = "It would be easy to make some pun about getting your opponents all heated up with this weapon... but let's not.";

            Passive_ThermalMineCores.Description = delegate
            {
                // Same form as Passive_ThermalWarheads, reading the mine passive's own ratio.
                return "Add an effect to your mines that heats enemies by " + (Passive_ThermalMineCores.DamageToStatConversionRatio * 100) + " percent of their damage.";
            };
            Passive_ThermalMineCores.FlavorText = "In keeping with the long-standing, Solarian tradition of coupling barbeques with fireworks when celebrating an independence day, Centrians fling flanks of meat at low-yield mines equipped with Thermal Cores and have fully-cooked steaks in seconds. However, since there is no formal government on Centrias, each neighborhood, family, or even individual may claim an anniversary of independence from one another whenever they please, resulting in year-round explosions littering the chockablock streets.";

            Passive_SappingWarheads.Description = delegate
            {
                // Sapping ratios are stored as negative values, so multiplying by −100 prints a
                // positive percent.
                return "Add an effect to your rockets that reduces an enemy's energy by " + (Passive_SappingWarheads.DamageToStatConversionRatio * -100) + " percent of their damage.";
            };
            Passive_SappingWarheads.FlavorText = "A weaponized demotivational poster.";

            Passive_SappingMineCores.Description = delegate
            {
                // Same −100 scaling as Passive_SappingWarheads, reading the mine passive's own
                // ratio, so a stored −0.25 prints as 25.
                return "Add an effect to your mines that reduces an enemy's energy by " + (Passive_SappingMineCores.DamageToStatConversionRatio * -100) + " percent of their damage.";
            };
            // A second literal starting with | puts the explanation in its own paragraph.
            Passive_SappingMineCores.FlavorText = "Are you one of those people who find the universe so wide and wonderful that they don't see a need to question something like this, or are you one of those people who stop to ask how exactly a weapon can drain its victim's energy? Since you're reading this - and I hope you don't have a photocaster pistol to your head - I'll assume you're the latter. Glad you asked." + 
                    "|This device works very much like a physical virus. Hosts of nanomachines infiltrate a ship's power core and tap directly into its flow of energy. Then, balancing themselves into two equal teams, they begin a sort of tug-of-war. It only takes a few milliseconds for the ship's antibodies to deal with these athletic intruders, but by then the power core will have effectively arm wrestled itself out of a good portion of energy.";

            Passive_ChargedWarheads.Description = delegate
            {
                // DamageToStatConversionRatio × 100 with no sign change, since the charged ratio
                // adds energy.
                return "Add an effect to your rockets that increases an enemy's energy by " + (Passive_ChargedWarheads.DamageToStatConversionRatio * 100) + " percent of their damage.";
            };
            Passive_ChargedWarheads.FlavorText = "Famous last words: \"Now why would someone use a weapon that actually gives me more power?\"";

            Passive_ChargedMineCores.Description = delegate
            {
                // Same form as Passive_ChargedWarheads, reading the mine passive's own ratio.
                return "Add an effect to your mines that increases an enemy's energy by " + (Passive_ChargedMineCores.DamageToStatConversionRatio * 100) + " percent of their damage.";
            };
            Passive_ChargedMineCores.FlavorText = "Be careful that your weapons don't turn into power-ups.";

            Passive_EmpoweredWarheads.Description = delegate
            {
                // 20 is an int literal, so the bonus shown never follows a field.
                return "Increase the damage dealt of all the rockets you fire by " + 20 + " percent.";
            };
            Passive_EmpoweredWarheads.FlavorText = "Despite their other keen senses, the Ikani weapons manufacturers that produce this technology are deaf. One shot, and you'd know it. But if you're not an Ikan or a Valoraph, with their cochlear sphincters, you'll be happy to know that every module comes included with a box of earplugs that can be molded into almost any shape or size of ear. But if you're a Skwell, who listens with every membrane of your body, you're out of luck.";

            Passive_AdvancedThermalWarheads.Description = delegate
            {
                // The Advanced variants reuse the base passive's ratio × 1.5 rather than a value
                // of their own. Only this line truncates to an int, so the other Advanced lines
                // may print decimals.
                return "Add an effect to your rockets that heats enemies by " + (int)(Passive_ThermalWarheads.DamageToStatConversionRatio * 1.5f  * 100) + " percent of their damage.";
            };
            // A second literal opening with | adds the closing joke as its own paragraph.
            Passive_AdvancedThermalWarheads.FlavorText = "It would be easy to make some pun about getting your opponents all heated up with this weapon... but let's not." + 
                "|What? You heard that joke before? How much did you pay for this game? Quit complaining!";

            Passive_EmpoweredMineCores.Description = delegate
            {
                // 50 is an int literal, fixed in the text.
                return "Increase the damage dealt of all the mines you deploy by " + 50 + " percent.";
            };
            Passive_EmpoweredMineCores.FlavorText = "Murder is cheaper in bulk.";

            Passive_AdvancedThermalMineCores.Description = delegate
            {
                // The ratio × 1.5 × 100 is not truncated here, so 0.5 prints as 75 and a ratio
                // that does not scale to a whole number prints its decimals.
                return "Add an effect to your mines that heats enemies by " + (Passive_ThermalMineCores.DamageToStatConversionRatio * 1.5f * 100) + " percent of their damage.";
            };
            Passive_AdvancedThermalMineCores.FlavorText = "The best way to improve a mine's \"fire\"power... See? Now you're glad we didn't make these kind of puns with the other heat-mods.";

            Passive_AdvancedSappingWarheads.Description = delegate
            {
                // Applies the same × 1.5 to Passive_SappingWarheads' ratio with −100, so a stored
                // −0.5 prints as 75.
                return "Add an effect to your rockets that reduces an enemy's energy by " + (Passive_SappingWarheads.DamageToStatConversionRatio * 1.5f * -100) + " percent of their damage.";
            };
            Passive_AdvancedSappingWarheads.FlavorText = "A weapon without power is about as useful as a degree in chicken dentistry.";

            Passive_AdvancedSappingMineCores.Description = delegate
            {
                // Mine version of the line above, reading Passive_SappingMineCores' ratio.
                return "Add an effect to your mines that reduces an enemy's energy by " + (Passive_SappingMineCores.DamageToStatConversionRatio * 1.5f * -100) + " percent of their damage.";
            };

            Passive_AdvancedChargedWarheads.Description = delegate
            {
                // Passive_ChargedWarheads' ratio × 1.5 × 100, so 0.5 prints as 75.
                return "Add an effect to your rockets that increases an enemy's energy by " + (Passive_ChargedWarheads.DamageToStatConversionRatio * 1.5f * 100) + " percent of their damage.";
            };
            Passive_AdvancedChargedWarheads.FlavorText = "The Solarians are a species in constant search for more energy. They've made energy drinks, energy shots, energy gum, candy, powders, goo, ice cream, and just about everything else, so why not energy missiles?";

            Passive_AdvancedChargedMineCores.Description = delegate
            {
                // Mine version, reading Passive_ChargedMineCores' ratio × 1.5.
                return "Add an effect to your mines that increases an enemy's energy by " + (Passive_ChargedMineCores.DamageToStatConversionRatio * 1.5f * 100) + " percent of their damage.";
            };
            Passive_AdvancedChargedMineCores.FlavorText = "Cunning pilots may run into these on purpose, but even more cunning pilots will want them to do just that.";
            
            Passive_Overcharger.Description = delegate
            {
                // Fixed text with no stat read.
                return "Allows regular energy regeneration to continue into an Overcharged state.";
            };
            Passive_Overcharger.FlavorText = "If you don't have an Overcharger, you could be wasting perfectly good energy regen.";

            Passive_HeatDeflectPlating.Description = delegate
            {
                // 1 − Multiplier goes to ToPercent, so a Multiplier of 0.75 passes 0.25.
                return "Reduces heat transfer from external sources by " + MathUtil.ToPercent((1 - Passive_HeatDeflectPlating.Multiplier), GlassCannonNerf) + " percent.";
            };
            Passive_HeatDeflectPlating.FlavorText = "Tempraflect shielding plays a vital role in the universal economy. It allows stellar foundries to withstand the tremendous heat of star's corona, and it is in these facilities that the vast majority of plex in circulation is generated.";

            Passive_InsulatedPerlite.Description = delegate
            {
                // Same heat-transfer wording and form as Passive_HeatDeflectPlating, reading
                // Passive_InsulatedPerlite's own Multiplier.
                return "Reduces heat transfer from external sources by " + MathUtil.ToPercent((1 - Passive_InsulatedPerlite.Multiplier), GlassCannonNerf) + " percent.";
            };

            Passive_InsulatedPlating.Description = delegate
            {
                // Same form again, reading Passive_InsulatedPlating's own Multiplier.
                return "Reduces heat transfer from external sources by " + MathUtil.ToPercent((1 - Passive_InsulatedPlating.Multiplier), GlassCannonNerf) + " percent.";
            };

            Passive_ResistivePlating.Description = delegate
            {
                // Energy-transfer version of the plating form, reading Passive_ResistivePlating's
                // own Multiplier.
                return "Reduces energy transfer from external sources by " + MathUtil.ToPercent((1 - Passive_ResistivePlating.Multiplier), GlassCannonNerf) + " percent.";
            };

            Passive_Ohmwrecker.Description = delegate
            {
                // Same energy-transfer form, reading Passive_Ohmwrecker's Multiplier.
                return "Reduces energy transfer from external sources by " + MathUtil.ToPercent((1 - Passive_Ohmwrecker.Multiplier), GlassCannonNerf) + " percent.";
            };
            Passive_Ohmwrecker.FlavorText = "Kiss the ring.";

            Passive_GroundPlating.Description = delegate
            {
                // Same energy-transfer form, reading Passive_GroundPlating's Multiplier.
                return "Reduces energy transfer from external sources by " + MathUtil.ToPercent((1 - Passive_GroundPlating.Multiplier), GlassCannonNerf) + " percent.";
            };

            Passive_RapidRockets.Description = delegate
            {
                // CooldownReductionRatio goes to ToPercent.
                return "Reduces cooldown on all rocket abilities by " + MathUtil.ToPercent(Passive_RapidRockets.CooldownReductionRatio, GlassCannonNerf) + " percent.";
            };

            Passive_GeminiMineCores.Description = delegate
            {
                // Fixed text. The number of beacons per impact is not shown.
                return "All of your mines add Gemini Beacons on impact.";
            };

            Passive_DisruptingWeaponry.Description = delegate
            {
                // Fixed text. The amount of stealth gained is not shown.
                return "All damage you deal increases your stealth level.";
            };
            Passive_DisruptingWeaponry.FlavorText = "Turns every rocket into an interstellar eye-gouge.";

            Passive_LaserAmp.Description = delegate
            {
                // DamageMultiplier − 1 goes to ToPercent, so a multiplier of 1.25 passes 0.25.
                return "Increases damage done by laser abilities by " + MathUtil.ToPercent(Passive_LaserAmp.DamageMultiplier - 1, GlassCannonNerf) + " percent.";
            };
            Passive_LaserAmp.FlavorText = "Just as with guitars, you need an amp to properly rock some lasers.";

            Passive_MeleeAmp.Description = delegate
            {
                // Same form as Passive_LaserAmp for melee, reading Passive_MeleeAmp's own
                // multiplier.
                return "Increases damage done by melee abilities by " + MathUtil.ToPercent(Passive_MeleeAmp.DamageMultiplier - 1, GlassCannonNerf) + " percent.";
            };

            Passive_AEAmp.Description = delegate
            {
                // Same form for area of effect damage, reading Passive_AEAmp's multiplier.
                return "Increases damage done by area of effect abilities by " + MathUtil.ToPercent(Passive_AEAmp.DamageMultiplier - 1, GlassCannonNerf) + " percent.";
            };

            Passive_DamageAmp.Description = delegate
            {
                // Same form for all abilities, reading Passive_DamageAmp's multiplier.
                return "Increases damage done by all abilities by " + MathUtil.ToPercent(Passive_DamageAmp.DamageMultiplier - 1, GlassCannonNerf) + " percent.";
            };

            Passive_MinorQuicken.Description = delegate
            {
                // CooldownReductionRatio goes to ToPercent directly, since it is stored as the
                // reduction itself.
                return "Reduces cooldown of all abilities by " + MathUtil.ToPercent(Passive_MinorQuicken.CooldownReductionRatio, GlassCannonNerf) + " percent.";
            };

            Passive_QuickenDeployables.Description = delegate
            {
                // Fixed text. The haste strength is not read.
                return "Grants a minor haste effect to all of your deployables.";
            };

            Passive_AnchorDeployables.Description = delegate
            {
                // The 10 percent is typed into the text, and nothing is read from the passive.
                return "Anchors your deployables in place, making them nearly impervious to external forces that would move them. Your deployables will also take 10 percent less damage from all sources.";
            };

            Passive_EmergencyPayload.Description = delegate
            {
                // Cooldown is printed as stored.
                return "Fully replenishes payload of an ability that has exhausted its payload.|This effect can only occur once every " + Passive_EmergencyPayload.Cooldown + " seconds.";
            };
            Passive_EmergencyPayload.FlavorText = "There are rumors that certain Mohmish trash clans used freshly born hutchlings as thread points for automated restockers. The CIR has looked into these reports, as they would be in contravention of the No Sentient Batteries Act, but they've found no grounds for prosecution. Still, the Mohmils are known for their slyness. If there's any truth behind the hearsay, it would mean that they've found a way to convert their salty milk into warheads.";

            Passive_RapidGyros.Description = delegate
            {
                // CooldownReductionRatio goes to ToPercent.
                return "Reduces cooldown of movement abilities by " + MathUtil.ToPercent(Passive_RapidGyros.CooldownReductionRatio, GlassCannonNerf) + " percent.";
            };
            Passive_RapidGyros.FlavorText = "For those who need to go faster... faster.";

            Passive_TopGun.Description = delegate
            {
                // The stack cap of 7 is an int literal, not a field.
                return "Reduces cooldown of movement, projectile, laser, and melee abilities each time you defeat a manned ship.|This effect can stack up to " + 7 + " times and is removed upon death.";
            };
            Passive_TopGun.FlavorText = "Does not improve beach volleyball skills.";

            Passive_WeaponizedExhaust.Description = delegate
            {
                // DamageBoostRatio goes to ToPercent. The heat consumed is not shown.
                return "Your weapons consume a small amount of heat to increase their damage by " + MathUtil.ToPercent(Passive_WeaponizedExhaust.DamageBoostRatio, GlassCannonNerf) + " percent.";
            };
            Passive_WeaponizedExhaust.FlavorText = "Like a toaster oven for bullets.";

            Passive_ThermalConduction.Description = delegate
            {
                // Fixed text. The chain falloff is described, not computed.
                return "Whenever you apply heat to an enemy target, the heat is also applied to nearby enemies.|This effect chains between enemies with diminishing returns.";
            };
            Passive_ThermalConduction.FlavorText = "Thermal conduction is a natural phenomenon; it requires no technology to manifest, except across the void of space.";

            Passive_FocusedBeams.Description = delegate
            {
                // DamageToStatConversionRatio goes to ToPercent.
                return "All damage caused by laser abilities also apply heat equal to " + MathUtil.ToPercent(Passive_FocusedBeams.DamageToStatConversionRatio, GlassCannonNerf) + " percent of damage caused.";
            };

            Passive_DeployableAuxThrusters.Description = delegate
            {
                // Fixed text. The follow speed is not read.
                return "Grants all of your deployables with auxiliary thrusters, allowing them to follow you.";
            };
            Passive_DeployableAuxThrusters.FlavorText = "Sure it's slow, but they're so darn cute!";

            Passive_BattleHardenedDeployables.Description = delegate
            {
                // Fixed text. The rank bonuses are not shown.
                return "Improves the accuracy and response time of your deployables.|Your deployables will also gain \"ranks\" each time they get a kill, making them stronger.";
            };
            Passive_BattleHardenedDeployables.FlavorText = "Everyone wants their turrets to be smarter, but not too smart, or they'll start forming unions demanding larger power cells and better shielding.";

            Passive_AgileDeployment.Description = delegate
            {
                // CooldownReductionRatio goes to ToPercent. The increase of one to max active is
                // fixed wording.
                return "Reduces the cooldown of deployment abilities by " + MathUtil.ToPercent(Passive_AgileDeployment.CooldownReductionRatio, GlassCannonNerf) + " percent and increases all deployment abilities' max active by one.|Also increases the rotation speed of your deployables.";
            };
            Passive_AgileDeployment.FlavorText = "Like a canister of neon-flavored energy soda for your turret pals.";

            Passive_ProximityPlating.Description = delegate
            {
                // DamageReduction goes to ToPercent as the upper bound on the proximity-based
                // reduction.
                return "Reduces all damage received up to " + MathUtil.ToPercent(Passive_ProximityPlating.DamageReduction, GlassCannonNerf) + " percent based on proximity to damage dealer.";
            };
            Passive_ProximityPlating.FlavorText = "The quote, \"Keep your friends close and your enemies closer,\" has never been more literal.";

            Passive_Overkill.Description = delegate
            {
                // DamageBoostRatio goes to ToPercent.
                return "Increases damage you deal by " + MathUtil.ToPercent(Passive_Overkill.DamageBoostRatio, GlassCannonNerf) + " percent when in an Overcharged state.";
            };
            Passive_Overkill.FlavorText = "Warning: May result in excessive face-melting.";

            Passive_UnstableBarrier.Description = delegate
            {
                // DamageAbsorbedRatio goes to ToPercent. The share deducted from energy is not
                // shown.
                return "Reduces damage received by " + MathUtil.ToPercent(Passive_UnstableBarrier.DamageAbsorbedRatio, GlassCannonNerf) + " percent when in overcharged state. A small percentage of damage absorbed is deducted from energy.";
            };
            Passive_UnstableBarrier.FlavorText = "The Arc Barrier not only protects you from hostile fire, it also prevents you from overloading your core, making it a great choice for pilots whose thread hasn't tired of their brains and bodies yet.";

            Passive_RapidImpulses.Description = delegate
            {
                // CooldownReductionRatio goes to ToPercent, and the second line explains impulse
                // abilities.
                return "Lowers cooldown of impulse abilities by " + MathUtil.ToPercent(Passive_RapidImpulses.CooldownReductionRatio, GlassCannonNerf) + " percent.|Impulse abilities are typically used to push away opponents and hostile projectiles.";
            };
            Passive_RapidImpulses.FlavorText = "Makes you almost as repulsive as a number 2 from Peh-Peh's Papuseria and Mine Depot.";

            Passive_DICE.Description = delegate
            {
                // DamageConversionRatio goes to ToPercent.
                return "Converts " + MathUtil.ToPercent(Passive_DICE.DamageConversionRatio, GlassCannonNerf) + " percent of damage dealt to energy.";
            };
            Passive_DICE.FlavorText = "The Dimensional Impact Conversion Engine is like space-vampirism; just don't expect tweenage girls to write fan fiction about you.";

            Passive_PersistentCloak.Description = delegate
            {
                // Fixed text. The stealth amount is not read.
                return "Grants stealth, which makes the ship harder to see and target.";
            };
            Passive_PersistentCloak.FlavorText = "Disappearing a ship in the middle of the void is the easy part; keeping it hidden from scanners requires a microfilm coat of perlite.";

            Passive_RIPPER.Description = delegate
            {
                // Fixed text with no stat read.
                return "Remove all beacons and enter full stealth upon killing an opponent.|Additionally, all stealth and movement abilities have their cooldowns immediately finished.";
            };
            Passive_RIPPER.FlavorText = "RIPPER is not an acronym; it's just written in caps as part of a deranged marketing campaign.";

            Passive_RecycleBeacons.Description = delegate
            {
                // RecycleChance goes to ToPercent.
                return "Whenever a beacon you own is removed, it has a " + MathUtil.ToPercent(Passive_RecycleBeacons.RecycleChance, GlassCannonNerf) + " percent chance of being reapplied.";
            };
            Passive_RecycleBeacons.FlavorText = "Murder just became one subatomic particle more environment friendly.";

            Passive_AdvancedLaserAmp.Description = delegate
            {
                // Same form as Passive_LaserAmp, reading Passive_AdvancedLaserAmp's own
                // multiplier.
                return "Increases damage done by laser abilities by " + MathUtil.ToPercent(Passive_AdvancedLaserAmp.DamageMultiplier - 1, GlassCannonNerf) + " percent.";
            };
            Passive_AdvancedLaserAmp.FlavorText = "Lasers don't kill people; lasers with advanced laser amps kill people -- or so the marketing slogan goes.";

            Passive_AdvancedAEAmp.Description = delegate
            {
                // Same form as Passive_AEAmp, reading Passive_AdvancedAEAmp's multiplier.
                return "Increases damage done by area of effect abilities by " + MathUtil.ToPercent(Passive_AdvancedAEAmp.DamageMultiplier - 1, GlassCannonNerf) + " percent.";
            };
            Passive_AdvancedAEAmp.FlavorText = "For weapons of mass destruction and fireworks displays.";

            Passive_AdvancedDamageAmp.Description = delegate
            {
                // Same form as Passive_DamageAmp, reading Passive_AdvancedDamageAmp's multiplier.
                return "Increases damage done by all abilities by " + MathUtil.ToPercent(Passive_AdvancedDamageAmp.DamageMultiplier - 1, GlassCannonNerf) + " percent.";
            };
            Passive_AdvancedDamageAmp.FlavorText = "If you don't want one of these, you probably have no need for a weapons node altogether.";

            Passive_Ultimamp.Description = delegate
            {
                // DamageMultiplier − 1 goes to ToPercent, read from Passive_Ultimamp.
                return "Increases damage done by area of effect abilities by " + MathUtil.ToPercent(Passive_Ultimamp.DamageMultiplier - 1, GlassCannonNerf) + " percent.";
            };

            Passive_HostileQuicken.Description = delegate
            {
                // CooldownReductionRatio goes to ToPercent.
                return "Reduces cooldown of hostile abilities by " + MathUtil.ToPercent(Passive_HostileQuicken.CooldownReductionRatio, GlassCannonNerf) + " percent.";
            };
            Passive_HostileQuicken.FlavorText = "Consult your nearest neuro-HUD if you can't figure out which abilities are hostile. Remember: Nero is always \"Nearo.\"|This message brought to you by Nero.";

            Passive_SHARE.Description = delegate
            {
                // The text opens with the ToPercent result, and joining it to the string that
                // follows turns it into text.
                return MathUtil.ToPercent(Passive_SHARE.RerouteRatio, GlassCannonNerf) + " percent of damage dealt to you is redistributed evenly among your deployables and vice versa.";
            };
            Passive_SHARE.FlavorText = "S.H.A.R.E. stands for Shield Harmonic Alignment Redistrubtion Engine and is an excellent example of what happens when the acronym matters more than what it stands for.";

            Passive_GeminiWarheads.Description = delegate
            {
                // Fixed text. The chance per damage is not shown.
                return "Rocket Abilities have a chance to add Gemini Beacons based on damage.";
            };

            Passive_MercurialMineCores.Description = delegate
            {
                // CooldownReductionRatio goes to ToPercent.
                return "Lowers cooldowns of Mine Abilities by " + MathUtil.ToPercent(Passive_MercurialMineCores.CooldownReductionRatio, GlassCannonNerf) + " percent.";
            };

            Passive_MendingManeuvers.Description = delegate
            {
                // Fixed text. The shield boost amount is not shown.
                return "Get a small boost to your shields each time you activate a Movement Ability.";
            };

            // Method-group assignment like Passive_StellarWindFunnels. No FlavorText is set for
            // this passive.
            Passive_AgileShielding.Description = Passive_AgileShielding.GetDescription;

            Passive_EfficientHostility.Description = delegate
            {
                // 1 − CostMultiplier goes to ToPercent, so a CostMultiplier of 0.75 passes 0.25.
                return "Reduces the cost of all hostile abilities by " + MathUtil.ToPercent(1f - Passive_EfficientHostility.CostMultiplier, GlassCannonNerf) + " percent.";
            };

            Passive_SiphonWarheads.Description = delegate
            {
                // SiphonRatio goes to ToPercent.
                return "When you deal damage with a Rocket Ability, you are healed for " + MathUtil.ToPercent(Passive_SiphonWarheads.SiphonRatio, GlassCannonNerf) + " percent of the damage dealt.";
            };

            Passive_SiphonMineCores.Description = delegate
            {
                // Mine version, reading Passive_SiphonMineCores' own SiphonRatio.
                return "When you deal damage with a Mine Ability, you are healed for " + MathUtil.ToPercent(Passive_SiphonMineCores.SiphonRatio, GlassCannonNerf) + " percent of the damage dealt.";
            };

            Passive_Fortifications.Description = delegate
            {
                // The stack cap of 5 is an int literal. HealModPerStack goes to ToPercent.
                return "Gain an effect that slightly reduces the damage you suffer and increases the damage you deal every time you defeat a manned ship.|This effect can stack up to " + 5 + " times and is removed upon death.|You and your pets heal others for " + MathUtil.ToPercent(Passive_Fortifications.HealModPerStack, GlassCannonNerf) + " percent more per stack.";
            };

            Passive_Shroud.Description = delegate
            {
                // The stack cap of 5 is an int literal, and the rest is fixed text over three |
                // markers.
                return "Gain a \"Shroud\" charge each time you defeat a manned ship.|Shroud charges increase damage and add siphoning effects to attacks made from behind an enemy as well as reducing damage taken from area of effect attacks.|If dealt damage that would destroy your ship while under the effects of Shroud charges, the charges are consumed and you regain a portion of your shields and hulls based on the number of stacks.|This effect can stack up to " + 5 + " times.";
            };

            Passive_ResonantSaw.Description = delegate
            {
                // MaxStacks is read from the passive, unlike the fixed caps above. SiphonPerStack
                // goes to ToPercent.
                return "Gain a field that deals periodic damage in a short radius around you every time you defeat a manned ship.|This aura can stack up to " + Passive_ResonantSaw.MaxStacks + " times and is removed upon death.|You are healed " + MathUtil.ToPercent(Passive_ResonantSaw.SiphonPerStack, GlassCannonNerf) + " percent of the damage you deal per stack.";
            };

            Passive_CollisionPlating.Description = delegate
            {
                // CollisionPlatingMultiplier is an AbilityManager value, not a field of the
                // passive. 1 − it goes to ToPercent.
                return "Reduces damage taken from environmental collisions by " + MathUtil.ToPercent(1 - CollisionPlatingMultiplier, GlassCannonNerf) + " percent.";
            };

            Passive_CrashPlating.Description = delegate
            {
                // Same form, reading the AbilityManager value CrashPlatingMultiplier.
                return "Reduces damage taken from environmental collisions by " + MathUtil.ToPercent(1 - CrashPlatingMultiplier, GlassCannonNerf) + " percent.";
            };

            Passive_DeployableAvoidancePlating.Description = delegate
            {
                // Same form, reading DeployableAvoidanceDmgMultiplier from AbilityManager.
                return "Reduces area of effect damage taken by your deployables by " + MathUtil.ToPercent(1 - DeployableAvoidanceDmgMultiplier, GlassCannonNerf) + " percent.";
            };

            Passive_Chronodrive.Description = delegate
            {
                // Fixed text with no stat read.
                return "Grants you a substantial mobility buff whenever anyone activates Time Levee, be they friend or foe.";
            };

            Passive_InertialPlating.Description = delegate
            {
                // Same form, reading InertialPlatingMultiplier from AbilityManager.
                return "Reduces damage taken from environmental collisions and impulse abilities by " + MathUtil.ToPercent(1 - InertialPlatingMultiplier, GlassCannonNerf) + " percent.";
            };

            Passive_FlyingFortress.Description = delegate
            {
                // Fixed text. The increase of one is typed in.
                return "Increases all deployment abilities' max active by one.";
            };

            Passive_SlipPlating.Description = delegate
            {
                // The percent shown is taken from ShroudMaxSiphon, not from any value on
                // Passive_SlipPlating.
                return "Reduces duration of all debuffs that impair movement or make you lose control of your ship by " + MathUtil.ToPercent(ShroudMaxSiphon, GlassCannonNerf) + " percent.";
            };

            Passive_SteadfastThread.Description = delegate
            {
                // 0.25 is a literal passed to ToPercent.
                return "Reduces duration of all debuffs that disable or disarm your ship by " + MathUtil.ToPercent(0.25f, GlassCannonNerf) + " percent.";
            };

            Passive_ReliableWeaponry.Description = delegate
            {
                // 0.75 is a literal passed to ToPercent.
                return "Reduces duration of all debuffs that disarm your ship by " + MathUtil.ToPercent(0.75f, GlassCannonNerf) + " percent.";
            };

            Passive_SelflessSupport.Description = delegate
            {
                // Two AbilityManager values: 1 − SelflessSupportReceiveMultiplier for the penalty
                // and SelflessSupportDealMultiplier − 1 for the bonus, both passed to ToPercent.
                return "Reduces healing you and your deployables receive by " + MathUtil.ToPercent(1.0f - SelflessSupportReceiveMultiplier, GlassCannonNerf) + " percent, but increases the healing you and your deployables deal to other allies by " + MathUtil.ToPercent(SelflessSupportDealMultiplier - 1.0f, GlassCannonNerf) + " percent.";
            };

            Passive_MendingPerlite.Description = delegate
            {
                // MendingPerliteMultiplier − 1 goes to ToPercent.
                return "Increases healing received by " + MathUtil.ToPercent(MendingPerliteMultiplier - 1.0f, GlassCannonNerf) + " percent.";
            };

            Passive_FallbackShielding.Description = delegate
            {
                // 0.33 is a literal passed to ToPercent.
                return "Reduce damage received whenever you're are disabled or disarmed by " + MathUtil.ToPercent(0.33f, GlassCannonNerf) + " percent.";
            };

            Passive_SecurityShielding.Description = delegate
            {
                // SecurityShieldingHealPerSecond is printed as stored. It is also a factor in
                // Passive_ArcingOverload and Passive_MendingDrive.
                return "You are healed " + SecurityShieldingHealPerSecond + " points per second while you are disabled or disarmed.";
            };

            Passive_Amplifier.Description = delegate
            {
                // CooldownReductionRatio goes to ToPercent.
                return "Reduces cooldowns of sage abilities by " + MathUtil.ToPercent(Passive_Amplifier.CooldownReductionRatio, GlassCannonNerf) + " percent.";
            };

            Passive_MendingBeacons.Description = delegate
            {
                // MendingBeaconsHeal is an AbilityManager value, printed as stored.
                return "You are healed " + MendingBeaconsHeal + " points anytime a gemini beacon you own is consumed or removed.";
            };

            Passive_PhasedPerlite.Description = delegate
            {
                // 1 − PhasedPerliteMultiplier goes to ToPercent as the upper bound.
                return "Reduce damage received from area of effect abilities by up to " + MathUtil.ToPercent(1.0f - PhasedPerliteMultiplier, GlassCannonNerf) + " percent depending on current stealth level.";
            };


            // HPRatio goes to ToPercent as the share of total health.
            Passive_Continuity.Description = delegate
            {
                // The interval is rounded to hundredths for display.
                return "Limits damage taken to " + MathUtil.ToPercent(Passive_Continuity.HPRatio, GlassCannonNerf) + " percent of your total health every " + MathUtil.RoundToNearestMultipleOf(Passive_Continuity.Interval, 0.01f) + " seconds.";
            };

            // MaxMitigation goes to ToPercent.
            Passive_BouncePlating.Description = delegate
            {
                return "Reduces damage taken from environmental collisions by " + MathUtil.ToPercent(Passive_BouncePlating.MaxMitigation, GlassCannonNerf) + " percent for a short period after activating a movement ability.";
            };

            // Radius is printed as stored.
            Passive_Battery.Description = delegate
            {
                // Per-second rates are the per-tick amount / TickInterval, rounded to whole
                // numbers. For example, 5 per 0.5 s gives 10.
                return "All allies within " + Passive_Battery.Radius + " meters gain " + MathUtil.RoundToNearestMultipleOf(Passive_Battery.EnergyPerTick / Passive_Battery.TickInterval, 1) + " energy per second.";
            };

            // Same per-second derivation as Passive_Battery, using HealPerTick over TickInterval,
            // so 5 per 0.5 seconds gives 10.
            Passive_SupportSystems.Description = delegate
            {
                return "All allies, excluding yourself, within " + Passive_SupportSystems.Radius + " meters are healed " + MathUtil.RoundToNearestMultipleOf(Passive_SupportSystems.HealPerTick / Passive_SupportSystems.TickInterval, 1) + " points per second.";
            };

            // Radius is printed as stored, and 1 − DamageMultiplier goes to ToPercent.
            Passive_Guardian.Description = delegate
            {
                return "All allies, excluding yourself, within " + Passive_Guardian.Radius + " meters take " + MathUtil.ToPercent(1 - Passive_Guardian.DamageMultiplier, GlassCannonNerf) + " percent less damage.";
            };

            // SolitaireMultiplier − 1 goes to ToPercent.
            Passive_Solitaire.Description = delegate
            {
                return "All damage you deal is increased by " + MathUtil.ToPercent(SolitaireMultiplier - 1, GlassCannonNerf) + " percent as long as you have no active deployables.";
            };

            // 0.15 is a literal passed to ToPercent twice, once for each effect.
            Passive_TempralTuning.Description = delegate
            {
                return "Deal " + MathUtil.ToPercent(0.15f, GlassCannonNerf) + " percent more and receive " + MathUtil.ToPercent(0.15f, GlassCannonNerf) + " percent less damage whenever time is slowed.";
            };

            // FirebrandMultiplier − 1 goes to ToPercent as the upper bound.
            Passive_Firebrand.Description = delegate
            {
                return "Deal up to " + MathUtil.ToPercent(FirebrandMultiplier - 1, GlassCannonNerf) + " percent more damage to targets based on their heat levels.";
            };

            //Passive_Mothership
            Passive_Mothership.Description = delegate
            {
                // Four figures: PetDamageMultiplier − 1, 1 − DamageReductionMultiplier and 1 −
                // PetMitigationMultiplier from the passive, and 0.2 as a literal, all passed to
                // ToPercent. Two || markers leave empty lines between the three parts.
                return "Increases damage dealt by your pets by " + MathUtil.ToPercent(Passive_Mothership.PetDamageMultiplier - 1, GlassCannonNerf) + " percent, while lowering damage you deal by " + MathUtil.ToPercent(1 - Passive_Mothership.DamageReductionMultiplier, GlassCannonNerf) + " percent.||Whenever an enemy destroys one of your pets you deal " + MathUtil.ToPercent(0.2f, GlassCannonNerf) + " percent more damage for " + Passive_Mothership.Duration + " seconds.||Your pets take " + MathUtil.ToPercent(1 - Passive_Mothership.PetMitigationMultiplier, GlassCannonNerf) + " percent less damage.";
            };

            // 0.25 is a literal for the damage dealt bonus.
            Passive_GlassCannon.Description = delegate
            {
                // The damage taken increase is GlassCannonNerf itself, and the same value is
                // passed as the rounding step.
                return "Increases all damage you deal by " + MathUtil.ToPercent(0.25f, GlassCannonNerf) + " percent. However, all damage dealt to you is increased by " + MathUtil.ToPercent(GlassCannonNerf, GlassCannonNerf) + " percent.";
            };

            // HawkMax − 1 goes to ToPercent as the upper bound.
            Passive_Hawk.Description = delegate
            {
                return "Increases damage dealt by up to " + MathUtil.ToPercent(HawkMax - 1, GlassCannonNerf) + " percent depending on your current speed.";
            };

            // ReinforcedPlatingMultiplier is an AbilityManager value, not a field of the passive.
            Passive_ReinforcedPlating.Description = delegate
            {
                // Unlike the other plating passives, this multiplier is shown directly rather than
                // as 1 − multiplier.
                return "Reduces damage dealt to your hulls by " + MathUtil.ToPercent(ReinforcedPlatingMultiplier, GlassCannonNerf) + " percent.";
            };

            // 1.0 is a literal for the radius increase, and ShieldAmpMitigate goes to ToPercent.
            Passive_ShieldAmplifier.Description = delegate
            {
                return "Increases the radius of your shields by " + MathUtil.ToPercent(1.0f, GlassCannonNerf) + " percent, and reduces damage dealt to your shields by " + MathUtil.ToPercent(ShieldAmpMitigate, GlassCannonNerf) + " percent.";
            };

            // CooldownReductionRatio goes to ToPercent.
            Passive_AuxProjectors.Description = delegate
            {
                return "Reduces the cooldown of Hologram abilities by " + MathUtil.ToPercent(Passive_AuxProjectors.CooldownReductionRatio, GlassCannonNerf) + " percent.";
            };
            Passive_AuxProjectors.FlavorText = "This message is intended for sampling with the 87th of a Polyhapteran's 120 senses, the sense of \"flext,\" which permits for the direct tasting of flavor text. This text's flavor: a lightly pangalactic, mostly Janxy blast of golden gargle.";

            // Fixed text with no stat read.
            Passive_BlackSnake.Description = delegate
            {
                return "Grants immunity to the effects of Sage Sight.";
            };

            // The 90 percent is typed into the text. Only Duration is read.
            Passive_StubbornThread.Description = delegate
            {
                return "Prevents damage that would cause your ship to be destroyed and reduces damage received by 90 percent for " + Passive_StubbornThread.Duration + " seconds afterward.";
            };

            // Radius is printed as stored, and HealRatio goes to ToPercent.
            Passive_PrismPlating.Description = delegate
            {
                return "All allies within " + Passive_PrismPlating.Radius + " meters are healed " + MathUtil.ToPercent(Passive_PrismPlating.HealRatio, GlassCannonNerf) + " percent of any healing you receive.";
            };

            // 0.5 is a literal passed to ToPercent. DamagePerDuration sets how much damage buys a
            // second of effect.
            Passive_CorrosiveStrikes.Description = delegate
            {
                return "Enemy ships receive " + MathUtil.ToPercent(0.5f, GlassCannonNerf) + " percent less healing for a second per " + (Passive_CorrosiveStrikes.DamagePerDuration) + " damage you deal them with a melee ability. This effect can stack.";
            };

            // 0.5 is a literal passed to ToPercent, and (int)2 prints as 2.
            Passive_CorrosiveBeacons.Description = delegate
            {
                return "Enemy ships receive " + MathUtil.ToPercent(0.5f, GlassCannonNerf) + " percent less healing for " + (int)2 + " second(s) after you place a gemini beacon on them. This effect can stack.";
            };

            // The per-second figure is MaxHeatPerTick / TickInterval rounded to whole units, so 4
            // per 0.5 seconds gives 8.
            Passive_HeatBleed.Description = delegate
            {
                return "Heat all enemies within " + Passive_HeatBleed.Radius + " meters by up to " + MathUtil.RoundToNearestMultipleOf(Passive_HeatBleed.MaxHeatPerTick / Passive_HeatBleed.TickInterval, 1) + " units per second depending on your current heat levels.";
            };

            // 0.25 is a literal passed to ToPercent, and 6f prints as 6.
            Passive_SwiftSoul.Description = delegate
            {
                return "Reduce the cooldown of all abilities by " + MathUtil.ToPercent(0.25f, GlassCannonNerf) + " percent for " + 6f + " seconds after activating a Sage Ability.";
            };

            // SalvationHealAmount is an AbilityManager value, printed as stored.
            Passive_Salvation.Description = delegate
            {
                return "You are healed " + SalvationHealAmount + " every time you activate a Sage Ability.";
            };

            // 10f prints as 10, fixed in the text.
            Passive_Transcendence.Description = delegate
            {
                return "You are healed " + 10f + " per second as long as you don't have a Sage Ability on cooldown.";
            };

            // 0.25 is a literal passed to ToPercent.
            Passive_Persistence.Description = delegate
            {
                return "Reduces duration of all debuffs that impair movement by " + MathUtil.ToPercent(0.25f, GlassCannonNerf) + " percent.";
            };

            // Shares the SecurityShieldingHealPerSecond factor with Passive_SecurityShielding, so
            // retuning it changes this text too.
            Passive_MendingDrive.Description = delegate
            {
                // The regen is MaxRegen × SecurityShieldingHealPerSecond, rounded with +0.5.
                return "You are healed " + (int)(Passive_MendingDrive.MaxRegen * SecurityShieldingHealPerSecond + 0.5f) + " per second as long as your afterburners are not active.";
            };

            // 0.2 is a literal passed to ToPercent. ShieldScrambleSiphon is the AbilityManager
            // value for the heal.
            Passive_ScrambleShields.Description = delegate
            {
                return "Enemy ships shields' regen " + MathUtil.ToPercent(0.2f, GlassCannonNerf) + " percent slower for a second per " + (Passive_ScrambleShields.DamagePerDuration) + " damage you deal them. This effect can stack.||You are healed " + MathUtil.ToPercent(ShieldScrambleSiphon, GlassCannonNerf) + " percent of damage you deal.";
            };

            // (int)30 prints as 30, fixed in the text.
            Passive_Healograms.Description = delegate
            {
                return "You are healed " + (int)30 + " whenever you create a decoy.";
            };

            // CloakAndDaggerMultiplier − 1 goes to ToPercent as the upper bound.
            Passive_CloakAndDagger.Description = delegate
            {
                return "Deal up to " + MathUtil.ToPercent(CloakAndDaggerMultiplier - 1.0f, GlassCannonNerf) + " percent more damage when damage is dealt from behind target.";
            };

            // 0.333 is a literal passed to ToPercent.
            Passive_Entanglement.Description = delegate
            {
                return "All movement impairing debuffs you or your pets apply last " + MathUtil.ToPercent(0.333f, GlassCannonNerf) + " percent longer.";
            };

            // 1 − Mitigation and Amplifier − 1 both go to ToPercent.
            Passive_ImpulseControl.Description = delegate
            {
                return "Reduce severity of enemy impulses by " + MathUtil.ToPercent(1.0f - Passive_ImpulseControl.Mitigation, GlassCannonNerf) + " percent.||Deal " + MathUtil.ToPercent(Passive_ImpulseControl.Amplifier - 1.0f, GlassCannonNerf) + " percent more damage with Impulse Abilities.";
            };

            // Fixed text. The chance per damage is not shown.
            Passive_GeminiStrikes.Description = delegate
            {
                return "Melee Abilities have a chance to add Gemini Beacons based on damage.";
            };

            // The sentence begins with the ToPercent result.
            Passive_ThermalCircuits.Description = delegate
            {
                // ConversionRatio is negated because it is stored as a negative value.
                return MathUtil.ToPercent(-Passive_ThermalCircuits.ConversionRatio, GlassCannonNerf) + " percent of your energy regen also acts as cooling.";
            };

            // (int)5 prints as 5, fixed in the text.
            Passive_MendingPayloads.Description = delegate
            {
                return "You are healed " + (int)5 + " every time you fire a payload based projectile.";
            };

            // (int)30 prints as 30, fixed in the text.
            Passive_AdditionModule.Description = delegate
            {
                return "All math ability projectiles deal an additional " + (int)30 + " damage.";
            };

            // DivisionModuleSiphon is an AbilityManager value. The half returned is fixed wording.
            Passive_DivisionModule.Description = delegate
            {
                return "All math ability projectiles siphon " + DivisionModuleSiphon + " energy on hit, returning half to you.";
            };

            // (int)10 prints as 10, fixed in the text.
            Passive_SubtractionModule.Description = delegate
            {
                return "All math ability projectiles heal you " + (int)10 + " per hit.";
            };

            // Method-group assignment. The text comes from
            // Passive_StellarShielding.GetDescription.
            Passive_StellarShielding.Description = Passive_StellarShielding.GetDescription;

            // 0.5 is a literal passed to ToPercent. The range is the shared
            // MultiplicationModuleRange.
            Passive_MultiplicationModule.Description = delegate
            {
                return "All math ability projectiles deal " + MathUtil.ToPercent(0.5f, GlassCannonNerf) + " percent damage to all enemies within " + MultiplicationModuleRange + " meters on hit.";
            };

            // 0.5 is a literal passed to ToPercent.
            Passive_Economizer.Description = delegate
            {
                return "Engines, afterburners, and inertial dampeners no longer generate heat or cost energy to run.|All movements and laser abilities have their costs reduced by " + MathUtil.ToPercent(0.5f, GlassCannonNerf) + " percent.";
            };
            
            #endregion

            #region Sages

            //Sage_MartyrField
            Sage_MartyrField.Description = delegate
            {
                // Fixed text. The heal amount is not shown.
                return "Creates a field around the user. Whenever a friendly is damaged within the field, all other friendlies within the field are healed.";
            };

            //Sage_SageCircle
            Sage_SageCircle.Description = delegate
            {
                // Duration is read, 0.75 is a literal passed to ToPercent, and (int)1 prints as 1.
                return "Creates a barrier that deflects most projectiles and lasers, lasting " + Sage_SageCircle.Duration + " seconds. All damage you recieve is reduced by " + MathUtil.ToPercent(0.75f, GlassCannonNerf) + " percent for " + (int)1 + " second(s) after activation.";
            };

            //Sage_SageSurge
            Sage_SageSurge.Description = delegate
            {
                // Duration is read, and 0.5 is a literal passed to ToPercent. The || separates the
                // transfer reduction.
                return "Immediately dissipate all heat and recharge energy to max as well as replenishing all payloads. All abilities activated for the next " + Sage_SageSurge.Duration + " seconds are free of cost.||Reduces energy and heat transfer from external sources by " + MathUtil.ToPercent(0.5f, GlassCannonNerf) + " percent while active.";
            };
            // The FlavorText for Sage_SageSurge is two words.
            Sage_SageSurge.FlavorText = "Liquid Schwartz.";

            //Sage_TimeSwell
            Sage_TimeSwell.Description = delegate
            {
                // Fixed text. The slow factor is not shown.
                return "Slows the flow of time. The Sage who activated this ability is able to act more quickly than others.";
            };

            //Sage_Break
            Sage_Break.Description = delegate
            {
                // 0.75 is a literal passed to ToPercent, and (int)3 prints as 3.
                return "Removes all negative effects acting on your ship.||" +
                        "Reduces energy and heat transfer from external sources by " + MathUtil.ToPercent(0.75f, GlassCannonNerf) + " percent for " + (int)3 + " seconds after activation.";
            };

            //Sage_Sight
            Sage_Sight.Description = delegate
            {
                // Radius and Duration print as stored. The 10 percent is typed into the text.
                return "All enemies within " + Sage_Sight.Radius + " meters are unable to enter Stealth or Target Jam for " + Sage_Sight.Duration + " seconds. All enemies under the effects of Sage Sight take 10 percent more damage.";
            };

            //Sage_Wave
            Sage_Wave.Description = delegate
            {
                // Fixed text. The wave strength is not read.
                return "Create a massive wave of force that repels all enemies and enemy projectiles.";
            };

            //Sage_Nova
            Sage_Nova.Description = delegate
            {
                // NumShots and ProjectileDamage come from Sage_Nova and print as stored.
                return "Unleash " + Sage_Nova.NumShots + " bolts of ether seeking energy bolts that deal " + Sage_Nova.ProjectileDamage + " damage each.";
            };

            //Sage_Translocate
            Sage_Translocate.Description = delegate
            {
                // The teleport distances are read from the Translocate held in ModifiedAbility.
                return "Instantly teleport " + (Sage_Translocate.ModifiedAbility as Move.Translocate).MinDistance + " to " + (Sage_Translocate.ModifiedAbility as Move.Translocate).MaxDistance + " meters ahead of you depending on charge, shifting your velocity in that direction. Also removes all grapple effects acting on your ship.";
            };
            #endregion

            #region Rostrums

            // TFreezeBeamCost comes from RostrumManager, not from R_TFreezeBeam.
            R_TFreezeBeam.Description = delegate
            {
                return "Condense " + RostrumManager.TFreezeBeamCost + " chroneon particles into a concentrated beam capable of freezing or unfreezing objects in time.";
            };

            // TFreezeNovaCost comes from RostrumManager, not from R_TFreezeNova.
            R_TFreezeNova.Description = delegate
            {
                return "Harvests " + RostrumManager.TFreezeNovaCost + " chroneon particles to create a large burst capable of freezing all objects in its range. All chroneons caught within the blast are destroyed.";
            };

            // Fixed text with no stat read.
            R_AntiMatterLaser.Description = delegate
            {
                return "Fire a beam of antimatter that destroys particles on impact.";
            };

            // Fixed text naming the right stick input.
            R_DarkEnergyFlick.Description = delegate
            {
                return "Flick the right stick in any direction to redirect the flow of Dark Energy, which acts as a form of wind in the Subrostrum.";
            };

            // Fixed text naming the right stick button.
            R_DarkEnergyStop.Description = delegate
            {
                return "Press the right stick button to stop the flow of Dark Energy.";
            };
            #endregion
        }
		#endregion
    }
}
