using System;

namespace TaldeTec
{
    /// <summary>
    /// Easing curves: each maps t from 0 to 1 onto progress from 0 to 1.
    /// </summary>
    public static class Easing
    {
        public static readonly Func<float, float> EASE_QUAD_IN = t => t * t;
        public static readonly Func<float, float> EASE_QUAD_OUT = t => t * (2 - t);
        public static readonly Func<float, float> EASE_QUAD_IN_OUT = t => t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
    }
}
