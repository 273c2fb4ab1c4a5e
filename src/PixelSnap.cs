using UnityEngine;

/// <summary>
/// The camera's position, kept exact so a tween moves it smoothly, while the transform shows it
/// snapped to the 1/16 unit pixel grid.
/// </summary>
public class PixelSnap : MonoBehaviour
{
    Vector3 exactPosition;

    public Vector3 position
    {
        get { return exactPosition; }
        set
        {
            exactPosition = value;
            transform.position = new Vector3(Mathf.Round(value.x * 16f) / 16f, Mathf.Round(value.y * 16f) / 16f, value.z);
        }
    }
}
