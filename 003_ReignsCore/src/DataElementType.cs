/// <summary>
/// The int value of each member is used as a serialised data key, so members should not be
/// reordered.
/// </summary>
public enum DataElementType
{
	none,
	custom,
	header,
	objective,
	time,
	trigger,
	link,
	seen,
	bearer,
	tint,
	companion,
	musing,
	bearermet,
	death,
	// Appended for element types the game code names that have no counterpart above.
	customString,
	bufferValue,
	CharMeter,
	DeedJournalContext,
}
