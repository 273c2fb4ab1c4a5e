/*
 * Asset type that holds a shared PixelSnap reference, created from the Variable menu.
 */
using TaldeTec;
using UnityEngine;

[CreateAssetMenu(menuName = "Variable/PixelSnap")]
public class PixelSnapVariable : AssetVariable<PixelSnap> { }
