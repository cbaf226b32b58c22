/*
 * Holds one story node's text per language, filled row by row from a sheet through Parse: the
 * question, plus a left and a right response, each with an answer and optional narration. Parse
 * maps each column header to a language index and an operation. Append then fills gaps from
 * another NodeLoc with the same ID, while Override copies another node's text under a new ID.
 * Language arrays are sized from LocalisationUtil.LanguageCount and indexed by SupportedLanguages
 * values, while the yes and no summaries are single strings, not per language.
 */
using System.Linq;
using Scaffold;
using UnityEngine;

[System.Serializable]
public class NodeLoc : ISheetParseable
{
    #region private classes

    /// <summary>
    /// Per-language answer and narration arrays for one side of the node; Append copies only into
    /// slots that are null or empty, so text already present wins.
    /// </summary>
    [System.Serializable]
    class Response
    {
        public void Append(Response response)
        {
            for (int i = 0; i < m_Answer.Length; i++)
                if (string.IsNullOrEmpty(m_Answer[i]))
                    m_Answer[i] = response.m_Answer[i];

            for (int i = 0; i < m_Narration.Length; i++)
                if (string.IsNullOrEmpty(m_Narration[i]))
                    m_Narration[i] = response.m_Narration[i];
        }

        [SerializeField]
        public string[] m_Answer = new string[LocalisationUtil.LanguageCount];

        [SerializeField]
        public string[] m_Narration = new string[LocalisationUtil.LanguageCount];
    }

    #endregion private classes

    [SerializeField]
    string[] m_Question;

    [SerializeField]
    string m_YesSummary;

    [SerializeField]
    string m_NoSummary;

    [SerializeField]
    Response m_LeftResponse;

    [SerializeField]
    Response m_RightResponse;

    /// <summary>
    /// Inspector label; stays "NONE" until a parse with a valid ID or Override sets it.
    /// </summary>
    [HideInInspector, SerializeField]
    string m_Label = "NONE";

    /// <summary>
    /// -1 marks a node that has no parsed ID; IsValid tests for it.
    /// </summary>
    int m_ID = -1;

    /// <summary>
    /// Headers that carry English text without a language prefix.
    /// </summary>
    string[] m_EnglishDefaults = new[] { "question", "yes_response", "no_response" };

    public NodeLoc()
    {
    }

    public NodeLoc(int id, NodeLoc nodeLoc)
    {
        Override(id, nodeLoc);
    }

    public int ID => m_ID;

    public bool IsValid()
    {
        return m_ID != -1;
    }

    /// <summary>
    /// Only the text at index 0 is checked, whatever the current language.
    /// </summary>
    public bool HasNarration(bool checkLeft)
    {
        return !string.IsNullOrEmpty(checkLeft ? m_LeftResponse.m_Narration[0] : m_RightResponse.m_Narration[0]);
    }

    public bool HasNarration(bool checkLeft, out string narrationString)
    {
        narrationString = checkLeft ? m_LeftResponse.m_Narration[0] : m_RightResponse.m_Narration[0];
        return !string.IsNullOrEmpty(narrationString);
    }

    public string GetQuestion()
    {
        return GetQuestion(LocalisationUtil.CurrentLanguageIndex);
    }

    /// <summary>
    /// An empty question array yields an empty string; otherwise langID must lie within the array.
    /// </summary>
    public string GetQuestion(int langID)
    {
        if (m_Question.Length == 0) return string.Empty;
        return m_Question[langID];
    }

    public string GetResponse(bool isLeft, int langID, bool isNarration = false)
    {
        return GetResponses(isLeft, isNarration)[langID];
    }

    public string[] GetResponses(bool isLeft, bool isNarration = false)
    {
        var response = isLeft ? m_LeftResponse : m_RightResponse;
        return isNarration ? response.m_Narration : response.m_Answer;
    }

    public string GetLeftResponse(int languageID)
    {
        return GetResponses(true)[languageID];
    }

    public string GetRightResponse(int languageID)
    {
        return GetResponses(false)[languageID];
    }

    public string GetLeftNarration(int languageID)
    {
        return GetResponses(true, true)[languageID];
    }

    public string GetRightNarration(int languageID)
    {
        return GetResponses(false, true)[languageID];
    }

    public string GetYesSummary() => m_YesSummary;

    public string GetNoSummary() => m_NoSummary;

