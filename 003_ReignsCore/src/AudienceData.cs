/*
 * Holds audience data in two parallel arrays, an element group and a condition group for each
 * index, which Init sizes and fills.
 */
using ReignsCore.DoD;
using UnityEngine;

[CreateAssetMenu(menuName = "Reigns/New Audience Data")]
public class AudienceData : ScriptableObject
{
	public DataGroup<DataElement>[] audienceElements;
	public DataGroup<Condition>[] conditions;
	/// <summary>
	/// Each slot gets an empty group, so later Append calls work on it without a null check.
	/// </summary>
	public void Init(int count)
	{
		audienceElements = new DataGroup<DataElement>[count];
		conditions = new DataGroup<Condition>[count];
		for (int i = 0; i < count; i++)
		{
			conditions[i] = new DataGroup<Condition>();
			audienceElements[i] = new DataGroup<DataElement>();
		}
	}
}
