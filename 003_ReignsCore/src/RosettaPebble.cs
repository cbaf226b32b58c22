/*
 * Resolves one localised string and, when bound to a TMP_Text, keeps that text and its font in
 * step with the language. Text comes either from a key looked up through the LocalisationManager
 * on every GetValue, or from a per-language values array, which wins when set. The language is the
 * override index, or the global one while the override is -1. GetValue picks the entry, runs
 * placeholder replacement and the pre- and post-processors, and writes the result to the target.
 * Binding a target subscribes the instance to LocalisationUtil.LanguageChanged, so each language
 * change swaps the font and rewrites the text.
 */
using Scaffold;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using System;

[Serializable]
public class RosettaPebble
{
    #region Fields
    [SerializeReference]
    TMP_Text targetTMP;

    HorizontalAlignmentOptions defaultHorizontalAlignment;
    string currentKey;
    string[] values;
    /// <summary>
    /// Placeholder map used by ProcessText; it persists across SetTo calls that don't pass a new
    /// one.
    /// </summary>
    Dictionary<string, string> replacementDict = new Dictionary<string, string>();
    /// <summary>
    /// -1 means follow LocalisationUtil.CurrentLanguageIndex.
    /// </summary>
    int overrideLanguage = -1;
    Func<string, int, string> OnPreLanguageFix;
    Func<string, int, string> OnPostLanguageFix;
    bool ignoreAlignmentChanges = false;
    #endregion Fields

    #region Constructor
    public RosettaPebble(string key)
    {
        // GetData returns null if the key is missing, because GetGeneralLoc returns null.
        GetData(key);
        // The lookup result is discarded; only the key is kept, and GetValue looks it up again.
        currentKey = key;
    }

    public RosettaPebble(string[] keys)
    {
        foreach (string key in keys)
        {
            GetData(key);
        }

        // The first key becomes current; an empty array throws here.
        currentKey = keys[0];
    }

    public RosettaPebble(TMP_Text targetTMP)
    {
        this.targetTMP = targetTMP;
        this.defaultHorizontalAlignment = this.targetTMP.horizontalAlignment;
        // Subscribes and applies the current language's font at once; with no key yet, no text is
        // written.
        RegisterLanguageUpdate();
    }

    public RosettaPebble(TMP_Text targetTMP, string key)
    {
        GetData(key);
        currentKey = key;
        this.targetTMP = targetTMP;
        RegisterLanguageUpdate();
    }

    public RosettaPebble(TMP_Text targetTMP, string[] keys)
    {
        foreach (string key in keys)
        {
            GetData(key);
        }

        currentKey = keys[0];
        this.targetTMP = targetTMP;
        RegisterLanguageUpdate();
    }
    #endregion Constructor

    public void SetLanguageOverride(int langIndex)
    {
        overrideLanguage = langIndex;
        Refresh();
    }

    public void ClearLanguageOverride()
    {
        overrideLanguage = -1;
        Refresh();
    }

    /// <summary>
    /// values, when not null, take precedence over locKey in GetValue; the replacement map from
    /// earlier calls is kept.
    /// </summary>
    public string SetTo(string locKey, string[] values = null, int overrideLanguage = -1)
    {
        this.values = values;
        currentKey = locKey;
        this.overrideLanguage = overrideLanguage;
        return GetValue();
    }

    public string SetTo(string locKey, Dictionary<string, string> replacementDict, int overrideLanguage = -1)
    {
        this.replacementDict = replacementDict;
        // The cast picks the string[] overload instead of recursing into this one.
        return SetTo(locKey, (string[])null, overrideLanguage);
    }

    public void SetToOverride(string[] values, int overrideLanguage = -1)
    {
        // The empty key leaves values as the only source, so a null values array makes GetValue
        // return "BLANK KEY ERROR".
        SetTo(String.Empty, values, overrideLanguage);
    }

    public void SetToOverride(string[] values, Dictionary<string, string> replacementDict, int overrideLanguage = -1)
    {
        this.replacementDict = replacementDict;
        SetTo(String.Empty, values, overrideLanguage);
    }

