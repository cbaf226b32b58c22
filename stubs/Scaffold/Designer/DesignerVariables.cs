// Stand-in for the studio framework's designer-tunable assets (Scaffold.Designer.DesignerVariables), written from this project's callers.
using UnityEngine;

namespace Scaffold.Designer
{
    /// <summary>A designer-tunable asset, filed under a category and a title.</summary>
    public abstract class DesignerVariables : ScriptableObject
    {
        public abstract string Category { get; }

        public abstract string Title { get; }
    }
}
