/*
 * Parses one localisation sheet row into a death id plus a per-language title, description and
 * summary, and returns each text for a given language index or for the current language. Parse
 * allocates all three arrays, so it must run before any getter or Append. Append merges another
 * parsed row for the same death, filling only the language slots that are still empty. It refuses
 * a row with a different id and logs an error.
 */
using System;
using Scaffold;
using UnityEngine;

[Serializable]
public class DeathLoc : ISheetParseable
{
	[HideInInspector]
	[SerializeField]
	private string m_Label;

	[SerializeField]
	private string[] m_Title;

	[SerializeField]
	private string[] m_Description;

	[SerializeField]
	private string[] m_Summary;

	/// <summary>
	/// This field is not serialized, so it stays -1 until Parse recognises a death name, and
	/// IsValid tests exactly that.
	/// </summary>
	private int m_ID = -1;

	public DeathType DeathID => (DeathType)m_ID;

	public int ID => m_ID;

	public bool IsValid()
	{
		return m_ID != -1;
	}

	public string GetTitle(int languageID)
	{
		return m_Title[languageID];
	}

	public string GetDescription(int languageID)
	{
		return m_Description[languageID];
	}

	public string GetSummary(int languageID)
	{
		return m_Summary[languageID];
	}

	public string GetTitle()
	{
		return m_Title[LocalisationUtil.CurrentLanguageIndex];
	}

	public string GetDescription()
	{
		return m_Description[LocalisationUtil.CurrentLanguageIndex];
	}

	public string GetSummary()
	{
		return m_Summary[LocalisationUtil.CurrentLanguageIndex];
	}

	public void Parse(string[] cellValues, string[] columnHeaders)
	{
		m_Title = new string[LocalisationUtil.LanguageCount];
		m_Description = new string[LocalisationUtil.LanguageCount];
		m_Summary = new string[LocalisationUtil.LanguageCount];
		// Columns are matched by position, so cellValues needs at least as many entries as
		// columnHeaders.
		for (int i = 0; i < columnHeaders.Length; i++)
		{
			string languageCode = string.Empty;
			string cellText = cellValues[i].Trim();
			// A header like 'EN_Summary' becomes language code 'en' and column 'summary'. A header
			// without an underscore keeps an empty language code.
			string columnName = columnHeaders[i].ToLower().Trim();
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
			case "name":
			{
				// An unknown name sets the id to -1.
				m_ID = Enum.TryParse<DeathType>(cellText, out var deathType) ? (int)deathType : -1;
				break;
			}
			case "title":
				// Empty cells are skipped, so a language with no text stays null, and Append can
				// fill it later.
				if (!string.IsNullOrEmpty(cellText))
				{
					m_Title[languageIndex] = cellText;
				}
				break;
			case "description":
				if (!string.IsNullOrEmpty(cellText))
				{
					m_Description[languageIndex] = cellText;
				}
				break;
			case "summary":
				if (!string.IsNullOrEmpty(cellText))
				{
					m_Summary[languageIndex] = cellText;
				}
				break;
			}
		}
		if (IsValid())
		{
			// The hidden inspector label is just the numeric id.
			m_Label = $"{m_ID}";
		}
	}

	/// <summary>
	/// Copies text from loc into each slot that is null or empty here, keeping existing text. For
	/// example, a null French title takes loc's French title, while a set English title is kept.
	/// loc's arrays must be at least as long as these.
	/// </summary>
	public void Append(DeathLoc loc)
	{
		// When the ids differ, nothing is merged.
		if (m_ID != loc.m_ID)
		{
			Debug.LogError("Loc Append Error - ID MISMATCH");
			return;
		}
		for (int i = 0; i < m_Title.Length; i++)
		{
			if (string.IsNullOrEmpty(m_Title[i]))
			{
				m_Title[i] = loc.m_Title[i];
			}
		}
		for (int j = 0; j < m_Description.Length; j++)
		{
			if (string.IsNullOrEmpty(m_Description[j]))
			{
				m_Description[j] = loc.m_Description[j];
			}
		}
		for (int k = 0; k < m_Summary.Length; k++)
		{
			if (string.IsNullOrEmpty(m_Summary[k]))
			{
				m_Summary[k] = loc.m_Summary[k];
			}
		}
	}
}
