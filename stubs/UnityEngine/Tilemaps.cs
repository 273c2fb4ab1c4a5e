// Stand-in for the Unity engine's Tilemap module: tiles kept per cell, and each cell's sprite chosen
// by its tile's GetTileData, as the engine does before drawing. Nothing is drawn.
// Not Unity's code; see README.md.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject
    {
        public virtual void RefreshTile(Vector3Int position, ITilemap tilemap) => tilemap.RefreshTile(position);

        public virtual void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
        }
    }

    public class Tile : TileBase
    {
        public enum ColliderType { None, Sprite, Grid }

        public Sprite sprite;

        public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData) => tileData.sprite = sprite;
    }

    public struct TileData
    {
        public Sprite sprite;
        public Color color;
        public Matrix4x4 transform;
        public Tile.ColliderType colliderType;
    }

    /// <summary>
    /// The view of a Tilemap that tiles are given.
    /// </summary>
    public class ITilemap
    {
        readonly Tilemap tilemap;

        internal ITilemap(Tilemap tilemap)
        {
            this.tilemap = tilemap;
        }

        public TileBase GetTile(Vector3Int position) => tilemap.GetTile(position);

        public void RefreshTile(Vector3Int position) => tilemap.RefreshTile(position);
    }

    public class Tilemap : Component
    {
        readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();
        readonly Dictionary<Vector3Int, Sprite> sprites = new Dictionary<Vector3Int, Sprite>();
        readonly ITilemap view;

        public Tilemap()
        {
            view = new ITilemap(this);
        }

        public TileBase GetTile(Vector3Int position) => tiles.GetValueOrDefault(position);

        /// <summary>
        /// The sprite the cell's tile chose at its last refresh.
        /// </summary>
        public Sprite GetSprite(Vector3Int position) => sprites.GetValueOrDefault(position);

        /// <summary>
        /// The cell is refreshed, then the old and the new tile refresh what they touch.
        /// </summary>
        public void SetTile(Vector3Int position, TileBase tile)
        {
            TileBase old = GetTile(position);
            if (old == null && tile == null) return;
            if (tile == null) tiles.Remove(position);
            else tiles[position] = tile;
            RefreshTile(position);
            old?.RefreshTile(position, view);
            tile?.RefreshTile(position, view);
        }

        public void RefreshTile(Vector3Int position)
        {
            TileData data = new TileData();
            GetTile(position)?.GetTileData(position, view, ref data);
            if (data.sprite == null) sprites.Remove(position);
            else sprites[position] = data.sprite;
        }

        public void RefreshAllTiles()
        {
            foreach (Vector3Int position in tiles.Keys.ToArray())
                RefreshTile(position);
        }
    }
}
