/*
 * Converts game state arrays to and from JsonData for saving, using enum member names as keys so
 * each array index maps to a named entry. Writers skip entries at their default value. Readers
 * fill missing entries with a default, except context elements, which keep their previous values.
 * The bool-array helpers turn a flag array into the enum values that are set and back again,
 * clearing the target first and returning false when a value falls outside it.
 */
using System.Collections.Generic;
using ReignsCore.DoD;
using Scaffold;
using System;

public static class SerialisationUtil
{
	//Context

	public static JsonData ContextElements_ArrayToData<T>(Context.ContextElement[] items) where T : Enum
    {
		var rootData = new JsonData();
		for (int i = 0; i < items.Length; i++)
		{
			var item = items[i];
			// An element with toKeep false and value 0 is left out. Within a written element each
			// field appears only when non-default, e.g. value 3 with toKeep false writes just
			// Value: 3.
			if (item.toKeep == false && item.value == 0)
				continue;

			var itemData = new JsonData();
			if (item.toKeep)
				itemData.WriteBool("ToKeep", item.toKeep);
			if (item.value != 0)
				itemData.WriteInt("Value", item.value);

			// Index i must match the numeric value of a member of T, whose name becomes the key.
			rootData.WriteData(Enum.GetName(typeof(T), i), itemData);
		}
		return rootData;
    }

	/// <summary>
	/// Returns false on null data or a null array. Otherwise it reads each element whose enum name
	/// is present and leaves elements missing from the data unchanged rather than resetting them.
	/// </summary>
	public static bool ContextElements_DataToArray<T>(JsonData data, Context.ContextElement[] items) where T : Enum
	{
		if (data == null)
			return false;
		if (items == null)
			return false;

		for (int i = 0; i < items.Length; i++)
		{
			var enumName = Enum.GetName(typeof(T), i);
			if (data.TryReadData(enumName, out JsonData itemData))
			{
				items[i].toKeep = itemData.ReadBool("ToKeep");
				items[i].value = itemData.ReadInt("Value");
			}
		}

		return true;
	}

	//Tints

	public static JsonData Tints_IntArrayToData(int[] items)
    {
		var tintData = new JsonData();
		for (int i = 0; i < items.Length; i++)
		{
			string name = ((TintType)i).ToString();
			// -1 is the unset marker and is not written, but 0 and positive levels are. For
			// example, [-1, 2, 0] writes the second and third names with 2 and 0.
			if(items[i] != -1)
				tintData.WriteInt(name, items[i]);
		}
		return tintData;
	}

	public static bool Tints_DataToIntArray(JsonData data, int[] items)
	{
		if (data == null)
			return false;
		if (items == null)
			return false;

		for (int i = 0; i < items.Length; i++)
		{
			string name = ((TintType)i).ToString();
			// Missing names read back as -1, so entries the writer left out return as -1.
			items[i] = data.ReadInt(name, -1);
		}

		return true;
	}

	//Bearers

	public static IEnumerable<BearerType> Bearers_BoolArrayToEnumArray(bool[] bearers)
    {
		// Iterator method: the array is read as the caller enumerates, not at the call, so later
		// changes to the array show up.
		for (int index = 0; index < bearers.Length; index++)
		{
			if (bearers[index])
			{
				var bearer = (BearerType)index;
				yield return bearer;
			}
		}
	}

	/// <summary>
	/// Clears every flag first, then sets one per listed bearer. An out-of-range value makes the
	/// result false, but the valid values are still set.
	/// </summary>
	public static bool Bearers_EnumArrayToToBoolArray(IEnumerable<BearerType> data, bool[] bearers)
	{
		if (data == null)
			return false;
		if (bearers == null)
			return false;

		Array.Fill(bearers, false);
		bool success = true;

		foreach (var bearer in data)
		{
			var lookupIndex = (int)bearer;
			if (lookupIndex < 0 || lookupIndex >= bearers.Length)
				success = false;
			else
				bearers[lookupIndex] = true;
		}

		return success;
	}

	//Objectives

	public static JsonData Objectives_IntArrayToData(int[] objectives)
	{
		var objectivesData = new JsonData();
		for (int i = 0; i < objectives.Length; i++)
		{
			// Zero counts are left out; the reader restores them through its default of 0.
			if (objectives[i] == 0)
				continue;
			string name = ((ObjectiveType)i).ToString();
			objectivesData.WriteInt(name, objectives[i]);
		}
		return objectivesData;
	}

	public static bool Objectives_DataToIntArray(JsonData data, int[] objectives)
	{
		if (data == null)
			return false;
		if (objectives == null)
			return false;

		for (int i = 0; i < objectives.Length; i++)
		{
			string name = ((ObjectiveType)i).ToString();
			objectives[i] = data.ReadInt(name, 0);
		}

		return true;
	}

