// Stand-in for the studio framework's script execution order attribute (Scaffold.ScriptExecutionOrder), written from this project's callers.
using System;

namespace Scaffold
{
    /// <summary>Marks a behaviour class with its place in the frame's update order (lower runs earlier).</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ScriptExecutionOrderAttribute : Attribute
    {
        public ScriptExecutionOrderAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; }
    }
}
