/*
 * An asset that holds the array of general keyword localisation entries.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Reigns/New General Keyword Data")]
public class GeneralKeywordData : ScriptableObject
{
	public GeneralLoc[] generalKeywords;
}
