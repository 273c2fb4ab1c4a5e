using UnityEngine;

namespace TaldeTec
{
    /// <summary>
    /// Denote that the value adjoined has two limits instead of just one.
    /// </summary>
    public class MinMaxAttribute : PropertyAttribute
    {
        /// <summary>
        /// minMinLimit and minMaxLimit bound the lower value; maxMinLimit and maxMaxLimit bound the
        /// upper value.
        /// </summary>
        public float minMinLimit, maxMinLimit, minMaxLimit, maxMaxLimit;

        /// <summary>
        /// Denotes that the value adjoined has two limits instead of just one.
        /// </summary>
        /// <param name="minMinLimit">How low can the minimum value go?</param>
        /// <param name="maxMaxLimit">How high can the maximum value go?</param>
        public MinMaxAttribute(float minMinLimit = 0, float maxMaxLimit = 1f)
        {
            // Both values share one span. For example, MinMax(0, 10) lets the lower and the upper
            // value each range from 0 to 10.
            this.minMinLimit = minMinLimit;
            this.minMaxLimit = maxMaxLimit;
            this.maxMinLimit = minMinLimit;
            this.maxMaxLimit = maxMaxLimit;
        }

        /// <summary>
        /// Denotes that the value adjoined has two limits instead of just one.
        /// </summary>
        /// <param name="minMinLimit">How low can the minimum value go?</param>
        /// <param name="minMaxLimit">How high can the minimum value go?</param>
        /// <param name="maxMinLimit">How low can the maximum value go?</param>
        /// <param name="maxMaxLimit">How high can the maximum value go?</param>
        public MinMaxAttribute(float minMinLimit, float minMaxLimit, float maxMinLimit, float maxMaxLimit)
        {
            this.minMinLimit = minMinLimit;
            this.minMaxLimit = minMaxLimit;
            this.maxMinLimit = maxMinLimit;
            this.maxMaxLimit = maxMaxLimit;
        }
    }
}
