using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;

#if !WINDOWS_PHONE
namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst
{
    public class BurstPackageData
    {
        public BurstData[] BurstData;

        public Color MinColorMultiplier,
                     MaxColorMultiplier;
        public float MinScaleMultiplier, MaxScaleMultiplier,
                     AmountMultiplier, LifetimeMultiplier,
                     InertiaMultiplier;

        public int RotateToVelocityDirection;

        public SBType SoundBank;
        public string CueName;
        public float SoundChance;

        public BurstPackageData(Color minColorMultiplier, Color maxColorMultiplier,
                                float minScaleMultiplier, float maxScaleMultiplier,
                                float amountMultiplier, float lifetimeMultiplier,
                                int rotateToVelocityDirection,
                                float inertiaMultiplier,
                                SBType soundbank,
                                string cueName,
                                float soundChance,
                                params BurstData[] burstData)
        {

            this.MinColorMultiplier = minColorMultiplier;
            this.MaxColorMultiplier = maxColorMultiplier;

            this.MinScaleMultiplier = minScaleMultiplier;
            this.MaxScaleMultiplier = maxScaleMultiplier;

            this.AmountMultiplier = amountMultiplier;
            this.LifetimeMultiplier = lifetimeMultiplier;

            this.RotateToVelocityDirection = rotateToVelocityDirection;

            this.InertiaMultiplier = inertiaMultiplier;

            this.BurstData = burstData;

            this.SoundBank = soundbank;
            this.CueName = cueName;
            this.SoundChance = soundChance;
        }

        public float GetScale()
        {
            return MathHelper.Lerp(MinScaleMultiplier, MaxScaleMultiplier, 
                                   (float)ParticleCreator.Rand.NextDouble());
        }

        public Color GetColor()
        {
            return Color.Lerp(MinColorMultiplier, MaxColorMultiplier, 
                              (float)ParticleCreator.Rand.NextDouble());
        }

        

    }
}
#endif
