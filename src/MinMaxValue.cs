namespace NordeNex
{
    /// <summary>
    /// A range of floats to pick random values from.
    /// </summary>
    public class MinMaxValue
    {
        public float min;
        public float max;

        public MinMaxValue(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        public float RandomValue()
        {
            return UnityEngine.Random.Range(min, max);
        }
    }
}
