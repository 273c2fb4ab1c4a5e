/*
 * ScriptableObject assets that each hold one TPT value and convert implicitly to it.
 */
using UnityEngine;

namespace TaldeTec
{
    public abstract class AssetVariable : ScriptableObject
    {
    }

    public abstract class AssetVariable<TPT> : AssetVariable
    {
        public TPT value;

        public static implicit operator TPT(AssetVariable<TPT> variable)
        {
            return variable.value;
        }
    }
}
