/*
 * Serializable field wrappers that hold either an inline constant or a shared AssetVariable asset,
 * chosen by useConstant. The value getter, the implicit conversion and SetValue all branch on that
 * flag, so one field can switch between a local value and a shared asset.
 */
using UnityEngine;
using System;

namespace TaldeTec
{
    [Serializable]
    public abstract class AssetReference
    {

    }

    [Serializable]
    public abstract class AssetReference<TAV, TPT> : AssetReference where TAV : AssetVariable<TPT>
    {
        public bool useConstant = true;
        public TPT constantValue;
        public TAV variable;

        public TPT value
        {
            get
            {
                // When useConstant is false, variable must be assigned, or reading throws.
                return useConstant ? constantValue : variable.value;
            }
        }
        public AssetReference()
        {
        }

        public AssetReference(TPT value)
        {
            useConstant = true;
            constantValue = value;
        }

        public AssetReference(TAV variable)
        {
            useConstant = false;
            this.variable = variable;
        }

        public static implicit operator TPT(AssetReference<TAV, TPT> reference)
        {
            return reference.value;

        }

        public void SetValue(TPT value)
        {
            if (useConstant)
            {
                constantValue = value;
            }
            else
            {
                variable.value = value;
            }
        }
    }
}
