// Stand-in for the studio framework's node constants (Scaffold.Constants.Node), written from this project's callers.
namespace Scaffold.Constants
{
    public static class Node
    {
        /// <summary>The number of node slots in the narrative data (node ids 0..MAX_NODES-1).</summary>
        public const int MAX_NODES = 1277;
    }
}
