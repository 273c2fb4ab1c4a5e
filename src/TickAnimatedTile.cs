using System.Collections;
using UnityEngine;

/// <summary>
/// A world tile whose sprite steps through its frames on every tick.
/// </summary>
[CreateAssetMenu(menuName = "Tiles/Tick Animated Tile")]
public class TickAnimatedTile : WorldTile, ITileTickAnimation
{
    public Sprite[] frames;
    public float frameTime;
    public TilemapVariable tilemap;

    /// <summary>
    /// Shows each frame in turn, frameTime apart, refreshing the tilemap so that every cell of
    /// this tile shows it.
    /// </summary>
    public IEnumerator FrameAnimation()
    {
        foreach (Sprite frame in frames)
        {
            sprite = frame;
            tilemap.value.RefreshAllTiles();
            yield return new WaitForSeconds(frameTime);
        }
    }
}
