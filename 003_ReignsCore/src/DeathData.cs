/*
 * Holds death data as parallel arrays indexed by the integer value of DeathType, all sized by
 * Init. It also caches a count of valid deaths and looks up a death's lyric text from
 * localisation.
 */
using System.Linq;
using ReignsCore.DoD;
using Scaffold;
using UnityEngine;

[CreateAssetMenu(menuName = "Reigns/New Death Data")]
public class DeathData : ScriptableObject
{
	public bool[] valid;
	public string[] uid;
	public bool[] blockUntilRevealed;
	public bool[] selectable;
	public int[] nodeIndex;
	public DataGroup<DataElement>[] selectionOutcomes;

	private int deathCount = -1;

	public int DeathCount
	{
		get
		{
			// A cached count of 0 or less is recomputed on every read. Once the count is positive,
			// later changes to valid are not reflected.
			if (deathCount <= 0)
			{
				deathCount = valid.Count((bool ele) => ele);
			}
			return deathCount;
		}
	}

	public void Init(int count)
	{
		valid = new bool[count];
		uid = new string[count];
		blockUntilRevealed = new bool[count];
		selectable = new bool[count];
		nodeIndex = new int[count];
		selectionOutcomes = new DataGroup<DataElement>[count];
		for (int i = 0; i < count; i++)
		{
			selectionOutcomes[i] = new DataGroup<DataElement>();
		}
	}

	public string GetDeathLyrics(DeathType type)
	{
		// The death's nodeIndex picks the localised node, whose question text comes back with
		// every '((' and '))' removed, so '((la)) la' becomes 'la la'.
		int index = nodeIndex[(int)type];
		return Scaffold.Services.Get<LocalisationManager>().GetNodeLoc(index).GetQuestion()
			.Replace("((", "")
			.Replace("))", "");
	}
}
