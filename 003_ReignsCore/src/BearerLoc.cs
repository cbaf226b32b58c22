/*
 * Parses one localisation sheet row into a bearer id and per-language titles, then returns a title
 * for a given language index or for the current language. Parse allocates the title array, so it
 * must run before either getter. The id stays -1, and IsValid stays false, until a row names a
 * known bearer.
 */
using System;
using UnityEngine;
using Scaffold;

[Serializable]
public class BearerLoc : ISheetParseable
{
	[HideInInspector]
	[SerializeField]
	private string m_Label;

	[SerializeField]
	private string[] m_Title;

	/// <summary>
	/// This field has no SerializeField, so Unity does not save it, and only Parse sets it.
	/// </summary>
	private int m_ID = -1;

	public BearerType BearerID => (BearerType)m_ID;

	public int ID => m_ID;

	public bool IsValid()
	{
		return m_ID != -1;
	}

	public string GetTitle(int languageID)
	{
		return m_Title[languageID];
	}

	public string GetTitle()
	{
		return m_Title[LocalisationUtil.CurrentLanguageIndex];
	}

	public void Parse(string[] cellValues, string[] colHeaders)
	{
		m_Title = new string[LocalisationUtil.LanguageCount];
		for (int i = 0; i < colHeaders.Length; i++)
		{
			string languageCode = string.Empty;
			string cellText = cellValues[i].Trim();
			// A header such as 'FR_Title' becomes 'fr_title', which gives language code 'fr' and
			// column 'title'; only the first two underscore parts are used.
			string columnName = colHeaders[i].ToLower().Trim();
			if (columnName.Contains("_"))
			{
				string[] headerParts = columnName.Split(new char[1] { '_' });
				languageCode = headerParts[0];
				columnName = headerParts[1];
			}
			LocalisationUtil.TryParseToLanguage(languageCode, out var language);
			int languageIndex = (int)language;
			if (string.IsNullOrEmpty(columnName))
			{
				continue;
			}
			switch (columnName)
			{
			case "bearer":
			{
				// An unknown bearer name sets the id to -1.
				m_ID = Enum.TryParse<BearerType>(cellText, out var bearerType) ? (int)bearerType : -1;
				break;
			}
			case "title":
				// Empty cells are skipped, so a language without text keeps a null title.
				if (!string.IsNullOrEmpty(cellText))
				{
					m_Title[languageIndex] = cellText;
				}
				break;
			}
		}
		if (IsValid())
		{
			// The hidden inspector label joins the id with the title at language index 0.
			m_Label = $"{m_ID}-{m_Title[0]}";
		}
	}
}