	public static IEnumerable<ObjectiveType> Objectives_BoolArrayToEnumArray(bool[] objectives)
	{
		for (int index = 0; index < objectives.Length; index++)
		{
			if (objectives[index])
			{
				var objective = (ObjectiveType)index;
				yield return objective;
			}
		}
	}

	/// <summary>
	/// Same rules as the bearer version: reset to false, set each objective that is in range, and
	/// return false if any was out of range.
	/// </summary>
	public static bool Objectives_EnumArrayToBoolArray(IEnumerable<ObjectiveType> data, bool[] objectives)
	{
		if (data == null)
			return false;
		if (objectives == null)
			return false;

		Array.Fill(objectives, false);
		bool success = true;

		foreach (var objective in data)
		{
			var lookupIndex = (int)objective;
			if (lookupIndex < 0 || lookupIndex >= objectives.Length)
				success = false;
			else
				objectives[lookupIndex] = true;
		}

		return success;
	}

	//Deaths

	public static IEnumerable<DeathType> Deaths_BoolArrayToEnumArray(bool[] deaths)
	{
		for (int index = 0; index < deaths.Length; index++)
		{
			if (deaths[index])
			{
				var death = (DeathType)index;
				yield return death;
			}
		}
	}

	/// <summary>
	/// Follows the same reset-then-set rules as the bearer and objective versions.
	/// </summary>
	public static bool Deaths_EnumArrayToBoolArray(IEnumerable<DeathType> data, bool[] deaths)
	{
		if (data == null)
			return false;
		if (deaths == null)
			return false;

		Array.Fill(deaths, false);
		bool success = true;

		foreach (var death in data)
		{
			var lookupIndex = (int)death;
			if (lookupIndex < 0 || lookupIndex >= deaths.Length)
				success = false;
			else
				deaths[lookupIndex] = true;
		}

		return success;
	}

	//Effects

	public static IEnumerable<EffectType> Effects_BoolArrayToEnumArray(bool[] effects)
	{
		for (int index = 0; index < effects.Length; index++)
		{
			if (effects[index])
			{
				var effect = (EffectType)index;
				yield return effect;
			}
		}
	}

	/// <summary>
	/// Follows the same reset-then-set rules; an out-of-range effect only clears the success flag.
	/// </summary>
	public static bool Effects_EnumArrayToBoolArray(IEnumerable<EffectType> data, bool[] effects)
	{
		if (data == null)
			return false;
		if (effects == null)
			return false;

		Array.Fill(effects, false);
		bool success = true;

		foreach (var effect in data)
		{
			var lookupIndex = (int)effect;
			if (lookupIndex < 0 || lookupIndex >= effects.Length)
				success = false;
			else
				effects[lookupIndex] = true;
		}

		return success;
	}

	/// <summary>
	/// puzzleStates and lockStates are read at the same index, so lockStates must be at least as
	/// long as puzzleStates. A puzzle with both values 0 is left out, and each non-zero value gets
	/// its own key.
	/// </summary>
	public static JsonData SongPuzzles_IntArraysToData(int[] puzzleStates, int[] lockStates)
	{
		var songPuzzleData = new JsonData();
		for (int i = 0; i < puzzleStates.Length; i++)
		{
			int puzzleState = puzzleStates[i];
			int lockState = lockStates[i];

			if (puzzleState == 0 && lockState == 0)
				continue;

			var puzzleData = new JsonData();
			if (puzzleState != 0)
				puzzleData.WriteInt("State", puzzleState);
			if (lockState != 0)
				puzzleData.WriteInt("LockState", lockState);

			var Name = ((SongPuzzleType)i).ToString();
			songPuzzleData.WriteData(Name, puzzleData);
		}
		return songPuzzleData;
	}

	/// <summary>
	/// Both arrays are zeroed first, so puzzles missing from the data come back with state 0 and
	/// lock 0. Each puzzle that is present has both keys read.
	/// </summary>
	public static bool SongPuzzles_DataToIntArrays(JsonData data, int[] puzzleStates, int[] lockStates)
	{
		if (puzzleStates == null)
			return false;
		if (lockStates == null)
			return false;

		Array.Fill(puzzleStates, 0);
		Array.Fill(lockStates, 0);

		for (int i = 0; i < puzzleStates.Length; i++)
		{
			var Name = ((SongPuzzleType)i).ToString();
			if(data.TryReadData(Name, out JsonData puzzleData))
            {
				puzzleStates[i] = puzzleData.ReadInt("State");
				lockStates[i] = puzzleData.ReadInt("LockState");
			}
		}

		return true;
	}
}
