/*
 * Holds objective data as parallel arrays indexed by objective id: validity, uid, deed icon,
 * flags, conditions and selection outcomes. Init sizes them all and fills the group slots with
 * empty groups. ObjectiveCount caches how many entries are valid. GetActiveObjectives filters ids
 * by a state array that the caller supplies.
 */
using System.Collections.Generic;
using System.Linq;
using ReignsCore.DoD;
using UnityEngine;

[CreateAssetMenu(menuName = "Reigns/New Objective Data")]
public class ObjectiveData : ScriptableObject
{
	public bool[] valid;
	public string[] uid;
	public Sprite[] deedIcon;
	public bool[] intro;
	public bool[] selectable;
	public bool[] locked;
	public DataGroup<Condition>[] conditions;
	public DataGroup<DataElement>[] selectionOutcomes;

	private int objectiveCount = -1;

	public int ObjectiveCount
	{
		get
		{
			// A cached count of 0 or less is recomputed on each read, and a positive count is not
			// refreshed if valid changes.
			if (objectiveCount <= 0)
			{
				objectiveCount = valid.Count((bool ele) => ele);
			}
			return objectiveCount;
		}
	}

	public void Init(int count)
	{
		valid = new bool[count];
		uid = new string[count];
		deedIcon = new Sprite[count];
		intro = new bool[count];
		selectable = new bool[count];
		locked = new bool[count];
		selectionOutcomes = new DataGroup<DataElement>[count];
		for (int i = 0; i < count; i++)
		{
			selectionOutcomes[i] = new DataGroup<DataElement>();
		}
		conditions = new DataGroup<Condition>[count];
		for (int j = 0; j < count; j++)
		{
			conditions[j] = new DataGroup<Condition>();
		}
	}

	public int[] GetActiveObjectives(int[] completeObjectives)
	{
		List<int> list = new List<int>();
		// Walks ids 0 to ReignsConstants.objectiveCount - 1, so both arrays must be at least that
		// long. It keeps valid ids whose state is neither 0 nor 2, so the states 1, 0, 2, 3 with
		// all entries valid give ids 0 and 3.
		for (int i = 0; i < ReignsConstants.objectiveCount; i++)
		{
			if (valid[i] && completeObjectives[i] != 2 && completeObjectives[i] != 0)
			{
				list.Add(i);
			}
		}
		return list.ToArray();
	}
}
