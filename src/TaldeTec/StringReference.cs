/*
 * Serializable string reference: an inline constant or a StringVariable asset.
 */
using UnityEngine;
using System;

namespace TaldeTec
{
    [Serializable]
    public class StringReference : AssetReference<StringVariable, string>
    {
    }
}
