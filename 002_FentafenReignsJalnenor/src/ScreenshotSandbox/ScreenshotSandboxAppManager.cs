/*
 * Runs an automated screenshot pass over the narrative cards. Awake registers the manager and
 * builds a state machine with this component as owner. Start forces state None, subscribes to
 * changes, waits for the end of the first frame, and then Init selects three fixed objectives and
 * enters Narrative. Narrative_Enter initialises the game model, resumes the stub view model and
 * starts Run_Coroutine. That coroutine goes through every supported language and every node from 2
 * up to nodeCount - 1: it loads the node, previews left and right swipes, saves screenshots,
 * captures follow-up cards where narration responses exist, and finally quits the application.
 */
using MonsterLove.StateMachine;
using ReignsCore.DoD;
using Scaffold;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.ScreenshotSandbox
{
	public class ScreenshotSandboxAppManager : MonoBehaviour, IAppManager
	{
		public AppStates CurrentState => m_StateMachine.State;
		public AppStates LastState => m_StateMachine.LastState;

		#region State Machine
		private StateMachine<AppStates> m_StateMachine;

		private void Awake()
		{
			Services.Register((IAppManager)this);

			// The state machine calls owner methods named after the State_Enter/State_Exit
			// pattern, so Narrative_Enter and Narrative_Exit run when the Narrative state is
			// entered and left.
			m_StateMachine = new StateMachine<AppStates>(this);
		}
		#endregion

		#region Unity Overrides
		private IEnumerator Start()
		{
			// Semi hack to ensure the correct callbacks happen (weird state machine quirk)
			m_StateMachine.ChangeState(AppStates.None);
			m_StateMachine.ChangeState(AppStates.None);

			m_StateMachine.Changed += StateMachine_Changed;

			yield return new WaitForEndOfFrame();

			Init();
		}

		private void OnDestroy()
		{
			Services.Unregister((IAppManager)this);
		}
		#endregion

		#region IAppManager
		public void GoToTitle()
		{
		}

		public void LoadGame(int slotID)
		{
			// Can't be called yet
		}

		public void Reboot()
		{
		}
		#endregion

		private void Init()
		{
			var objectiveSelectionVM = Services.Get<ObjectiveSelectionViewModel>();

			// One flag per objective; the three indices set to true are the objectives this run
			// uses.
			var selection = new bool[ReignsConstants.objectiveCount];
			selection[22] = true;
			selection[11] = true;
			selection[39] = true;
			objectiveSelectionVM.SetSelection(selection);

			m_StateMachine.ChangeState(AppStates.Narrative);
		}

		private IEnumerator Run_Coroutine()
		{
			// WaitForSeconds counts scaled time. At 5x the 5-second wait below takes about one
			// real second, and at 32x each 1-second wait takes about 1/32 of a second.
			Time.timeScale = 5f;

			string directory = Path.Combine(Application.persistentDataPath, "Screenshots", "LocQA");
			_ = Directory.CreateDirectory(directory);

			m_GameModel.Ref.IntegrateOutcomes(ConstantDataElements.headerValueIconPositions);

			// Edge case with death node
			m_GameModel.Ref.SelectNode(69);
			m_NarrativeVM.Ref.Refresh();

			yield return new WaitForSeconds(5f);
			yield return null;

			Time.timeScale = 32f;

			int minNodeID = 2;
			int maxNodeID = ReignsConstants.nodeCount;

			foreach (SupportedLanguages languageID in EnumHelper.GetValues<SupportedLanguages>())
			{
				LocalisationUtil.SetLanguageIndex((int)languageID);
				yield return null;

				for (int nodeID = minNodeID; nodeID < maxNodeID; nodeID++)
				{
					// Each node starts from a newly prepared and initialised reign. The day is set
					// to nodeID - 1, so node 2 shows day 1.
					m_GameModel.Ref.PrepareNewReign();
					m_GameModel.Ref.Init();

					// Set Day
					m_GameModel.Ref.CurrentContext.SetTimeValue(TimeType.days, nodeID - 1);

					m_GameModel.Ref.SelectNode(nodeID);
					m_NarrativeVM.Ref.Refresh();

					yield return null;

					// Buffer
					m_NarrativeVM.Ref.CardPosition.Value = new Vector2(0.0f, 0.0f);
					m_NarrativeVM.Ref.CardZone.Value = CardSelectionZones.Centre;
					m_NarrativeVM.Ref.Preview(CardSelectionZones.Centre);

					yield return null;
					yield return new WaitForSeconds(1f);

					m_NarrativeVM.Ref.CardPosition.Value = new Vector2(-0.5f, 0.0f);
					m_NarrativeVM.Ref.CardZone.Value = CardSelectionZones.Left;
					m_NarrativeVM.Ref.Preview(CardSelectionZones.Left);

					yield return new WaitForSeconds(1f);
					yield return null;

					// Save Screenshot
					SaveScreenshot(directory, nodeID, languageID, CardSelectionZones.Left, false);
					yield return null;

					m_NarrativeVM.Ref.CardPosition.Value = new Vector2(0.5f, 0.0f);
					m_NarrativeVM.Ref.CardZone.Value = CardSelectionZones.Right;
					m_NarrativeVM.Ref.Preview(CardSelectionZones.Right);

					yield return new WaitForSeconds(1f);
					yield return null;

					// Save Screenshot
					SaveScreenshot(directory, nodeID, languageID, CardSelectionZones.Right, false);
					yield return null;

					var nodeLoc = LocalisationUtil.LocalisationManager.GetNodeLoc(nodeID);
					var leftNarration = nodeLoc.GetResponses(true, true);
					var rightNarration = nodeLoc.GetResponses(false, true);

					// The narration response text in the current language decides whether a
					// follow-up card is captured. The node is selected again and GetNextNode
					// follows the left branch before the preview.
					if (leftNarration[(int)languageID].IsNotNullOrWhiteSpace())
					{
						m_GameModel.Ref.SelectNode(nodeID);
						m_NarrativeVM.Ref.Refresh();

						m_GameModel.Ref.GetNextNode(true);
						m_NarrativeVM.Ref.Refresh();

						m_NarrativeVM.Ref.CardPosition.Value = new Vector2(-0.5f, 0.0f);
						m_NarrativeVM.Ref.CardZone.Value = CardSelectionZones.Left;
						m_NarrativeVM.Ref.Preview(CardSelectionZones.Left);

						yield return new WaitForSeconds(1f);

						// Save Screenshot
						SaveScreenshot(directory, nodeID, languageID, CardSelectionZones.Left, true);
						yield return null;
					}

					if (rightNarration[(int)languageID].IsNotNullOrWhiteSpace())
					{
						m_GameModel.Ref.SelectNode(nodeID);
						m_NarrativeVM.Ref.Refresh();

						m_GameModel.Ref.GetNextNode(false);
						m_NarrativeVM.Ref.Refresh();

						m_NarrativeVM.Ref.CardPosition.Value = new Vector2(0.5f, 0.0f);
						m_NarrativeVM.Ref.CardZone.Value = CardSelectionZones.Right;
						m_NarrativeVM.Ref.Preview(CardSelectionZones.Right);

						yield return new WaitForSeconds(1f);

						// Save Screenshot
						SaveScreenshot(directory, nodeID, languageID, CardSelectionZones.Right, true);
						yield return null;
					}
				}
			}

			Application.Quit();
		}

		/// <summary>
		/// Builds names as language_node_zone_suffix.png with a four-digit node number. Node 7
		/// swiped left gives "&lt;language&gt;_0007_L_.png", and its narration capture gives
		/// "&lt;language&gt;_0007_L__Narration.png". CaptureScreenshot writes at the end of the
		/// frame, which is why the caller yields after each call.
		/// </summary>
		private void SaveScreenshot(string directory, int nodeID, SupportedLanguages languageID, CardSelectionZones zone, bool isNarration)
		{
			string zoneString = null;

			switch (zone)
			{
				case CardSelectionZones.Left:
					zoneString = "L";
					break;
				case CardSelectionZones.Right:
					zoneString = "R";
					break;
				default:
					zoneString = "C";
					break;
			}

			string narrationString = isNarration ? "_Narration" : "";
			string path = Path.Combine(directory, $"{languageID}_{nodeID:0000}_{zoneString}_{narrationString}.png");
			ScreenCapture.CaptureScreenshot(path);
		}

		private void StateMachine_Changed(AppStates state)
		{
		}

		private bool m_WasFileLoaded;
		private ServiceRef<IGameModel> m_GameModel;
		private ServiceRef<NarrativeViewModelStub> m_NarrativeVM;

		private void Narrative_Enter()
		{
			var model = m_GameModel.Ref;
			var vm = m_NarrativeVM.Ref;

			// After a loaded file, the model is told to refresh from load and is initialised only
			// when it has no current node; otherwise it is always initialised.
			if (m_WasFileLoaded)
			{
				model.RequireRefreshFromLoad();
				m_WasFileLoaded = false;

				if (model.CurrentNodeIndex == -1)
				{
					model.Init();
				}
			}
			else
			{
				model.Init();
			}

			// Show
			vm.ResumeNarrative();

			StartCoroutine(Run_Coroutine());
		}

		private void Narrative_Exit()
		{
			var model = m_GameModel.Ref;
			m_NarrativeVM.Ref.ExitNarrative();
		}
	}
}