    public void SetPreLanguageProcess(Func<string, int, string> TextProcessor)
    {
        this.OnPreLanguageFix = TextProcessor;
    }

    /// <summary>
    /// Add combines delegates; since they return a value, all of them run on the same input but
    /// only the last one's result is used.
    /// </summary>
    public void AddPreLanguageProcess(Func<string, int, string> TextProcessor)
    {
        this.OnPreLanguageFix += TextProcessor;
    }

    public void SetPostLanguageProcess(Func<string, int, string> TextProcessor)
    {
        this.OnPostLanguageFix = TextProcessor;
    }

    public void AddPostLanguageProcess(Func<string, int, string> TextProcessor)
    {
        this.OnPostLanguageFix += TextProcessor;
    }

    #region Get
    /// <summary>
    /// Returns the current text associated. If you call this at the start (awake, or start), it can return null.
    /// </summary>
    public string GetValue()
    {
        if (String.IsNullOrEmpty(currentKey) && values == null)
            return "BLANK KEY ERROR";

        var currentValue = values;
        if (currentValue == null)
        {
            currentValue = GetData(currentKey);

            if (currentValue == null)
                return "NO LOCDATA FOUND ERROR";
        }


        if (currentValue.Length == 0)
            return "EMPTY ARRAY ERROR";

        // Example: with overrideLanguage -1 and global index 2, index 2 is read; a values array of
        // length 2 would then hit the range check.
        var languageIndex = overrideLanguage != -1 ? overrideLanguage : LocalisationUtil.CurrentLanguageIndex;

        if (languageIndex >= currentValue.Length || languageIndex < 0)
        {
            Debug.LogError("Language index out of range. Returning ERROR");
            return "OOB ERROR";
        }

        // Font and spacing are updated before the text is set.
        RefreshLanguage(languageIndex);

        string result = currentValue[languageIndex];
        result = ProcessText(result, languageIndex);

        // If no text but yet we found keys, write the language id for debug purposes
        if (string.IsNullOrEmpty(result) && overrideLanguage == -1)
        {
            if (!string.IsNullOrEmpty(currentValue[0])) // don't bother if loc key is empty
            {
                // For values {"Hello", ""} at index 1 this yields the enum name of 1 in brackets,
                // then Hello.
                result = $"[{(SupportedLanguages)languageIndex}] {currentValue[0]}";
            }
        }

        if (targetTMP != null)
        {
            targetTMP.text = result;
        }

        return result;
    }

    private string ProcessText(string value, int languageIndex)
    {
        if(String.IsNullOrEmpty(value))
        {
            return value;
        }

        // Turns literal backslash-n sequences from the sheet into real line breaks.
        value = value.Replace("\\n", "\n");
        string patternSyntaxOpen = TextUtil.GetPatternSyntaxOpen(languageIndex); ;
        string patternSyntaxClose = TextUtil.GetPatternSyntaxClose(languageIndex);
        // Each key is tried as given, lowercased and uppercased, so "Name" also matches wrapped
        // "name" and "NAME"; replacement runs before the custom processors, which therefore see
        // substituted text.
        foreach (var (locKey, replacement) in replacementDict)
        {
            value = value.Replace(patternSyntaxOpen + locKey + patternSyntaxClose, replacement);
            value = value.Replace(patternSyntaxOpen + locKey.ToLower() + patternSyntaxClose, replacement);
            value = value.Replace(patternSyntaxOpen + locKey.ToUpper() + patternSyntaxClose, replacement);
        }

        value = ApplyPreLanguageFixProcess(value, languageIndex);
        value = TextUtil.FixLineBreaks(value);
        value = ReplaceBrokenColourTag(value, languageIndex);
        value = ReplaceInvertedTriangleBrackets(value, languageIndex);
        value = TextUtil.RemoveUnusedBrackets(value, languageIndex);
        value = ApplyPostLanguageFixProcess(value, languageIndex);

        // Every language except SupportedLanguages.sc goes through ReplaceChineseEllipsis.
        if (languageIndex != (int)SupportedLanguages.sc)
        {
            value = TextUtil.ReplaceChineseEllipsis(value);
        }

        return value;
    }

