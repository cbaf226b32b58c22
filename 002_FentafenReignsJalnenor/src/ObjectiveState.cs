namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// Values of GameState.ObjectivesState. A deed is Collectible (0) while still locked, Active
    /// (1) once unlocked, and 2 once completed (GameState.SetObjectiveCompleted).
    /// </summary>
    public enum ObjectiveState
    {
        Collectible = 0,
        Active = 1
    }
}
