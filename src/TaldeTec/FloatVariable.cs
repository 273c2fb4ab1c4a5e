/*
 * Float asset creatable from the Variable/Float menu; a float converts implicitly into a new
 * FloatVariable holding it.
 */
using UnityEngine;

namespace TaldeTec
{
    [CreateAssetMenu(menuName = "Variable/Float")]
    public class FloatVariable : AssetVariable<float>
    {
        public static implicit operator FloatVariable(float value)
        {
            FloatVariable variable = new FloatVariable();
            variable.value = value;
            return variable;
        }
    }
}
