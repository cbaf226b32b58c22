/*
 * Holds the live state of a reign: the active Context, earlier contexts kept as history, the node
 * IDs visited with the choice made at each, completed objectives, and generated bearer snapshots
 * keyed by string. AddNodeChoice grows NodePath and ChoicesMade together, so position i in each
 * list belongs to the same step. Serialise and Deserialise carry this state through JsonData, and
 * the copy constructor duplicates the contexts, path and choices. ViewSnapshot is the per-bearer
 * record stored in GeneratedBearers.
 */
namespace Fentafen.Reigns.Jalnenor
{
	using System.Collections.Generic;
	using System.Linq;
	using ReignsCore;
	using ReignsCore.DoD;
	using System;
	using Scaffold;
	using Fentafen.Reigns.Jalnenor.Automation;
	
	/// <summary>
	/// The core data set that represents a current reign being played. This is active during gameplay.
	/// </summary>
	public class ReignState
	{
		public ReignState()
		{
			Init();
		}

		public ReignState(Context activeContext)
		{
			Init();
			m_ActiveContext = new Context(activeContext);
		}

		public ReignState(ReignState reign, bool withoutContextHistory = false)
		{
			// When withoutContextHistory is true, the history stays as the single new context Init
			// created instead of copies of the source's history.
			Replace(reign, withoutContextHistory);
		}

		public Context ActiveContext => m_ActiveContext;
		public IReadOnlyCollection<Context> ContextHistory => m_ContextHistory;
		public IReadOnlyCollection<int> NodePath => m_NodePath;
		public List<ChoiceType> ChoicesMade => m_ChoicesMade;
		public bool[] ObjectivesComplete => m_ObjectivesComplete;
		public Dictionary<string, ViewSnapshot> GeneratedBearers => m_GeneratedBearers;

		/// <summary>
		/// Index of the last node. -1 if not available.
		/// </summary>
		public int NodePathLastIndex
		{
			// Returns the last node ID on the path, not a position: a path of 4, 9, 2 gives 2.
			get
			{
				int count = m_NodePath.Count;
				if (count > 0)
				{
					return m_NodePath[m_NodePath.Count - 1];
				}

				return -1;
			}
		}

		/// <summary>
		/// A path that ends in a negative node ID counts as having no progression.
		/// </summary>
		public bool HasProgression => NodePathLastIndex > -1;
		public bool IsValid => HasProgression && m_NodePath.Count > 0;

		/// <summary>
		/// Add a node to the reign progression.
		/// </summary>
		public void AddNodeChoice(int nodeID, ChoiceType choice)
		{
			m_NodePath.Add(nodeID);
			m_ChoicesMade.Add(choice);
		}

		public void SetNodeChoice(ChoiceType choice)
		{
			// Replaces the choice for the latest node; an empty list makes the indexer throw.
			m_ChoicesMade[m_ChoicesMade.Count - 1] = choice;
		}

		public void AddActiveContextToHistory()
		{
			// During automated testing the history is left untouched and a warning is logged.
			if (AutomatedTesting.IsRunning)
			{
				Log.WarningOnce("AddActiveContextToHistory is disabled during automation");
				return;
			}


			m_ContextHistory.Add(new Context(m_ActiveContext));
		}

		/// <summary>
		/// In case you don't want to keep this reign's history for whatever reason, like it cancels the reign early or it's not useful.
		/// </summary>
		public void RemoveLastHistoryContext()
		{
			// Removing from a null or empty history does nothing.
			if (m_ContextHistory == null) return;
			if (m_ContextHistory.Count == 0) return;
			m_ContextHistory.RemoveAt(m_ContextHistory.Count - 1);
		}

		public IEnumerable<int> GetVisitedIDs()
		{
			// Each visited ID appears once: a path of 3, 5, 3 gives 3 and 5.
			return m_NodePath.Distinct().ToArray();
		}

		public JsonData Serialise()
		{
			JsonData data = new JsonData();
			data.WriteData("Context", m_ActiveContext.Serialise());
			data.WriteDataArray("ContextHistory", m_ContextHistory.Select((c) => c.Serialise()));
			data.WriteIntArray("NodePath", m_NodePath);
			data.WriteIntArray("ChoicesMade", m_ChoicesMade.Select((e) => (int)e));
			var completedObjectives = SerialisationUtil.Objectives_BoolArrayToEnumArray(m_ObjectivesComplete);
			data.WriteEnumArray("ObjectivesComplete", completedObjectives);
			// Values and keys are written as two parallel arrays. A Dictionary enumerates Keys and
			// Values in the same order, which Deserialise relies on when it pairs them by index.
			data.WriteDataArray("GeneratedBearerValues", m_GeneratedBearers.Values.Select((c) => c.Serialise()));
			data.WriteStringArray("GeneratedBearerKeys", m_GeneratedBearers.Keys.ToArray());
			return data;
		}

