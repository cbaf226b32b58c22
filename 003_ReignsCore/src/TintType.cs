/// <summary>
/// The tint counters of a run (Context.tints), one slot per member; the names are the keys of
/// the saved tints.
/// </summary>
public enum TintType
{
	none,
}
