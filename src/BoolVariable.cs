/*
 * Declares a bool AssetVariable, created as an asset from the Variable/Bool menu.
 */
using TaldeTec;
using UnityEngine;

[CreateAssetMenu(menuName = "Variable/Bool")]
public class BoolVariable : AssetVariable<bool>
{
}
