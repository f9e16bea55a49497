using System;

namespace libmpv.FastJson.Attributes
{
    /// <summary>
    /// Gives the JSON key of a member whose key cannot be a C# name, such as "fw-bytes".
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class JsonPropertyAttribute : Attribute
    {
        public string Name { get; }

        public JsonPropertyAttribute(string name)
        {
            Name = name;
        }
    }
}
