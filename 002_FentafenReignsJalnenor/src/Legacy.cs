/*
 * Holds the summary of one finished reign: how it ended, which objectives and nodes were reached,
 * its years and its experience figures. Populate fills it in memory, and Serialise and Deserialise
 * move it to and from JsonData under fixed keys. Completed objectives are written as an array of
 * ObjectiveType values rather than as the bool array held here.
 */
namespace Fentafen.Reigns.Jalnenor
{
	using System;
	using UnityEngine;
	using Scaffold;

	/// <summary>
	/// Tracks the history and stats of a reign
	/// </summary>
	public class Legacy
	{
		public DeathType DeathType => m_DeathType;
		public bool[] ObjectivesCompleted => m_ObjectivesCompleted;
		public bool[] SeenNodes => m_SeenNodes;
		public (int, ChoiceType)[] SummaryChoices => m_SummaryChoices;

		/// <summary>
		/// The start year is derived rather than stored: an end year of 1200 with a reign length of
		/// 35 gives a start year of 1165.
		/// </summary>
		public int StartYear => m_EndYear - m_ReignLength;
		public int EndYear => m_EndYear;
		public int ReignLength => m_ReignLength;
		public bool IsFinal => m_IsFinal;
		public bool IsPopulated => m_IsPopulated;
		public int AudienceIndex => m_AudienceIndex;
		public int XpBefore => m_XpBefore;
		public int XpGained => m_XpGained;
		public int CurrentLevel => m_CurrentLevel;

		/// <summary>
		/// endAge is stored as the reign length. The arrays are kept by reference, so later changes
		/// made by the caller show through this object.
		/// </summary>
		public void Populate(int endYear, int endAge, DeathType deathType, bool[] completedObjectives, bool[] seenNodes,
			(int, ChoiceType)[] summaryChoices = null, int xpBefore = 0, int xpGained = 0, int currentLevel = 0)
		{
			m_ReignLength = endAge;
			m_EndYear = endYear;
			m_SeenNodes = seenNodes;
			m_DeathType = deathType;
			m_ObjectivesCompleted = completedObjectives;
			m_IsPopulated = true;
			m_SummaryChoices = summaryChoices;
			m_XpBefore = xpBefore;
			m_XpGained = xpGained;
			m_CurrentLevel = currentLevel;
		}

		public JsonData Serialise()
		{
			JsonData data = new JsonData();
			data.WriteEnum("DeathType", m_DeathType);
			data.WriteBool("Final", m_IsFinal);
			data.WriteBool("Populated", m_IsPopulated);

			// objectives
			var objectiveIDs = SerialisationUtil.Objectives_BoolArrayToEnumArray(m_ObjectivesCompleted);
			data.WriteEnumArray("ObjectiveIDs", objectiveIDs);

			// seen nodes
			data.WriteBoolArray("SeenNodes", m_SeenNodes);
			data.WriteInt("EndYear", m_EndYear);
			data.WriteInt("ReignLength", m_ReignLength);
			data.WriteInt("AudienceIndex", m_AudienceIndex);

			data.WriteInt("XPBefore", m_XpBefore);
			data.WriteInt("XPGained", m_XpGained);
			data.WriteInt("CurrentLevel", m_CurrentLevel);
			return data;
		}

		public bool Deserialise(JsonData data)
		{
			// Every key is attempted even after one is missing, and the result is false if any
			// read failed.
			bool hasAll = true;
			hasAll &= data.TryReadEnum("DeathType", ref m_DeathType);
			hasAll &= data.TryReadBool("Final", ref m_IsFinal);
			hasAll &= data.TryReadBool("Populated", ref m_IsPopulated);

			hasAll &= SerialisationUtil.Objectives_EnumArrayToBoolArray(data.ReadEnumArray<ObjectiveType>("ObjectiveIDs"), m_ObjectivesCompleted);

			hasAll &= data.TryReadBoolArray("SeenNodes", ref m_SeenNodes);
			hasAll &= data.TryReadInt("EndYear", ref m_EndYear);
			hasAll &= data.TryReadInt("ReignLength", ref m_ReignLength);
			hasAll &= data.TryReadInt("AudienceIndex", ref m_AudienceIndex);

			hasAll &= data.TryReadInt("XPBefore", ref m_XpBefore);
			hasAll &= data.TryReadInt("XPGained", ref m_XpGained);
			hasAll &= data.TryReadInt("CurrentLevel", ref m_CurrentLevel);

			// Array.Resize pads a shorter loaded array with false or truncates a longer one, so
			// after loading both arrays match the counts in ReignsConstants.
			Array.Resize(ref m_ObjectivesCompleted, ReignsConstants.objectiveCount);
			Array.Resize(ref m_SeenNodes, ReignsConstants.nodeCount);

			return hasAll;
		}

		private DeathType m_DeathType;
		/// <summary>
		/// This array is created up front so that Deserialise has an array to fill the objectives
		/// into.
		/// </summary>
		private bool[] m_ObjectivesCompleted = new bool[ReignsConstants.objectiveCount];
		private bool[] m_SeenNodes = new bool[ReignsConstants.nodeCount];
		private (int, ChoiceType)[] m_SummaryChoices;

		private int m_EndYear;
		private int m_ReignLength;
		private bool m_IsFinal;
		private bool m_IsPopulated;
		private int m_AudienceIndex;
		private int m_XpBefore;
		private int m_XpGained;
		private int m_CurrentLevel;
	}
}
