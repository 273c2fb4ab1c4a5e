using UnityEngine;
using UnityEngine.Tilemaps;

[RequireComponent(typeof(Tilemap))]
public class TilemapStash : MonoBehaviour
{
    public TilemapVariable variable;

    /// <summary>
    /// Stores this object's Tilemap in a shared asset so tiles can reach it without a scene
    /// reference.
    /// </summary>
    void Awake()
    {
        variable.value = GetComponent<Tilemap>();
    }
}
