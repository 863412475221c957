/*
 * Averages the last sampleCount values using a circular buffer and a running sum. AddValue
 * overwrites the oldest slot and adjusts the sum, and each time the write position wraps the sum
 * is recomputed from the buffer, discarding accumulated float rounding. Until the buffer fills,
 * the average divides by the number of values added: capacity 4 with values 2 and 4 gives 3.
 */
namespace CydeTia.Util
{
    public class RollingAverage
    {
        private float[] SampleValues;
        private int SampleCount;
        private float ValueSum;
        private int CurrentPosition;
        public RollingAverage(int sampleCount)
        {
            SampleValues = new float[sampleCount];
        }
        public void Reset()
        {
            for (int i = 0; i < SampleValues.Length; i++)
                SampleValues[i] = 0f;
            SampleCount = 0;
            ValueSum = 0f;
            CurrentPosition = 0;
        }
        public void AddValue(float newValue)
        {
            ValueSum -= SampleValues[CurrentPosition];
            ValueSum += newValue;
            SampleValues[CurrentPosition] = newValue;
            CurrentPosition++;
            SampleCount++;
            if (SampleCount > SampleValues.Length)
                SampleCount = SampleValues.Length;
            if (CurrentPosition >= SampleValues.Length)
            {
                CurrentPosition = 0;
                ValueSum = 0f;
                for (int i = 0; i < SampleValues.Length; i++)
                    ValueSum += SampleValues[i];
            }
        }
        public float AverageValue
        {
            get
            {
                if (SampleCount == 0)
                    return 0f;
                return ValueSum / SampleCount;
            }
        }
    }
}
