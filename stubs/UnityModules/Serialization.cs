// Stand-in for the engine's serialization attributes (UnityEngine.Serialization), written from this project's callers.
using System;

namespace UnityEngine.Serialization
{
    /// <summary>Names the field's old serialized name; the stand-in only keeps it.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
            this.oldName = oldName;
        }

        public string oldName { get; }
    }
}
