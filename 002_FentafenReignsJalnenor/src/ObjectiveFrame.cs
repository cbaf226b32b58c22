/// <summary>
/// Objective frame tiers, declared Bronze to Dimeritium; Bronze is the default.
/// </summary>
public enum ObjectiveFrame
{
    Bronze,
    Silver,
    Gold,
    Dimeritium
}
