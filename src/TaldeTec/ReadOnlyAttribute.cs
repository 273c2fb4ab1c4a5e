/*
 * Marker PropertyAttribute carrying no data; only its presence on a field matters.
 */
using UnityEngine;

namespace TaldeTec
{
    public class ReadOnlyAttribute : PropertyAttribute
    {
        public ReadOnlyAttribute()
        {

        }
    }
}
