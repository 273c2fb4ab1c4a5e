// Stand-in for the Unity engine: the attributes the game's scripts carry. Only
// RuntimeInitializeOnLoadMethod is acted on (by Engine.Start). Not Unity's code; see README.md.
using System;

namespace UnityEngine
{
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    public abstract class PropertyAttribute : Attribute
    {
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName;
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public readonly RuntimeInitializeLoadType loadType;

        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType)
        {
            this.loadType = loadType;
        }
    }
}
