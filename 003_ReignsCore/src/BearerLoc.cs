using System;
using UnityEngine;
using Scaffold;

/// <summary>
/// One spreadsheet row holding a bearer ID plus a title per language.
/// </summary>
[Serializable]
public class BearerLoc : ISheetParseable
{
	[HideInInspector]
	[SerializeField]
	private string m_Label;

	[SerializeField]
	private string[] m_Title;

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

	/// <summary>
	/// Headers like "en_title" split into a language prefix and a field; a header without '_' uses
	/// the language parsed from an empty prefix.
	/// </summary>
	public void Parse(string[] cellValues, string[] colHeaders)
	{
		m_Title = new string[LocalisationUtil.LanguageCount];
		for (int i = 0; i < colHeaders.Length; i++)
		{
			string text = string.Empty;
			string text2 = cellValues[i].Trim();
			string text3 = colHeaders[i].ToLower().Trim();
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
			case "bearer":
			{
				// An unknown bearer name sets the id to -1.
				m_ID = Enum.TryParse<BearerType>(text2, out var result) ? (int)result : -1;
				break;
			}
			case "title":
				// Empty cells leave the title slot null rather than setting an empty string.
				if (!string.IsNullOrEmpty(text2))
				{
					m_Title[num] = text2;
				}
				break;
			}
		}
		if (IsValid())
		{
			// The label uses the title at index 0.
			m_Label = $"{m_ID}-{m_Title[0]}";
		}
	}
}
