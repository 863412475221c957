/*
 * Wraps a float in a class so references share one mutable value.
 */
namespace CydeTia.Util
{
    public class RFloat
    {
        public float Value;

        public RFloat(float value)
        {
            Value = value;
        }
    }
}
