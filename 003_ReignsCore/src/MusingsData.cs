/*
 * Holds nine musing entries, each with an icon and five unlock tiers of outcome groups.
 */
using ReignsCore.DoD;
using UnityEngine;

[CreateAssetMenu(menuName = "Reigns/New Musings Data")]
public class MusingsData : ScriptableObject
{
	public Sprite[] icons;
	public DataGroup<DataElement>[] unlock1;
	public DataGroup<DataElement>[] unlock2;
	public DataGroup<DataElement>[] unlock3;
	public DataGroup<DataElement>[] unlock4;
	public DataGroup<DataElement>[] unlock5;

	/// <summary>
	/// Sizes every array to a fixed 9 entries and gives each unlock slot an empty group, while
	/// icons stay null until assigned.
	/// </summary>
	public void Init()
	{
		icons = new Sprite[9];
		unlock1 = new DataGroup<DataElement>[9];
		unlock2 = new DataGroup<DataElement>[9];
		unlock3 = new DataGroup<DataElement>[9];
		unlock4 = new DataGroup<DataElement>[9];
		unlock5 = new DataGroup<DataElement>[9];
		for (int i = 0; i < 9; i++)
		{
			unlock1[i] = new DataGroup<DataElement>();
			unlock2[i] = new DataGroup<DataElement>();
			unlock3[i] = new DataGroup<DataElement>();
			unlock4[i] = new DataGroup<DataElement>();
			unlock5[i] = new DataGroup<DataElement>();
		}
	}
}
