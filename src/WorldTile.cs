/*
 * A tile asset whose entity collision, slime collision and material come from inspector fields and
 * are the same at every position. Its init, save, reset, tick and collide hooks do nothing. An
 * interaction lets the player move onto the tile only when its entity collision is OPEN, and it
 * fails otherwise.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using TaldeTec;
[CreateAssetMenu(menuName = "Tiles/Basic Tile")]
public class WorldTile : Tile, IWorldTile
{
        public EntityCollision entityCollision;
        public SlimeCollision slimeCollision;
        public TileMaterial tileMaterial;
        public EntityCollision GetEntityCollision(Vector2Int tilePos)
        {
                return entityCollision;
        }

        public SlimeCollision GetSlimeCollision(Vector2Int tilePos)
        {
                return slimeCollision;
        }
        public TileMaterial GetMaterial(Vector2Int tilePos)
        {
                return tileMaterial;

        }
        public void InitTile(Tilemap tilemap, Vector2Int tilePos)
        {

        }
        public void SaveTile(Tilemap tilemap, Vector2Int tilePos)
        {

        }
        public void ResetTile(Tilemap tilemap, Vector2Int tilePos)
        {


        }
        public void TickTile(Tilemap tilemap, Vector2Int tilePos, int updatePass)
        {
        }
        public InteractionResult TryInteraction(Tilemap tilemap, Vector2Int playerPos, Vector2Int tilePos)
        {
                // The check goes through GetEntityCollision rather than the field, so tilePos is
                // passed along, and any EntityCollision value other than OPEN gives FAILURE.
                if (GetEntityCollision(tilePos) == EntityCollision.OPEN)
                {
                        return InteractionResult.MOVE;
                }
                return InteractionResult.FAILURE;


        }
        public void PlayerCollide(Tilemap tilemap, Vector2Int tilePos)
        {


        }
}
