using UnityEngine;
using UnityEngine.Tilemaps;

namespace UnityEngine {
    // Create another Version of RuleTile
    // - apply Generic type
    // - override m_NeighborType from Generic type
    public class RuleTile<T> : RuleTile {
        // Override RuleTile.m_NeighborType with Generic type
        public sealed override System.Type m_NeighborType { get { return typeof(T); } }
    }
}
