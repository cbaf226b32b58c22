/*
 * Static hub for the active language: it resolves the LocalisationManager service, derives the
 * language count from the SupportedLanguages enum names, and stores the current index, announcing
 * each change through LanguageChanged.
 */
using System;
using Scaffold;
using UnityEngine;

public static class LocalisationUtil
{
    static ServiceRef<LocalisationManager> m_LocalisationManager;

    public static LocalisationManager LocalisationManager => m_LocalisationManager.Ref;

    static string[] m_SupportedLanguageNames;

    public static int LanguageCount
    {
        get
        {
            return GetSupportedLanguagesNames().Length;
        }
    }

    static int m_CurrentLanguageIndex;

    public static int CurrentLanguageIndex
    {
        get { return m_CurrentLanguageIndex; }
    }

    public static event Action<int> LanguageChanged;

    /// <summary>
    /// Clamps into range, so with 5 languages 7 becomes 4 and -2 becomes 0; listeners are notified
    /// even when the index is unchanged.
    /// </summary>
    public static void SetLanguageIndex(int index)
    {
        m_CurrentLanguageIndex = Mathf.Clamp(index, 0, LanguageCount - 1);
        LanguageChanged?.Invoke(m_CurrentLanguageIndex);
    }

    static string[] GetSupportedLanguagesNames() => m_SupportedLanguageNames ??= Enum.GetNames(typeof(SupportedLanguages));

    public static bool TryParseToLanguage(string value,out SupportedLanguages lang)
    {
        if(value == "es-419")
        {
            value = "es_latam";
        }

        return Enum.TryParse<SupportedLanguages>(value, out lang);
    }

}
