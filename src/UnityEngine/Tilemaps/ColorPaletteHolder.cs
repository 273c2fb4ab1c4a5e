/*
 * Declares a serializable enum of grid value kinds and a serializable struct pairing a sprite with
 * an integer weight.
 */
using UnityEngine;

namespace UnityEngine.Tilemaps
{
    [System.Serializable]
    internal enum GridInformationType
    {
        Integer,
        String,
        Float,
        Double,
        UnityObject,
        Color,
    }

    [System.Serializable]
    public struct WeightedSprite
    {
        public Sprite Sprite;
        public int Weight;
    }
}
