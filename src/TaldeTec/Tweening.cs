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
                setter((T)((dynamic)from + ((dynamic)to - (dynamic)from) * t));
                yield return null;
            }
            setter(to);
            onDone?.Invoke();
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
