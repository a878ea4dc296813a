using System;

namespace FullSerializer
{
    public enum fsDataType
    {
        Array,
        Object,
        Double,
        /// <summary>
        /// Whole numbers are Int64 and other numbers Double. There are no 32-bit or float kinds.
        /// </summary>
        Int64,
        Boolean,
        String,
        Null
    }
}
