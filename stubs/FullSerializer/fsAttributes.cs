// Stand-in for FullSerializer (FullSerializer): the attributes the game puts on its saved classes and members.
using System;

namespace FullSerializer
{
    // Serialize this member (private ones too), under Name when given, else under the member's name.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class fsPropertyAttribute : Attribute
    {
        public string Name;
        public fsPropertyAttribute() { }
        public fsPropertyAttribute(string name) { Name = name; }
    }

    // Never serialize this member.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class fsIgnoreAttribute : Attribute { }

    // VersionString is written as "$version" beside the members.
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    public sealed class fsObjectAttribute : Attribute
    {
        public string VersionString;
        public fsObjectAttribute(string versionString) { VersionString = versionString; }
    }
}
