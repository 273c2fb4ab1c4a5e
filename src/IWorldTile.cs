using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Entity collision info for tiles.
/// </summary>
public enum EntityCollision
{
    /// <summary>
    /// Entities can not occupy the space, and slimes may not step on it.
    /// </summary>
    SOLID,
    /// <summary>
    /// Entities can occupy the space, and slimes may step on it.
    /// </summary>
    OPEN
}

/// <summary>
/// Slime collision info for tiles.
/// </summary>
public enum SlimeCollision
{
    /// <summary>
    /// Whether slimes may fill the space, or slimes may occupy the space.
    /// </summary>
    FILLABLE,
    /// <summary>
    /// Slimes will block all other slimes and entities.
    /// </summary>
    BLOCKING
}

/// <summary>
/// Janky energy conductivity types for the game.
/// </summary>
public enum TileMaterial
{
    /// <summary>
    /// Normal type.  Conductive. Scorchable?
    /// </summary>
    NORMAL,
    /// <summary>
    /// Water type. Blue.
    /// </summary>
    WATER
}

/// <summary>
/// The colors of the three primary slimes.
/// </summary>
public enum SlimeColor
{
    /// <summary>
    /// NONE comes first, so it is 0 and the default for any uninitialized SlimeColor field or array
    /// element.
    /// </summary>
    NONE,
    /// <summary>
    /// The primaries follow as 1, 2 and 3. Unity serializes enum fields by integer value, so
    /// reordering or inserting here changes what saved fields read as.
    /// </summary>
    BLUE,
    GREEN,
    RED
}

/// <summary>
/// All the types of interactions a player can make with a tile.
/// </summary>
public enum InteractionResult
{
    /// <summary>
    /// Do not interact.
    /// </summary>
    PASS,
    /// <summary>
    /// Move onto tile.
    /// </summary>
    MOVE,
    /// <summary>
    /// Use tile.
    /// </summary>
    USE,
    /// <summary>
    /// Attack tile.
    /// </summary>
    ATTACK,
    /// <summary>
    /// Interaction failed.
    /// </summary>
    FAILURE
}

/// <summary>
/// Interface for all tile behaviour in the game. IWorldTiles are the foundation of gameplay.
/// </summary>
public interface IWorldTile
{
    /// <summary>
    /// Get the entity collision state for the given tile.
    /// </summary>
    public EntityCollision GetEntityCollision(Vector2Int tilePos);
    /// <summary>
    /// Get the slime collision state for the given tile.
    /// </summary>
    public SlimeCollision GetSlimeCollision(Vector2Int tilePos);
    /// <summary>
    /// Get the material of the given tile.
    /// </summary>
    public TileMaterial GetMaterial(Vector2Int tilePos);
    /// <summary>
    /// Prepare the tile for serialization.
    /// </summary>
    public void SaveTile(Tilemap tilemap, Vector2Int tilePos);
    /// <summary>
    /// Initialize the tile after deserialization.
    /// </summary>
    public void InitTile(Tilemap tilemap, Vector2Int tilePos);
    /// <summary>
    /// Reset the tile to it's default value
    /// </summary>
    public void ResetTile(Tilemap tilemap, Vector2Int tilePos);
    /// <summary>
    /// Tick update pass method. Runs before conductive transfer, and after.
    /// </summary>
    /// <param name="updatePass">
    /// First pass is 0, then even before transfer, and then odd after transfer.
    /// </param>
    public void TickTile(Tilemap tilemap, Vector2Int tilePos, int updatePass);
    /// <summary>
    /// Try to interact with the tile.
    /// </summary>
    /// <returns>Whether it interacts with the player.</returns>
    public InteractionResult TryInteraction(Tilemap tilemap, Vector2Int playerPos, Vector2Int tilePos);
    /// <summary>
    /// Tile to perform a check when the player is standing on it.
    /// </summary>
    public void PlayerCollide(Tilemap tilemap, Vector2Int tilePos);
}
