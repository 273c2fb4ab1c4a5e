/*
 * On start, moves every tile of this object's Tilemap from z 0 to z equal to its row, for x and y
 * within the configured ranges with the max bounds excluded.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
public class TileMapFixer : MonoBehaviour
{
        public int worldMinX = 0;
        public int worldMaxX = 1000;
        public int worldMinY = 0;
        public int worldMaxY = 1000;

        private void Start() {

                Tilemap tilemap = GetComponent<Tilemap>();

                for (int y = worldMinY; y < worldMaxY; y++) {
                        for (int x = worldMinX; x < worldMaxX; x++) {

                                TileBase tile = tilemap.GetTile(new Vector3Int(x,y,0));
                                // The cell is cleared before the tile is set; on row 0 both calls
                                // hit the same cell, so the reverse order would erase the tile.
                                tilemap.SetTile(new Vector3Int(x,y,0), null);
                                tilemap.SetTile(new Vector3Int(x,y,y), tile);
                        }
                }
        }
}
