/// <summary>
/// Node (card) ids; _Length is the number of nodes and sizes the per-node arrays of NodeData.
/// </summary>
public enum PortraitType
{
	_Length = ReignsConstants.nodeCount,
}
