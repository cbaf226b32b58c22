/*
 * Scene service that fronts a LocalisationData asset. It registers itself with Services while
 * alive so static callers can reach it, and forwards text lookups to the asset. It warns when a
 * general key is missing and caches font data loaded on demand from Resources. DoReplacement is a
 * static helper that substitutes placeholders in a string using the language's pattern syntax.
 */
using System.Collections.Generic;
using Scaffold;
using UnityEngine;

public class LocalisationManager : MonoBehaviour
{
    [SerializeField]
    LocalisationData m_Data;

    [SerializeField]
    List<FontData> m_LoadedFonts;

    protected void Awake()
    {
        Services.Register(this);
    }

    protected void OnDestroy()
    {
        Services.Unregister(this);
    }

    public IEnumerable<GeneralLoc> GetGeneralByKeyword(string keyword)
    {
        return m_Data.GetGeneralByKeyword(keyword);
    }

    /// <summary>
    /// Missing keys log a warning and yield null, which RosettaPebble turns into an error string.
    /// </summary>
    public GeneralLoc GetGeneralLoc(string key)
    {
        var loc = m_Data.GetGeneral(key);
        if (loc == null)
        {
            Log.Warning($"<color=cyan>RosettaPebble ERROR</color>: Loc text not found for key: <b>{key}</b>");
            return null;
        }

        return loc;
    }

    public NodeLoc GetNodeLoc(int id)
    {
        return m_Data.GetNode(id);
    }

    public DeathLoc GetDeathLoc(int id)
    {
        return m_Data.GetDeath(id);
    }

    public ObjectiveLoc GetObjectiveLoc(int id)
    {
        return m_Data.GetObjective(id);
    }

    public SongPuzzleLoc GetSongPuzzleLoc(int id)
    {
        return m_Data.GetSongPuzzle(id);
    }

    public BearerLoc GetBearerLoc(int id)
    {
        return m_Data.GetBearer(id);
    }

    /// <summary>
    /// Checks the cache first; otherwise loads FontData/&lt;language name&gt; from Resources, e.g.
    /// FontData/en for SupportedLanguages.en, and caches a hit so later calls skip the load.
    /// </summary>
    public bool RequestFontData(SupportedLanguages type, out FontData fontData)
    {
        fontData = m_LoadedFonts.Find(ele => ele.Language == type);
        if (fontData != null)
        {
            return true;
        }

        fontData = Resources.Load<FontData>($"FontData/{type.ToString()}");
        if (fontData != null)
        {
            m_LoadedFonts.Add(fontData);
            return true;
        }

        fontData = null;
        return false;
    }

    public static string DoReplacement(string value, Dictionary<string,string> replacementDict, int langIndex)
    {
        var result = value;
        string patternSyntaxOpen = TextUtil.GetPatternSyntaxOpen(langIndex);  ;
        string patternSyntaxClose = TextUtil.GetPatternSyntaxClose(langIndex);
        // Each key is replaced wherever it is wrapped open-then-close, and also where it is
        // wrapped close-then-open.
        foreach (var (locKey, replacement) in replacementDict)
        {
            result = result.Replace(patternSyntaxOpen + locKey + patternSyntaxClose, replacement);
            result = result.Replace(patternSyntaxClose + locKey + patternSyntaxOpen, replacement);
        }

        return result;
    }
}
