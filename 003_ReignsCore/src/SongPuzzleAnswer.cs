using System;

/// <summary>
/// One accepted answer of a song puzzle step: a death (id is a DeathType) or a deed (id is an
/// ObjectiveType), as AnswerType says.
/// </summary>
[Serializable]
public struct SongPuzzleAnswer
{
	public AnswerType type;
	public int id;
}
