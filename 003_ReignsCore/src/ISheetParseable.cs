/// <summary>
/// Types that fill themselves from row cell values and column headers.
/// </summary>
public interface ISheetParseable
{
	int ID { get; }
	bool IsValid();
	void Parse(string[] cellValues, string[] colHeaders);
}
