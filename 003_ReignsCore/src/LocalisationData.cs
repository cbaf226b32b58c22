/*
 * Holds the localisation tables in a Unity asset and answers lookups: general entries by string
 * key, and node, objective, death, song-puzzle and bearer entries by array position through
 * GetLoc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Reigns/New Localisation Data")]
public class LocalisationData : ScriptableObject
{
    [SerializeField]
    NodeLoc[] m_NodeLoc;

    [SerializeField]
    GeneralLoc[] m_GeneralLoc;

    [SerializeField]
    ObjectiveLoc[] m_ObjectiveLoc;

    [SerializeField]
    DeathLoc[] m_DeathLoc;

    [SerializeField]
    SongPuzzleLoc[] m_SongPuzzleLoc;

    [SerializeField]
    BearerLoc[] m_BearerLoc;

    [SerializeField]
    FontData[] m_FontData;

    /// <summary>
    /// Returns the first entry whose Key equals key exactly, or null when none matches.
    /// </summary>
    public GeneralLoc GetGeneral(string key)
    {
        var index = Array.FindIndex(m_GeneralLoc, ele => ele.Key == key);
        if (index < 0)
        {
            return null;
        }

        return m_GeneralLoc[index];
    }

    /// <summary>
    /// Unlike GetGeneral, yields every entry with that exact key, so duplicates all appear; the
    /// query is lazy and runs when enumerated.
    /// </summary>
    public IEnumerable<GeneralLoc> GetGeneralByKeyword(string keyword)
    {
        return m_GeneralLoc.Where(item => item.Key == keyword);
    }

    public IEnumerable<GeneralLoc> GetAllGeneral()
    {
        return m_GeneralLoc;
    }

    public NodeLoc GetNode(int nodeID)
    {
        return GetLoc(m_NodeLoc, nodeID);
    }

    public ObjectiveLoc GetObjective(int deedID)
    {
        return GetLoc(m_ObjectiveLoc, deedID);
    }

    public DeathLoc GetDeath(int deathID)
    {
        return GetLoc(m_DeathLoc, deathID);
    }

    public SongPuzzleLoc GetSongPuzzle(int songPuzzleID)
    {
        return GetLoc(m_SongPuzzleLoc, songPuzzleID);
    }

    public BearerLoc GetBearer(int bearerID)
    {
        return GetLoc(m_BearerLoc, bearerID);
    }

    /// <summary>
    /// The int is a position in data, not a parsed ID: with 3 entries, 0 to 2 return entries, while
    /// -1, 3 or a null array give default, which is null for class types such as NodeLoc.
    /// </summary>
    T GetLoc<T>(T[] data, int index)
    {
        if (data == null)
        {
            return default;
        }

        if (index < 0)
        {
            return default;
        }

        if (index >= data.Length)
        {
            return default;
        }

        return data[index];
    }
}
