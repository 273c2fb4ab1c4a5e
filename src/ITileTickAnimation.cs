using System.Collections;

/// <summary>
/// Interface for a tile that has a tick animation.
/// </summary>
public interface ITileTickAnimation
{
    /// <summary>
    /// Play a tick animation.
    /// </summary>
    IEnumerator FrameAnimation();
}
