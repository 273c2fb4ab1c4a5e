/*
 * String asset creatable from the Variable/String menu; a string converts implicitly into a new
 * StringVariable holding it, null included.
 */
using UnityEngine;
using System;

namespace TaldeTec
{
    [CreateAssetMenu(menuName = "Variable/String")]
    public class StringVariable : AssetVariable<string>
    {
        public static implicit operator StringVariable(string value)
        {
            StringVariable variable = new StringVariable();
            variable.value = value;
            return variable;
        }
    }
}
