/*
 * An asset that holds thirteen numbered arrays of outcome groups, bucket0 to bucket12, plus an
 * integer array of XP values per level. No shown method sizes or fills these arrays, so they hold
 * only what is assigned to them.
 */
using ReignsCore.DoD;
using UnityEngine;

[CreateAssetMenu(menuName = "Reigns/New Reputation Progression Data")]
public class ReputationProgressionData : ScriptableObject
{
	public DataGroup<DataElement>[] bucket0;

	public DataGroup<DataElement>[] bucket1;

	public DataGroup<DataElement>[] bucket2;

	public DataGroup<DataElement>[] bucket3;

	public DataGroup<DataElement>[] bucket4;

	public DataGroup<DataElement>[] bucket5;

	public DataGroup<DataElement>[] bucket6;

	public DataGroup<DataElement>[] bucket7;

	public DataGroup<DataElement>[] bucket8;

	public DataGroup<DataElement>[] bucket9;

	public DataGroup<DataElement>[] bucket10;

	public DataGroup<DataElement>[] bucket11;

	public DataGroup<DataElement>[] bucket12;

	public int[] cumulativeXPForLevels;
}
