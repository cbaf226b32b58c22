/*
 * Holds one objective's title, lyrics, objective and effect text per language, parsed from a sheet
 * row with the same header scheme as NodeLoc. The "name" column is matched against ObjectiveType
 * names, and that enum value becomes the ID. Append fills the empty slots of all four arrays from
 * another entry with the same ID.
 */
using System;
using UnityEngine;

[Serializable]
public class ObjectiveLoc : ISheetParseable
{
    [HideInInspector, SerializeField]
    string m_Label;

    /// <summary>
    /// -1 means no name matched; IsValid checks it, and DeedID casts it back to ObjectiveType.
    /// </summary>
    int id = -1;

    [SerializeField]
    string[] m_Title;

    [SerializeField]
    string[] m_Lyrics;

    [SerializeField]
    string[] m_Objective;

    [SerializeField]
    string[] m_Effect;

    public ObjectiveType DeedID => (ObjectiveType) id;

    public int ID => id;

    public bool IsValid()
    {
        return id != -1;
    }

    /// <summary>
    /// These getters do no range check; the explicit and current-language forms read the same
    /// arrays.
    /// </summary>
    public string GetTitle(int languageID)
    {
        return m_Title[languageID];
    }

    public string GetLyrics(int languageID)
    {
        return m_Lyrics[languageID];
    }

    public string GetObjective(int languageID)
    {
        return m_Objective[languageID];
    }

    public string GetEffect(int languageID)
    {
        return m_Effect[languageID];
    }

    public string GetTitle()
    {
        return m_Title[LocalisationUtil.CurrentLanguageIndex];
    }

    public string GetLyrics()
    {
        return m_Lyrics[LocalisationUtil.CurrentLanguageIndex];
    }

    public string GetObjective()
    {
        return m_Objective[LocalisationUtil.CurrentLanguageIndex];
    }

    public string GetEffect()
    {
        return m_Effect[LocalisationUtil.CurrentLanguageIndex];
    }

    public void Parse(string[] cellValues, string[] colHeaders)
    {
        // Each parse starts fresh arrays of LanguageCount slots, dropping any earlier text.
        m_Title = new string[LocalisationUtil.LanguageCount];
        m_Lyrics = new string[LocalisationUtil.LanguageCount];
        m_Objective = new string[LocalisationUtil.LanguageCount];
        m_Effect = new string[LocalisationUtil.LanguageCount];

        for (int i = 0; i < colHeaders.Length; i++)
        {
            string language = string.Empty;
            var text = cellValues[i].Trim();
            var colName = colHeaders[i].ToLower().Trim();
            // Headers such as "de_title" split into language "de" and column "title"; unprefixed
            // headers keep an empty language, and the failed parse below leaves langIndex at 0.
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
                case "name":
                    // An unknown name sets the id to -1.
                    id = Enum.TryParse(text, out ObjectiveType deedID) ? (int)deedID : -1;
                    break;
                case "title":
                    // Empty cells are skipped, so an empty column never overwrites text from an
                    // earlier column of the same language.
                    if (string.IsNullOrEmpty(text))
                    {
                        break;
                    }

                    m_Title[langIndex] = text;
                    break;
                case "lyrics":
                    if (string.IsNullOrEmpty(text))
                    {
                        break;
                    }

                    m_Lyrics[langIndex] = text;
                    break;
                case "objective":
                    if (string.IsNullOrEmpty(text))
                    {
                        break;
                    }

                    m_Objective[langIndex] = text;
                    break;
                case "effect":
                    if (string.IsNullOrEmpty(text))
                    {
                        break;
                    }

                    m_Effect[langIndex] = text;
                    break;
            }
        }

        // The label joins the ID with the title at index 0, e.g. "3-Harvest" for ID 3.
        if (IsValid())
        {
            m_Label = $"{id}-{m_Title[0]}";
        }
    }

    /// <summary>
    /// A mismatched ID logs an error and leaves this entry unchanged; otherwise each slot that is
    /// null or empty takes loc's value, so text already parsed wins.
    /// </summary>
    public void Append(ObjectiveLoc loc)
    {
        if (id != loc.id)
        {
            Debug.LogError($"Loc Append Error - ID MISMATCH");
            return;
        }

        for (int i = 0; i < m_Title.Length; i++)
        {
            if (string.IsNullOrEmpty(m_Title[i]))
                m_Title[i] = loc.m_Title[i];
        }

        for (int i = 0; i < m_Lyrics.Length; i++)
        {
            if (string.IsNullOrEmpty(m_Lyrics[i]))
                m_Lyrics[i] = loc.m_Lyrics[i];
        }

        for (int i = 0; i < m_Effect.Length; i++)
        {
            if (string.IsNullOrEmpty(m_Effect[i]))
                m_Effect[i] = loc.m_Effect[i];
        }

        for (int i = 0; i < m_Objective.Length; i++)
        {
            if (string.IsNullOrEmpty(m_Objective[i]))
                m_Objective[i] = loc.m_Objective[i];
        }
    }
}
