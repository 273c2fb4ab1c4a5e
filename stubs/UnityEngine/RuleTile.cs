// Stand-in for RuleTile of Unity's 2D Tilemap Extras, which no registry serves: a small working
// replacement written from the game's calls, not the package's code. See README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    /// <summary>
    /// Shows the sprite of the first rule whose eight neighbour values all match, else the default
    /// sprite.
    /// </summary>
    public class RuleTile : TileBase
    {
        public const int NeighborCount = 8;

        /// <summary>
        /// The neighbour values that RuleMatch knows; any other value matches every tile.
        /// </summary>
        public class Neighbor
        {
            public const int This = 1;
            public const int NotThis = 2;
        }

        /// <summary>
        /// Neighbours run top row first, left to right, leaving out the middle.
        /// </summary>
        [Serializable]
        public class TilingRule
        {
            public int[] m_Neighbors = new int[NeighborCount];
            public Sprite m_Sprite;
        }

        public Sprite m_DefaultSprite;
        public List<TilingRule> m_TilingRules = new List<TilingRule>();
        public TileBase[] m_CachedNeighboringTiles;

        public virtual Type m_NeighborType => typeof(Neighbor);

        public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
            TileBase[] neighbors = null;
            GetMatchingNeighboringTiles(tilemap, position, ref neighbors);
            TilingRule match = m_TilingRules.FirstOrDefault(rule => Enumerable.Range(0, NeighborCount).All(i => RuleMatch(rule.m_Neighbors[i], neighbors[i])));
            tileData.sprite = match != null ? match.m_Sprite : m_DefaultSprite;
        }

        /// <summary>
        /// The eight cells around, on the same z.
        /// </summary>
        protected virtual void GetMatchingNeighboringTiles(ITilemap tilemap, Vector3Int position, ref TileBase[] neighboringTiles)
        {
            if (neighboringTiles != null) return;
            neighboringTiles = (from y in new[] { 1, 0, -1 }
                                from x in new[] { -1, 0, 1 }
                                where x != 0 || y != 0
                                select tilemap.GetTile(position + new Vector3Int(x, y, 0))).ToArray();
        }

        public virtual bool RuleMatch(int neighbor, TileBase tile)
        {
            switch (neighbor)
            {
                case Neighbor.This: return tile == this;
                case Neighbor.NotThis: return tile != this;
            }
            return true;
        }
    }
}
