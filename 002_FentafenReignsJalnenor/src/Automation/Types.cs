namespace Fentafen.Reigns.Jalnenor.Automation
{
    /// <summary>
    /// Constants the automated runs compare game state with.
    /// </summary>
    public static class Types
    {
        public static class Objectives
        {
            /// <summary>
            /// Values of GameState.ObjectivesState.
            /// </summary>
            public static class State
            {
                /// <summary>
                /// Written by GameState.SetObjectiveCompleted.
                /// </summary>
                public const int Complete = 2;
            }
        }
    }
}
