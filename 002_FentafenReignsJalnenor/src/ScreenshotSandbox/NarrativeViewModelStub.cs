/*
 * Stands in for the narrative view model in a screenshot scene. It registers itself as a service.
 * On Refresh it resolves the node's bearer, sends the bearer's sprites through BearerChanged, and
 * fills the PropertyStore values (days, name, title, narration, question) that the view reads.
 * GetBearer picks the bearer from companion state, trait filters and sprite variations, and caches
 * variation-based picks in the reign's GeneratedBearers. ProcessNarrativeText passes every
 * displayed string through markup, region, gender and name substitution; the gender step reads
 * GameModel.CurrentGame.Snapshot, which Refresh sets before it processes narration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MonsterLove.Data;
using Scaffold;
using ReignsCore.DoD;

namespace Fentafen.Reigns.Jalnenor.ScreenshotSandbox
{
	public class NarrativeViewModelStub : MonoBehaviour, INarrativeViewModel
	{
		public event Action<Action> NarrativeResumed;
		public event Action NarrativeExited;
		public event Action<bool> ChoiceMade;
		public event Action<CardSelectionZones> SwipeDirectionSet;
		public event Action<CardSelectionZones> SelectionAttempted;
		public event Action Refreshed;
		public event Action DragStarted;
		public event Action DragEnded;

		public event INarrativeViewModel.DeathCardShownDelegate DeathCardShown;
		public event INarrativeViewModel.NonDeathCardShownDelegate NonDeathCardShown;
		public event INarrativeViewModel.BearerChangedDelegate BearerChanged;

		protected void Awake()	{
			// Registered under both the interface and the concrete type, so callers can look it up
			// either way; the screenshot app manager holds a ServiceRef to the concrete type.
			Services.Register((INarrativeViewModel)this);
			Services.Register(this);
		}

		protected void OnDestroy()	{
			// Removes both registrations made in Awake.
			Services.Unregister((INarrativeViewModel)this);
			Services.Unregister(this);
		}

		private readonly PropertyStore<bool> m_IsActive = new PropertyStore<bool>(false);
		public PropertyStore<bool> IsActive => m_IsActive;

		private readonly PropertyStore<Vector2> m_CardPosition = new PropertyStore<Vector2>();
		public PropertyStore<Vector2> CardPosition => m_CardPosition;

		private readonly PropertyStore<CardSelectionZones> m_CardZone = new PropertyStore<CardSelectionZones>();
		public PropertyStore<CardSelectionZones> CardZone => m_CardZone;

		/// <summary>
		/// Starts at -1 so the first NextCard call yields 0.
		/// </summary>
		private readonly PropertyStore<int> m_CardIndex = new PropertyStore<int>(-1);
		public PropertyStore<int> CardIndex => m_CardIndex;

		private readonly PropertyStore<string> m_CurrentQuestion = new PropertyStore<string>("");
		public PropertyStore<string> CurrentQuestion => m_CurrentQuestion;

		private readonly PropertyStore<string> m_CurrentBearerName = new PropertyStore<string>("Unknown");
		public PropertyStore<string> CurrentBearerName => m_CurrentBearerName;

		private readonly PropertyStore<string> m_CurrentBearerTitle = new PropertyStore<string>("???");
		public PropertyStore<string> CurrentBearerTitle => m_CurrentBearerTitle;

		private readonly PropertyStore<string> m_CurrentNarration = new PropertyStore<string>(null);
		public PropertyStore<string> CurrentNarration => m_CurrentNarration;

		private readonly PropertyStore<string> m_PreviewAnswer = new PropertyStore<string>(null);
		public PropertyStore<string> PreviewAnswer => m_PreviewAnswer;

		private readonly PropertyStore<int[]> m_PreviewHeaderOutcomes = new PropertyStore<int[]>(null);
		public PropertyStore<int[]> PreviewHeaderOutcomes => m_PreviewHeaderOutcomes;

		private readonly PropertyStore<int> m_CurrentDays = new PropertyStore<int>(1);
		public PropertyStore<int> CurrentDays => m_CurrentDays;

		private readonly PropertyStore<int> m_CurrentTotalDays = new PropertyStore<int>(999);
		public PropertyStore<int> CurrentTotalDays => m_CurrentTotalDays;

		public bool IsEndCard => false;
		public bool IsDeathTransition => false;

		#region InfoPage
		/// <summary>
		/// Uses the bearer in the current game's snapshot when one exists, otherwise the raw bearer
		/// type of the current node. It then checks that bearer's trait list in the serialized
		/// m_BearerData for the male trait.
		/// </summary>
		public bool IsCurrentBearerMale()
		{
			int bearerID = -1;

			if (GameModel.CurrentGame.Snapshot != null)
			{
				bearerID = (int)GameModel.CurrentGame.Snapshot.bearer;
			}
			else
			{
				bearerID = (int)NodeManager.nodeData.bearerType[GameModel.CurrentNodeIndex];
			}

			return m_BearerData.Traits[bearerID].Traits.Contains(TraitType.male);
		}
		#endregion

		#region INarrativeViewModel
		public void Show()
		{
			m_IsActive.Value = true;
		}

		public void Hide()
		{
			m_IsActive.Value = false;
		}

		public void ResumeNarrative()
		{
			Show();

			// Subscribers receive RefreshRequest as a callback, so the card advance and refresh
			// happen when the listener invokes it, not here.
			NarrativeResumed?.Invoke(RefreshRequest);
		}

		public void ExitNarrative()
		{
		}

		public void SelectNewNode()
		{
			// Refresh(int) ignores a node ID of -1 from SelectNode.
			int nodeID = GameModel.SelectNode(-1);
			Refresh(nodeID);
		}

		public void SelectNewNode(int nodeID)
		{
			Refresh(nodeID);
		}

		public void RefreshLanguage(int languageIndex)
		{
		}

		public void Refresh()
		{
			Refresh(GameModel.CurrentNodeIndex);
		}

		public void RefreshFromLoad()
		{
		}

		public void RefreshNarration()
		{
			string narrationText = ProcessNarrativeText(GameModel.CurrentNarration[LocalisationUtil.CurrentLanguageIndex]);
			CurrentNarration.Value = narrationText;
		}

		/// <summary>
		/// Returns a ViewSnapshot holding the resolved bearer type, a sprite index (-1 means the
		/// default body, eye and blink) and a per-language name array; Refresh turns these into
		/// visuals and labels.
		/// </summary>
		public ViewSnapshot GetBearer(NodeData nodeData, int nodeID)
		{
			ViewSnapshot bearerData = null;

			var bearerNodeType = nodeData.bearerType[nodeID];

			// Are they a companion?
			if (bearerNodeType == BearerType.companion)
			{
				// YES - so select a companion that is in the game and available
				var companionIDs = new List<int>(1);

				// Find which use is set
				for (int i = 0; i < GameModel.CurrentContext.companions.Length; i++)
				{
					// A companion counts as present when its value is above zero; the list holds
					// indexes into the companions array.
					if (GameModel.CurrentContext.companions[i].value > 0)
					{
						companionIDs.Add(i);
					}
				}

				if (companionIDs.Count != 0)
				{
					// Choose a random companion ID and overwrite the bearer with the equivalent
					int companionID = companionIDs.RandomElement();
					// Maps a companion to a bearer by enum member name, so CompanionType and
					// BearerType must share names; when parsing fails the bearer stays as
					// companion.
					if (Enum.TryParse(((CompanionType)companionID).ToString(), out BearerType bearerCompanionType))
					{
						bearerNodeType = bearerCompanionType;
					}
				}
				else
				{
					// Never occur, just in case
					bearerNodeType = BearerType.none;
					Debug.LogError("Bearer companion failure: No companions present");
				}

            }

			// A non-zero trait on the node replaces the bearer chosen so far with a random bearer
			// index that has the trait.
			if ((int)nodeData.bearerTrait[nodeID] != 0)
			{
				var currentBearers = GetBearersInContext();
				var matchingBearers = GetBearersWithTrait(nodeData.bearerTrait[nodeID]);
				// GetBearersInContext returns every index from 0 to bearerCount - 1, so the
				// intersection keeps only trait holders inside that range.
				var intersection = currentBearers.Intersect(matchingBearers).ToList();

				if (intersection.Count == 0)
				{
					Log.Error($"No viable bearers with Trait: {nodeData.bearerTrait[nodeID]} - NODE ID:{nodeID}");
				}

				int bearerIndex = UnityEngine.Random.Range(0, intersection.Count());

				bearerNodeType = (BearerType)intersection[bearerIndex];
			}

			bool isDeathBearer = bearerNodeType == BearerType.end;

			var bearer = GameModel.BearerData.BearerVisuals[(int)bearerNodeType];

			string variation = nodeData.bearerVariation[nodeID];
			string overrideName = "";

			bool useGeneratedBearer = false;
			// Variation caching is skipped for nodes whose listed bearer type is end, even when
			// they have a variation.
			bool useVariation = !string.IsNullOrEmpty(nodeData.bearerVariation[nodeID]) && (nodeData.bearerType[nodeID] != BearerType.end);

			// Built from the node's listed bearer type, not the companion- or trait-resolved one.
			// For example, type T with variation v gives "T>v", and every later node with the same
			// pair reuses one generated bearer.
			var generatedBearerKey = $"{nodeData.bearerType[nodeID]}>{nodeData.bearerVariation[nodeID]}";

			if (useVariation && GameModel.CurrentReign.GeneratedBearers.TryGetValue(generatedBearerKey, out bearerData))
			{
				useGeneratedBearer = true;
			}

			int spriteIndex = -1;

			// A cached bearer is returned as is, so nodes that share the key keep the same name
			// and sprite.
			if (useGeneratedBearer && bearerData != null)
			{
				return bearerData;
			}

			// Death bearers get no name; Refresh shows an empty name and title for them.
			string[] charName = isDeathBearer ? null : GetName(bearerNodeType, overrideName);

			// With no default body and no requested variation, a random sprite variation is the
			// only visual available.
			if (bearer.DefaultBody == null && string.IsNullOrEmpty(variation))
			{
				// Check for variations
				if (bearer.SpriteVariation.Length == 0)
				{
					Log.Error($"Error with bearer associated with NODE ID: {nodeID}");
				}
				Sprite randomBearerSprite = bearer.SpriteVariation.RandomElement();
				spriteIndex = Array.IndexOf(bearer.SpriteVariation, randomBearerSprite);
			}
			else
			{
				// Special case no variation
				if (string.IsNullOrEmpty(variation))
				{
					spriteIndex = -1;
				}
				else
				{
					// Try and find a variation
					Sprite[] spriteVariations = Array.FindAll(bearer.SpriteVariation, sprite => sprite.name.RemoveSuffix("Sprite").Split('-').Contains(variation));

					if (spriteVariations.Length == 0 && bearerNodeType == BearerType.end)
					{
						// Try just death
						spriteVariations = Array.FindAll(bearer.SpriteVariation, sprite => sprite.name.RemoveSuffix("Sprite").Split('_', StringSplitOptions.RemoveEmptyEntries).Last().Contains(variation));
					}

					if (spriteVariations.Length != 0)
					{
						// Select random variation, or default on an error
						var bearerSprite = spriteVariations.RandomElement();
						// Stores the index into the full SpriteVariation array, because Refresh
						// uses the same index for the eye and blink arrays.
						spriteIndex = Array.IndexOf(bearer.SpriteVariation, bearerSprite);
					}
					else if (bearer.SpriteVariation.Length != 0)
					{
						// Select random variation, or default on an error
						var bearerSprite = bearer.SpriteVariation.RandomElement();
						spriteIndex = Array.IndexOf(bearer.SpriteVariation, bearerSprite);
					}
					else
					{
						Log.Warning($"Bearer variation failure: {bearerNodeType} | variation: {variation} - falling back to defaults.");
						spriteIndex = -1;
					}
				}
			}

			// Only a first-time variation pick is cached; the snapshot returned below is a
			// separate object with the same values.
			if (useVariation && !useGeneratedBearer)
			{
				ViewSnapshot bearerView = new ViewSnapshot();

				bearerView.PopulateView(charName, bearerNodeType, spriteIndex);
				GameModel.CurrentReign.GeneratedBearers.Add(generatedBearerKey, bearerView);
			}

			return new ViewSnapshot()
			{
				bearer = bearerNodeType, spriteIndex = spriteIndex, currentName = charName
			};
		}

		public void Speak()
		{
		}

		public void Preview(CardSelectionZones value)
		{
			// Centre or no zone clears the answer text and resets the header outcomes to four
			// zeros.
			if (value == CardSelectionZones.Centre || value == CardSelectionZones.None)
			{
				PreviewAnswer.Value = default;
				PreviewHeaderOutcomes.Value = new int[4];

				return;
			}

			// The first argument picks the left (true) or right responses; the returned array is
			// indexed by language.
			string[] answer = LocalisationManager.GetNodeLoc(GameModel.CurrentNodeIndex).GetResponses(value == CardSelectionZones.Left, false);

			// Only the first language entry decides the fallback. When it is empty, every language
			// shows the general "no" text for a left swipe or "yes" for a right swipe.
			if (string.IsNullOrEmpty(answer[0]))
			{
				// Determine appropriate action
				string defaultAction = value == CardSelectionZones.Left ? "no" : "yes";

				// Default
				GeneralLoc defaultLoc = LocalisationManager.GetGeneralLoc(defaultAction);

				PreviewAnswer.Value = defaultLoc.GetValue(LocalisationUtil.CurrentLanguageIndex);
			}
			else
			{
				PreviewAnswer.Value = ProcessNarrativeText(answer[LocalisationUtil.CurrentLanguageIndex]);
			}
		}
		#endregion

		/// <summary>
		/// Passed to NarrativeResumed listeners. It advances the card slot, then refreshes from
		/// load when the model flags it, otherwise refreshes the current node.
		/// </summary>
		private void RefreshRequest()
		{
			NextCard();

			if (GameModel.RefreshFromLoad)
			{
				RefreshFromLoad();
			}
			else
			{
				Refresh();
			}
		}

		private void NextCard()
		{
			// Cycles through five card slots: -1 becomes 0, then 1 to 4, and 4 wraps back to 0.
			int newIndex = (CardIndex.Value + 1) % 5;
			CardIndex.Value = newIndex;
		}

		#region Core functionalities
		/// <summary>
		/// Returns null or empty text unchanged. Otherwise the markup replacements run first, then
		/// region text when a RegionManager is registered, then gender wording for the current
		/// bearer, and last each bearer-name token is replaced with that bearer's generated name in
		/// the current language.
		/// </summary>
		private string ProcessNarrativeText(string textValue)
		{
			if (string.IsNullOrEmpty(textValue))
			{
				return textValue;
			}

			textValue = TextUtil.RedReplace(textValue);
			textValue = TextUtil.ItalicsReplace(textValue);
			textValue = TextUtil.NewLineReplace(textValue);

			textValue = RegionManager?.ReplaceText(textValue) ?? textValue;
			textValue = TextUtil.ProcessCurrentGender(textValue, IsCurrentBearerMale());

			foreach (var replacementBearerID in NameUtil.GetBearersToReplaceInString(textValue))
			{
				// Each token gets a freshly generated name through GetName, with no override.
				textValue = NameUtil.DoNameReplacement(textValue, replacementBearerID, GetName(replacementBearerID, "")[LocalisationUtil.CurrentLanguageIndex]);
			}

			return textValue;
		}

		private string[] GetName(BearerType bearerID, string nameOverride)
		{
			// NameUtil builds one name per language from the bearer's name data; when a
			// RegionManager is present, each entry then goes through region replacement.
			string[] charName = NameUtil.GenerateName(GameModel.BearerData.Names[(int)bearerID], (int)bearerID, nameOverride);

			if (RegionManager != null)
			{
				for (int i = 0; i < charName.Length; i++)
				{
					charName[i] = RegionManager.ReplaceText(charName[i]);
				}
			}
			
			return charName;
		}

		/// <summary>
		/// Skips -1, the no-node value. The steps run in order: resolve the bearer, send its
		/// sprites, update days, name and title, raise DeathCardShown for death bearers, store the
		/// snapshot, then set narration and question and raise Refreshed.
		/// </summary>
		private void Refresh(int nodeID)
		{
			if (nodeID == -1)
			{
				return;
			}

			var nodeData = NodeManager.nodeData;
			ViewSnapshot bearerData = GetBearer(nodeData, nodeID);

			var bearer = GameModel.BearerData.BearerVisuals[(int)bearerData.bearer];

			if (bearerData.spriteIndex == -1)
			{
				BearerChanged?.Invoke(bearer.DefaultBody, bearer.DefaultEye, bearer.DefaultBlink);
			}
			else
			{
				// The sprite, eye and blink variation arrays are read with one index, so they must
				// keep the same length and order.
				BearerChanged?.Invoke(bearer.SpriteVariation[bearerData.spriteIndex], bearer.EyeVariation[bearerData.spriteIndex], bearer.BlinkVariation[bearerData.spriteIndex]);
			}

			CurrentDays.Value = GameModel.CurrentContext.GetTimeValue(TimeType.days);
			CurrentTotalDays.Value = GameModel.CurrentContext.GetTimeValue(TimeType.totaldays);

			bool isDeathBearer = bearerData.bearer == BearerType.end;

			CurrentBearerName.Value = isDeathBearer ? "" : bearerData.currentName[LocalisationUtil.CurrentLanguageIndex];
			CurrentBearerTitle.Value = isDeathBearer ? "" : LocalisationManager.GetBearerLoc((int)bearerData.bearer).GetTitle();

			if (isDeathBearer)
			{
				// The death ID is the position of the current node in DeathData.nodeIndex;
				// DeathsMet at that position decides whether the card shows as locked.
				DeathType deathID = (DeathType)Array.IndexOf(GameModel.DeathData.nodeIndex, GameModel.CurrentNodeIndex);
				bool isLocked = !GameModel.CurrentGame.DeathsMet[(int)deathID];

				DeathCardShown?.Invoke(deathID, isLocked);
			}

			// Stored before narration is processed, because gender replacement reads the bearer
			// from this snapshot through IsCurrentBearerMale.
			GameModel.CurrentGame.Snapshot = bearerData;

			string narrationText = ProcessNarrativeText(GameModel.CurrentNarration[LocalisationUtil.CurrentLanguageIndex]);
			CurrentNarration.Value = narrationText;

			// While narration is being processed, the question is left unchanged and Refreshed is
			// not raised.
			if (GameModel.ProcessingNarration)
			{
				return;
			}

			NodeLoc nodeLoc = LocalisationManager.GetNodeLoc(nodeID);
			ProcessQuestion(nodeLoc);

			Refreshed?.Invoke();
		}

		private IEnumerable<int> GetBearersInContext()
		{
			return GetBearersInContext(GameModel.CurrentContext);
		}

		private IEnumerable<int> GetBearersInContext(Context context)
		{
			List<int> bearers = new List<int>();
			for (int i = 0; i < ReignsConstants.bearerCount; i++)
			{
				bearers.Add(i);
			}

			return bearers;
		}

		private IEnumerable<int> GetBearersWithTrait(TraitType trait)
		{
			List<int> bearersWithTrait = new List<int>();

			// Collects every bearer index whose trait list in the serialized m_BearerData contains
			// the trait.
			for (int i = 0; i < m_BearerData.Traits.Length; i++)
			{
				if (m_BearerData.Traits[i].Traits.Contains(trait))
				{
					bearersWithTrait.Add(i);
				}
			}

			return bearersWithTrait;
		}

		private void ProcessQuestion(NodeLoc nodeLoc)
		{
			CurrentQuestion.Value = ProcessNarrativeText(nodeLoc.GetQuestion());
		}
		#endregion

		#region Services
		private IGameModel GameModel => m_GameModel.Ref;
		private LocalisationManager LocalisationManager => m_LocalisationManager.Ref;
		private INarrativeInputs NarrativeInputs => m_NarrativeInputs.Ref;
		private NodeManager NodeManager => m_NodeManager.Ref;
		private RegionManager RegionManager => m_RegionManager.Ref;

		/// <summary>
		/// Assigned in the Inspector. Trait lookups read it, while visuals and names come from
		/// GameModel.BearerData.
		/// </summary>
		[SerializeField] private BearerData m_BearerData;

		private ServiceRef<IGameModel> m_GameModel;
		private ServiceRef<LocalisationManager> m_LocalisationManager;
		private ServiceRef<INarrativeInputs> m_NarrativeInputs;
		private ServiceRef<NodeManager> m_NodeManager;
		private ServiceRef<RegionManager> m_RegionManager;
		#endregion
	}
}
