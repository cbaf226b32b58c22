/*
 * Serializable wrapper that holds one array of string values.
 */
using Scaffold;
using UnityEngine;

[System.Serializable]
public struct LocalisedString
{
	public string[] values;
}
