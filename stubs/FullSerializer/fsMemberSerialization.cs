namespace FullSerializer
{
    /// <summary>
    /// How should FullSerializer handle members?
    /// </summary>
    public enum fsMemberSerialization
    {
        /// <summary>
        /// Fields and properties must be marked with [Serialize] to be serialized/deserialized.
        /// </summary>
        OptIn,

        /// <summary>
        /// Ignores [Serialize] and will instead try to serialize every instance field or property
        /// unless they are marked with [NonSerialized].
        /// </summary>
        OptOut,

        /// <summary>
        /// Uses the default for the serializer.
        /// </summary>
        Default
    }
}
