/*
 * Pairs a keyword key with one text per language index, and uses the text at index 0 as the
 * fallback.
 */
using System;
using Scaffold;
using UnityEngine;

[Serializable]
public class GeneralLoc
{
	[SerializeField]
	private string m_Key;

	[SerializeField]
	private string[] m_Values;

	public string Key
	{
		get { return m_Key; }
		set { m_Key = value; }
	}

	public bool RequiresSubstitution
	{
		get
		{
			// A first text containing '<' marks the entry as needing substitution, and an empty
			// array never does.
			if (m_Values.Length != 0)
            {
                return m_Values[0].Contains("<");
            }

            return false;
		}
	}

    public string[] Values => m_Values;

    public GeneralLoc(string key, string[] values)
    {
        m_Key = key;
        m_Values = values;
    }
    
    public string GetValue(int languageID)
    {
        // Logs an out-of-range index and returns the index-0 text.
        if (languageID >= m_Values.Length)
        {
            Log.Error(" '" + m_Key + "' has a problem");
            return m_Values[0];
        }
        string text = m_Values[languageID];
        // A null or empty text also falls back to index 0. For example, with the values 'Yes', '',
        // 'Oui', GetValue(1) returns 'Yes'.
        if (string.IsNullOrEmpty(text))
        {
            text = m_Values[0];
        }
        return text;
    }

	public string GetValue()
	{
		return GetValue(LocalisationUtil.CurrentLanguageIndex);
	}
}