		/// <summary>
		/// Bearers are added to whatever this instance already holds, so it should be freshly built.
		/// The loaded history replaces the one Init starts.
		/// </summary>
		public bool Deserialise(JsonData data)
		{
			bool hasAll = true;
			hasAll &= data.TryReadData("Context", out var context);
			m_ActiveContext = new Context();
			m_ActiveContext.Deserialise(context);

			hasAll &= data.TryReadDataArray("ContextHistory", out var history);
			m_ContextHistory.Clear();
			foreach (var contextData in history)
			{
				Context historyContext = new Context();
				historyContext.Deserialise(contextData);
				m_ContextHistory.Add(historyContext);
			}

			hasAll &= data.TryReadIntArray("NodePath", out var nodePath);
			m_NodePath = nodePath.ToList();

			hasAll &= data.TryReadIntArray("ChoicesMade", out var choices);
			m_ChoicesMade = choices.Select(e => (ChoiceType)e).ToList();

			hasAll &= SerialisationUtil.Objectives_EnumArrayToBoolArray(data.ReadEnumArray<ObjectiveType>("ObjectivesComplete"), m_ObjectivesComplete);

			hasAll &= data.TryReadDataArray("GeneratedBearerValues", out var dataStates);
			hasAll &= data.TryReadStringArray("GeneratedBearerKeys", out var keyStates);
			// Keys and values are paired by position. A key already present in m_GeneratedBearers
			// makes Dictionary.Add throw.
			for (int i = 0; i < keyStates.Length; i++)
			{
				string keyState = keyStates[i];
				JsonData dataState = dataStates[i];

				ViewSnapshot state = new ViewSnapshot();
				state.Deserialise(dataState);
				m_GeneratedBearers.Add(keyState, state);
			}

			// Pads or truncates the array to ReignsConstants.objectiveCount, whatever length the
			// filled array had.
			Array.Resize(ref m_ObjectivesComplete, ReignsConstants.objectiveCount);

			return hasAll;
		}

		#region Implementation

		private void Init()
		{
			m_ActiveContext = new Context();
			m_ContextHistory = new List<Context>(32);
			m_NodePath = new List<int>(32);
			m_ChoicesMade = new List<ChoiceType>(32);
			m_ObjectivesComplete = new bool[ReignsConstants.objectiveCount];
			// The history starts with the active context object itself as its first entry.
			m_ContextHistory = new List<Context> { m_ActiveContext };
		}

		private void Replace(ReignState reignState, bool withoutContextHistory = false)
		{
			// Init supplies fresh lists and a fresh objectives array before the source's values
			// are copied in.
			Init();
			m_ActiveContext = new Context(reignState.m_ActiveContext);
			if (!withoutContextHistory)
			{
				m_ContextHistory.Clear();
				foreach (var ctx in reignState.m_ContextHistory)
				{
					m_ContextHistory.Add(new Context(ctx));
				}
			}

			foreach (int nodeID in reignState.m_NodePath)
			{
				m_NodePath.Add(nodeID);
			}

			foreach (ChoiceType choice in reignState.m_ChoicesMade)
			{
				m_ChoicesMade.Add(choice);
			}
		}

		private Context m_ActiveContext;
		private List<Context> m_ContextHistory;
		private List<int> m_NodePath;
		private List<ChoiceType> m_ChoicesMade;
		private bool[] m_ObjectivesComplete;

		/// <summary>
		/// This field is readonly, so the dictionary is never replaced; Deserialise only adds to
		/// it.
		/// </summary>
		private readonly Dictionary<string, ViewSnapshot> m_GeneratedBearers = new Dictionary<string, ViewSnapshot>(67);
		#endregion
	}

	/// <summary>
	/// Plain record of one generated bearer's name parts, bearer type and sprite index, with JSON
	/// round-tripping under the keys CurrentName, Bearer and SpriteIndex.
	/// </summary>
	[Serializable]
	public class ViewSnapshot
	{
		public string[] currentName;
		public BearerType bearer;
		public int spriteIndex;

		public void PopulateView(string[] currentName, BearerType bearer, int spriteIndex)
		{
			this.currentName = currentName;
			this.bearer = bearer;
			this.spriteIndex = spriteIndex;
		}

		public JsonData Serialise()
		{
			JsonData data = new JsonData();
			data.WriteStringArray("CurrentName", currentName);
			data.WriteEnum("Bearer", bearer);
			data.WriteInt("SpriteIndex", spriteIndex);
			return data;
		}

		/// <summary>
		/// Every field is attempted, and the result is false if any key could not be read.
		/// </summary>
		public bool Deserialise(JsonData data)
		{
			bool hasAll = true;
			hasAll &= data.TryReadStringArray("CurrentName", out currentName);
			hasAll &= data.TryReadEnum("Bearer", ref bearer);
			hasAll &= data.TryReadInt("SpriteIndex", ref spriteIndex);
			return hasAll;
		}
	}
}
