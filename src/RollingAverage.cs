/*
 * Keeps a running sum over a fixed ring of samples so the average is available without re-summing
 * on each read.
 */
namespace GameFinder
{
    class RollingAverage
    {
        private float[] sampleValues;
        private int sampleCount;
        private float valueSum;
        private int currentPosition;
        /// <summary>
        /// The sampleCount field is separate from this parameter and starts at 0; it counts filled
        /// slots up to the array length.
        /// </summary>
        public RollingAverage(int sampleCount)
        {
            sampleValues = new float[sampleCount];
        }
        public void AddValue(float newValue)
        {
            valueSum -= sampleValues[currentPosition];
            valueSum += newValue;
            sampleValues[currentPosition] = newValue;
            currentPosition++;
            if (currentPosition > sampleCount)
                sampleCount = currentPosition;
            if (currentPosition >= sampleValues.Length)
            {
                currentPosition = 0;
                // Each wrap recomputes the sum from scratch, which discards float rounding built
                // up by the subtract-and-add updates. With capacity 3, adding 1, 2 and 3 gives an
                // average of 2; adding 4 then replaces 1 and gives 3.
                valueSum = 0;
                foreach(float a in sampleValues)
                    valueSum += a;
            }
        }
        public float AverageValue
        {
            get
            {
                if (sampleCount == 0)
                    return 0.0f;
                return valueSum / sampleCount;
            }
        }
    }
}