    public void Parse(string[] rowElements, string[] columns)
    {
        m_Question = new string[LocalisationUtil.LanguageCount];
        m_YesSummary = null;
        m_NoSummary = null;
        m_LeftResponse = new Response();
        m_RightResponse = new Response();

        // Header examples: "fr_question" gives language "fr" and op "question"; "id" has no
        // underscore, so language stays empty and op is "id".
        for (int i = 0; i < columns.Length; i++)
        {
            string language = string.Empty;
            var text = rowElements[i].Trim();
            var colName = columns[i].ToLower().Trim();
            var op = colName;
            if (op.Contains("_"))
            {
                var split = op.Split('_');
                language = split[0];
                op = split[1];
            }

            var langIndex = -1;
            // For the unprefixed English headers, "yes_response" splits into "yes" and "response",
            // so op is reset to "yes" and the text lands in the English answer.
            if (m_EnglishDefaults.Contains(colName))
            {
                langIndex  = (int)SupportedLanguages.en;
                if (op == "response")
                    op = language;
            }
            else
            {
                // A failed parse, as for the empty language of "id", leaves lang at the enum's
                // zero value, so langIndex is 0 here.
                LocalisationUtil.TryParseToLanguage(language, out var lang);
                langIndex = (int)lang;
            }

            if (langIndex == -1)
            {
                Log.Error($"NodeLoc Parsing Error: '{op}' failed to parse");
                continue;
            }

            if (string.IsNullOrEmpty(op))
            {
                continue;
            }

            switch (op)
            {
                case "id":
                    if (string.IsNullOrEmpty(text))
                    {
                        break;
                    }

                    // Thousands separators are dropped first, so "1,024" parses as 1024.
                    text = text.Replace(",", "");
                    if (!int.TryParse(text, out m_ID))
                        Log.Warning($"[Node] ID Error - '{text}' could not be parsed");
                    break;

                case "question":
                    if (string.IsNullOrEmpty(text))
                    {
                        break;
                    }

                    m_Question[langIndex] = text;
                    break;
                case "yessummary":
                    if (string.IsNullOrEmpty(text))
                    {
                        break;
                    }

                    m_YesSummary = text;
                    break;
                case "nosummary":
                    if (string.IsNullOrEmpty(text))
                    {
                        break;
                    }

                    m_NoSummary = text;
                    break;
                case "yes":
                case "no":
                    if (string.IsNullOrEmpty(text))
                    {
                        break;
                    }

                    {
                        // The yes column fills the right response and the no column the left.
                        var response = op == "yes" ? m_RightResponse : m_LeftResponse;
                        // Text after "=>" becomes narration: "Agree=>The king nods" stores answer
                        // "Agree" and narration "The king nods"; anything after a second "=>" is
                        // dropped.
                        var splitText = text.Split(("=>"));
                        response.m_Answer[langIndex] = splitText[0];

                        if (splitText.Length > 1)
                            response.m_Narration[langIndex] = splitText[1];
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
    /// Fills only empty question and response slots from nodeLoc, after checking both IDs match;
    /// the summaries are left as they are.
    /// </summary>
    public void Append(NodeLoc nodeLoc)
    {
        if (m_ID != nodeLoc.m_ID)
        {
            Debug.LogError($"NodeLoc Append Error - ID MISMATCH");
            return;
        }

        for (int i = 0; i < m_Question.Length; i++)
        {
            if (string.IsNullOrEmpty(m_Question[i]))
                m_Question[i] = nodeLoc.m_Question[i];
        }

        m_LeftResponse.Append(nodeLoc.m_LeftResponse);
        m_RightResponse.Append(nodeLoc.m_RightResponse);
    }

    /// <summary>
    /// Resets every field, then copies all of nodeLoc's questions, summaries and responses, so the
    /// result carries nodeLoc's text under the given id in arrays of its own rather than nodeLoc's.
    /// </summary>
    public void Override(int id, NodeLoc nodeLoc)
    {
        m_ID = id;
        m_Label = $"{id}";

        m_Question = new string[LocalisationUtil.LanguageCount];
        m_YesSummary = null;
        m_NoSummary = null;
        m_LeftResponse = new Response();
        m_RightResponse = new Response();

        for (int i = 0; i < m_Question.Length; i++)
        {
            if (string.IsNullOrEmpty(m_Question[i]))
                m_Question[i] = nodeLoc.m_Question[i];
        }

        if (string.IsNullOrEmpty(m_YesSummary))
            m_YesSummary = nodeLoc.m_YesSummary;

        if (string.IsNullOrEmpty(m_NoSummary))
            m_NoSummary = nodeLoc.m_NoSummary;

        m_LeftResponse.Append(nodeLoc.m_LeftResponse);
        m_RightResponse.Append(nodeLoc.m_RightResponse);
    }
}
