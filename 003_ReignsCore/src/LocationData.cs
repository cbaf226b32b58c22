/*
 * Holds location data as parallel arrays: whether each location starts unlocked, its tint and
 * negative index groups, and a bearer filter.
 */
using System;
using ReignsCore.DoD;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Reigns/New Location Data")]
public class LocationData : ScriptableObject
{
    public bool[] startUnlocked = new bool[11];

    public DataGroup<int>[] tints = new DataGroup<int>[11];

    public DataGroup<int>[] negative = new DataGroup<int>[11];

    public BearerFilter[] bearerFilter = new BearerFilter[11];

    /// <summary>
    /// Init only allocates the arrays, so the tints and negative slots stay null and every filter's
    /// bearers stays null until assigned.
    /// </summary>
    public void Init(int count)
    {
        startUnlocked = new bool[count];
        tints = new DataGroup<int>[count];
        negative = new DataGroup<int>[count];
        bearerFilter = new BearerFilter[count];
    }
}

[Serializable]
public struct BearerFilter
{
    public bool[] bearers;

    /// <summary>
    /// Builds a mask of the given length with each listed index set to true, so indices 0 and 3
    /// with length 5 give true, false, false, true, false. Every index must be below length, and
    /// duplicates are harmless.
    /// </summary>
    public BearerFilter(int[] bearers, int length)
    {
        this.bearers = new bool[length];
        for (int i = 0; i < bearers.Length; i++)
        {
            this.bearers[bearers[i]] = true;
        }
    }
}
