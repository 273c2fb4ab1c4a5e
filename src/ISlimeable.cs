using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Interface for tiles that may be slimed.
/// </summary>
public interface ISlimeable
{
    /// <summary>
    /// Get the slimed finished tile.
    /// </summary>
    TileBase GetSlimeTile(SlimeColor slime);
}
