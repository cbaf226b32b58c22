/*
 * Holds song puzzle data as parallel arrays indexed by puzzle id: validity, type, answer groups,
 * success and fail values, outcome groups and an icon name.
 */
using ReignsCore.DoD;
using UnityEngine;

[CreateAssetMenu(menuName = "Reigns/New SongPuzzle Data")]
public class SongPuzzleData : ScriptableObject
{
    public bool[] valid;

    public SongPuzzleType[] type;

    public DataGroup<SongPuzzleAnswer>[] answer;

    public int[] success;

    public int[] fail;

    public DataGroup<DataElement>[] outcome;

    public string[] icon;

    /// <summary>
    /// Gives each answer and outcome slot an empty group. Icons stay null, flags stay false, and
    /// type, success and fail stay 0.
    /// </summary>
    public void Init(int count)
    {
        answer = new DataGroup<SongPuzzleAnswer>[count];
        for (int i = 0; i < count; i++)
        {
            answer[i] = new DataGroup<SongPuzzleAnswer>();
        }
        type = new SongPuzzleType[count];
        valid = new bool[count];
        success = new int[count];
        fail = new int[count];
        outcome = new DataGroup<DataElement>[count];
        for (int i = 0; i < count; i++)
        {
            outcome[i] = new DataGroup<DataElement>();
        }
        icon = new string[count];
    }
}
