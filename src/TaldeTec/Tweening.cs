using System;
using System.Collections;
using UnityEngine;

namespace TaldeTec
{
    /// <summary>
    /// Coroutines that move a value over time, a step of Time.deltaTime each frame, ending exactly
    /// on the target. A null ease is linear.
    /// </summary>
    public static class Tweening
    {
        public static IEnumerator Generic<T>(Action<T> setter, T from, T to, float seconds, Func<float, float> ease, Action onDone)
        {
            for (float time = 0; time < seconds; time += Time.deltaTime)
            {
                float t = ease == null ? time / seconds : ease(time / seconds);
                setter(Lerp(from, to, t));
                yield return null;
            }
            setter(to);
            onDone?.Invoke();
        }

        /// <summary>
        /// The value a fraction t of the way, for the types tweened here: Vector3 and float.
        /// </summary>
        private static T Lerp<T>(T from, T to, float t)
        {
            if (from is Vector3 start && to is Vector3 end)
            {
                return (T)(object)(start + (end - start) * t);
            }
            float a = (float)(object)from, b = (float)(object)to;
            return (T)(object)(a + (b - a) * t);
        }

        public static IEnumerator UIFade(CanvasGroup group, float from, float to, float seconds, Func<float, float> ease)
        {
            return Generic<float>(alpha => group.alpha = alpha, from, to, seconds, ease, null);
        }

        /// <summary>
        /// A null from starts where the transform stands now; world moves its position, otherwise
        /// its localPosition.
        /// </summary>
        public static IEnumerator TransTranslate(Transform transform, Vector3? from, Vector3 to, float seconds, Func<float, float> ease, bool world, Action onDone)
        {
            Vector3 start = from ?? (world ? transform.position : transform.localPosition);
            return Generic<Vector3>(position =>
            {
                if (world) transform.position = position;
                else transform.localPosition = position;
            }, start, to, seconds, ease, onDone);
        }
    }
}
