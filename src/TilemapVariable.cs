/*
 * Asset type that holds a shared Tilemap reference, created from the Variable menu.
 */
using TaldeTec;
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu(menuName = "Variable/Tilemap")]
public class TilemapVariable : AssetVariable<Tilemap> { }
