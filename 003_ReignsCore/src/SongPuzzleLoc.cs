/*
 * Holds one song puzzle's question text per language, parsed from a sheet row with the same
 * language-prefixed headers as the other loc types.
 */
using System;
using UnityEngine;

[Serializable]
public class SongPuzzleLoc : ISheetParseable
{
    [HideInInspector, SerializeField]
    string m_Label;

    /// <summary>
    /// -1 means the id column named no known value; IsValid checks it.
    /// </summary>
    int id = -1;

    [SerializeField]
    string[] m_Question;

    public SongPuzzleType SongPuzzleID => (SongPuzzleType)id;

    public int ID => id;

    public bool IsValid()
    {
        return id != -1;
    }

    public string GetQuestion(int languageID)
    {
        // No range check on languageID.
        return m_Question[languageID];
    }

    public string GetQuestion()
    {
        return m_Question[LocalisationUtil.CurrentLanguageIndex];
    }

    public void Parse(string[] cellValues, string[] colHeaders)
    {
        m_Question = new string[LocalisationUtil.LanguageCount];

        for (int i = 0; i < colHeaders.Length; i++)
        {
            string language = string.Empty;
            var text = cellValues[i].Trim();
            var colName = colHeaders[i].ToLower().Trim();
            // e.g. "en_question" targets the question column for English; unprefixed headers leave
            // langIndex at 0.
            if (colName.Contains("_"))
            {
                var split = colName.Split('_');
                language = split[0];
                colName = split[1];
            }

            LocalisationUtil.TryParseToLanguage(language, out var lang);
            var langIndex = (int)lang;
            if (string.IsNullOrEmpty(colName)) continue;
            switch (colName)
            {
                // The id cell holds a SongPuzzleStepType name, and its numeric value becomes the
                // ID.
                case "id":
                    // An unknown name sets the id to -1.
                    id = Enum.TryParse(text, out SongPuzzleStepType deedID) ? (int)deedID : -1;
                    break;
                case "question":
                    if (string.IsNullOrEmpty(text))
                    {
                        break;
                    }
                    m_Question[langIndex] = text;
                    break;
            }
        }

        if (IsValid())
        {
            // The label pairs the ID with the question at index 0.
            m_Label = $"{id}-{m_Question[0]}";
        }
    }
}
