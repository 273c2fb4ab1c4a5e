/*
 * Int asset creatable from the Variable/Int menu; an int converts implicitly into a new
 * IntVariable holding it.
 */
using UnityEngine;

namespace TaldeTec
{
    [CreateAssetMenu(menuName = "Variable/Int")]
    public class IntVariable : AssetVariable<int>
    {
        public static implicit operator IntVariable(int value)
        {
            IntVariable variable = new IntVariable();
            variable.value = value;
            return variable;
        }
    }
}
