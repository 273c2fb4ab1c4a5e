/*
 * Transform asset creatable from the Variable/Transform menu; a Transform converts implicitly into
 * a new TransformVariable wrapping that same object reference.
 */
using UnityEngine;

namespace TaldeTec
{
    [CreateAssetMenu(menuName = "Variable/Transform")]
    public class TransformVariable : AssetVariable<Transform>
    {
        public static implicit operator TransformVariable(Transform value)
        {
            TransformVariable variable = new TransformVariable();
            variable.value = value;
            return variable;
        }
    }
}
