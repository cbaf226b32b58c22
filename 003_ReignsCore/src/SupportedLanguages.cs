/// <summary>
/// Nine language codes, numbered from zero in the order listed.
/// </summary>
public enum SupportedLanguages
{
    en,
	fr,
	de,
	es,
	pt,
	pl,
	ru,
	sc,
	ko,
}
