using System;
using Scaffold;
using UnityEngine;

/// <summary>
/// One spreadsheet row with the death ID and a title, description and summary for each language.
/// </summary>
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

	/// <summary>
	/// Header prefixes before '_' pick the language slot; the text after it picks the field, so
	/// "fr_summary" fills the summary for that language.
	/// </summary>
	public void Parse(string[] cellValues, string[] columnHeaders)
	{
		m_Title = new string[LocalisationUtil.LanguageCount];
		m_Description = new string[LocalisationUtil.LanguageCount];
		m_Summary = new string[LocalisationUtil.LanguageCount];
		for (int i = 0; i < columnHeaders.Length; i++)
		{
			string text = string.Empty;
			string text2 = cellValues[i].Trim();
			string text3 = columnHeaders[i].ToLower().Trim();
			if (text3.Contains("_"))
			{
				string[] array = text3.Split(new char[1] { '_' });
				text = array[0];
				text3 = array[1];
			}
			LocalisationUtil.TryParseToLanguage(text, out var language);
			int num = (int)language;
			if (string.IsNullOrEmpty(text3))
			{
				continue;
			}
			switch (text3)
			{
			case "name":
			{
				// An unknown name sets the id to -1.
				m_ID = Enum.TryParse<DeathType>(text2, out var result) ? (int)result : -1;
				break;
			}
			case "title":
				// Blank cells are skipped so the slot stays null, which lets Append fill it later.
				if (!string.IsNullOrEmpty(text2))
				{
					m_Title[num] = text2;
				}
				break;
			case "description":
				if (!string.IsNullOrEmpty(text2))
				{
					m_Description[num] = text2;
				}
				break;
			case "summary":
				if (!string.IsNullOrEmpty(text2))
				{
					m_Summary[num] = text2;
				}
				break;
			}
		}
		if (IsValid())
		{
			m_Label = $"{m_ID}";
		}
	}

	/// <summary>
	/// Merges a second row with the same ID, filling only empty slots; text already present is
	/// kept.
	/// </summary>
	public void Append(DeathLoc loc)
	{
		// Mismatched IDs are logged and ignored, leaving this record unchanged.
		if (m_ID != loc.m_ID)
		{
			Debug.LogError("Loc Append Error - ID MISMATCH");
			return;
		}
		// Expects loc's arrays to be at least as long, which holds when both were built with the
		// same LanguageCount.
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
		for (int num = 0; num < m_Summary.Length; num++)
		{
			if (string.IsNullOrEmpty(m_Summary[num]))
			{
				m_Summary[num] = loc.m_Summary[num];
			}
		}
	}
}
