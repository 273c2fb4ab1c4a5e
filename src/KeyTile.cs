/*
 * Key tile that blocks both entities and slime, and passes init, tick and interaction on to its
 * slime when it has one. Touching a slimed key clears the slime and counts as an attack. Touching
 * a plain key plays the pickup sound, adds one key and removes the tile so the player moves in.
 */
using TaldeTec;
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu(menuName = "Tiles/Key Tile")]
public class KeyTile : Tile, IWorldTile, ISlimeable
{
    public GameEvent playGetSound;
    public IntVariable keyCount;
    public SlimeTile slimeTile;
    public KeyTile noSlimeKey, blueSlimeKey, greenSlimeKey, redSlimeKey;

    public EntityCollision GetEntityCollision(Vector2Int tilePos) => EntityCollision.SOLID;

    public SlimeCollision GetSlimeCollision(Vector2Int tilePos) => SlimeCollision.BLOCKING;

    public TileMaterial GetMaterial(Vector2Int tilePos) => TileMaterial.NORMAL;

    public void InitTile(Tilemap tilemap, Vector2Int tilePos)
    {
        if (slimeTile != null) slimeTile.InitTile(tilemap, tilePos);
    }

    public void SaveTile(Tilemap tilemap, Vector2Int tilePos)
    {

    }

    public void ResetTile(Tilemap tilemap, Vector2Int tilePos)
    {

    }

    public void TickTile(Tilemap tilemap, Vector2Int tilePos, int updatePass)
    {
        if (slimeTile != null) slimeTile.TickTile(tilemap, tilePos, updatePass);
    }

    public InteractionResult TryInteraction(Tilemap tilemap, Vector2Int playerPos, Vector2Int tilePos)
    {
        if (slimeTile != null)
        {
            slimeTile.TryInteraction(tilemap, playerPos, tilePos);
            // Runs after the slime's own interaction, so the slimed variant is replaced with the
            // plain key.
            tilemap.SetTile(Vec2To3(tilePos), noSlimeKey);
            return InteractionResult.ATTACK;
        }
        else
        {
            playGetSound.Raise();
            keyCount.value++;
            tilemap.SetTile(Vec2To3(tilePos), null);
            return InteractionResult.MOVE;
        }
    }

    public void PlayerCollide(Tilemap tilemap, Vector2Int tilePos)
    {

    }

    /// <summary>
    /// Picks the key variant for a slime colour; any colour other than blue, green or red gives the
    /// plain key.
    /// </summary>
    public TileBase GetSlimeTile(SlimeColor slime)
    {
        switch (slime)
        {
            default:
                return noSlimeKey;
            case SlimeColor.BLUE:
                return blueSlimeKey;
            case SlimeColor.GREEN:
                return greenSlimeKey;
            case SlimeColor.RED:
                return redSlimeKey;
        }
    }

    /// <summary>
    /// The z value repeats y; ParticleController builds its positions the same way.
    /// </summary>
    Vector3Int Vec2To3(Vector2Int vec) => new Vector3Int(vec.x, vec.y, vec.y);
}
