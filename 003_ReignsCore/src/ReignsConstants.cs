/// <summary>
/// Fixed counts for the game's data tables. NodeManager sizes its per-node availability and weight
/// arrays with nodeCount and loops over every node slot.
/// </summary>
public class ReignsConstants
{
    public const int nodeCount = 1277;
    public const int bearerCount = 134;
    public const int objectiveCount = 53;
    public const int deathsCount = 46;
    public const int effectsCount = 0;
    public const int customCount = 538;
    public const int upgradeCount = 0;
    public const int companionCount = 1;
    public const int audienceCount = 0;
    public const int locationCount = 12;
    public const int epicCount = 0;
    public const int songPuzzleCount = 13;
}