    private string ReplaceBrokenColourTag(string value, int langIndex)
    {
        return value;
    }

    private string ReplaceInvertedTriangleBrackets(string value, int langIndex)
    {
        return value;
    }

    private string ApplyPreLanguageFixProcess(string value, int langIndex)
    {
        if (OnPreLanguageFix == null)
        {
            return value;
        }

        return OnPreLanguageFix(value, langIndex);
    }

    private string ApplyPostLanguageFixProcess(string value, int langIndex)
    {
        if (OnPostLanguageFix == null)
        {
            return value;
        }

        return OnPostLanguageFix(value, langIndex);
    }

    /// <summary>
    /// Returns the current text associated. If you call this at the start (awake, or start), it can return null.
    /// </summary>
    public string GetValue(Dictionary<string, string> replacementDict)
    {
        // The map is stored, so later GetValue calls keep using it.
        this.replacementDict = replacementDict;
        return GetValue();
    }

    public void Refresh()
    {
        // Same language choice as GetValue, then UpdateLanguage refreshes font and text.
        int langIndex = overrideLanguage != -1 ? overrideLanguage : LocalisationUtil.CurrentLanguageIndex;
        UpdateLanguage(langIndex);
    }

    /// <summary>
    /// Returns null when the key is not found.
    /// </summary>
    string[] GetData(string locKey) => LocalisationUtil.LocalisationManager.GetGeneralLoc(locKey)?.Values;
    #endregion Get

    #region UpdateLanguage

    private void RegisterLanguageUpdate()
    {
        if (targetTMP == null)
        {
            return;
        }

        LocalisationUtil.LanguageChanged += UpdateLanguage;

        int langIndex = overrideLanguage != -1 ? overrideLanguage : LocalisationUtil.CurrentLanguageIndex;
        UpdateLanguage(langIndex);
    }

    /// <summary>
    /// Runs for each LanguageChanged event with the new global index; with neither key nor values
    /// set it only refreshes the font.
    /// </summary>
    private void UpdateLanguage(int id)
    {
        RefreshLanguage(id);

        if (String.IsNullOrEmpty(currentKey) && values == null)
            return;

        GetValue();
    }

    void RefreshLanguage(int id)
    {
        if (targetTMP == null)
        {
            return;
        }

        // update properties
        int langIndex = overrideLanguage != -1 ? overrideLanguage : id;
        // An override beats id, so a pebble with an override keeps that language's font after a
        // global change.
        UpdateFont(langIndex);
        UpdateAlignment(langIndex);
        UpdateLineSpacing(langIndex);
    }
    #endregion UpdateLanguage

    #region UpdateSettings
    void UpdateAlignment(int languageIndex)
    {
        if (ignoreAlignmentChanges)
        {
            return;
        }
    }

    public void SetIgnoreAlignmentChanges(bool value)
    {
        ignoreAlignmentChanges = value;
    }

    void UpdateLineSpacing(int languageIndex)
    {
        if (targetTMP == null)
        {
            return;
        }

        if (String.IsNullOrEmpty(targetTMP.text))
        {
            targetTMP.lineSpacing = 0.0f;
            return;
        }

        float lineSpacing = 0.0f;

        targetTMP.lineSpacing = lineSpacing;
    }

    void UpdateFont(int id)
    {
       var langType = (SupportedLanguages)id;
       LocalisationUtil.LocalisationManager.RequestFontData(langType, out var fontData);

        // A language without loadable font data falls back to the English font.
        if (fontData == null)
        {
            //Default to English
            LocalisationUtil.LocalisationManager.RequestFontData(SupportedLanguages.en, out fontData);
        }

        targetTMP.font = fontData.Font;
    }

    #endregion UpdateSettings
}
