/*
 * An inspector attribute that carries a display name, an optional tooltip and a horizontal indent.
 */
using UnityEngine;

namespace I2
{
        public class RenameAttribute : PropertyAttribute
        {
            public readonly string Name;
            public readonly string Tooltip;
            public readonly int HorizSpace;

            public RenameAttribute(int hspace, string name, string tooltip = null)
            {
                Name = name;
                Tooltip = tooltip;
                HorizSpace = hspace;
            }

            /// <summary>
            /// Without an indent value, the indent is 0. For example, [Rename("Speed")] gives Name
            /// "Speed", Tooltip null and HorizSpace 0.
            /// </summary>
            public RenameAttribute(string name, string tooltip = null) : this(0, name, tooltip) { }
        }
    
}
