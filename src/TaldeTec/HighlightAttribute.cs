using UnityEngine;

namespace TaldeTec
{
    /// <summary>
    /// Allows the fields in the inspector with the Highlight attribute to
    /// be seen very clearly with a highlighted color. Useful for debugging
    /// values that you don't want to miss. During runtime it can also check
    /// for a value to be true to highlight them.
    /// </summary>
    public class HighlightAttribute : PropertyAttribute
    {
        /// <summary>
        /// Yellow is used when no color is given.
        /// </summary>
        public ColorEnum color;
        /// <summary>
        /// Holds only the method's name, not the method itself; it is null when none is given.
        /// </summary>
        public string validateMethod;
        
        /// <summary>
        /// Attribute arguments must be constants, typeof expressions, arrays of these, or null, so
        /// value is limited to those.
        /// </summary>
        public object value;

        /// <summary>
        /// Allows the fields in the inspector with the Highlight attribute to
        /// be seen very clearly with a highlighted color. Useful for debugging
        /// values that you don't want to miss.
        /// </summary>
        /// <param name="color">The type of color you want to highlight it with</param>
        /// <param name="validateMethod">The method that returns a bool for whether its true</param>
        public HighlightAttribute(ColorEnum color = ColorEnum.YELLOW, string validateMethod = null, object value = null)
        {
            this.color = color;
            this.validateMethod = validateMethod;
            this.value = value;
        }
    }
}
