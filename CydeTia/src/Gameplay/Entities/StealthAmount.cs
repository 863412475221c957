/*
 * Holds a mutable stealth value in a class, so holders share one instance.
 */
namespace CydeTia.Gameplay.Entities
{
    public class StealthAmount
    {
        public float Amount;

        public StealthAmount(float amount)
        {
            Amount = amount;
        }
    }
}
