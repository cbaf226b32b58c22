/*
 * Builds the text of a debug monitor that reports on the game's screen view models. Each GetLabel
 * call clears a shared buffer, then looks up each view model from Services in a fixed order and
 * appends one section per screen. A section has a heading coloured by the view model's active or
 * open flag, its current state where it exposes one, and the activity of its view's GameObject.
 * Some screens add detail lines only while active, and a missing view model adds a red "No ...VM"
 * line so the rest of the report still builds.
 */
using System.Text;
using Scaffold;
using Scaffold.DebugMonitors;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	public class ViewModelDebugMonitor : BaseDebugMonitor
	{
		public override string Id => "view_model";
		public override string Title => "View Model";

		/// <summary>
		/// The order of these calls is the order of sections in the report. Clear is needed because
		/// m_Output is reused across calls, and text would otherwise pile up on every refresh.
		/// </summary>
		protected override string GetLabel(Config config)
		{
			m_Output.Clear();

			OutputSplashScreen(config);
			OutputTitle(config);
			OutputNarrative(config);
			OutputInterReign(config);
			OutputObjectiveSelection(config);
			OutputOrientation(config);
			OutputSongMap(config);
			OutputSongPuzzle(config);
			OutputEnd(config);
			OutputCompendium(config);

			return m_Output.ToString();
		}

		readonly StringBuilder m_Title = new StringBuilder();
		readonly StringBuilder m_Output = new StringBuilder();

		/// <summary>
		/// An active heading gets bold green and an inactive one grey, and a colon is added either
		/// way. Callers pass appendLine false so the state and view status can follow on the same
		/// line.
		/// </summary>
		void OutputVMTitle(Config config, string title, bool isActive, bool appendLine = true)
		{
			m_Output.Append(isActive ? config.Bold(config.Green(title + ":")) : config.Grey(title + ":"));
			if (appendLine)
				m_Output.AppendLine();
		}

		/// <summary>
		/// The leading space keeps the state apart from the heading or label before it.
		/// </summary>
		void OutputVMState(Config config, object state, bool appendLine = true)
		{
			m_Output.Append(config.Bold($" {state}"));
			if (appendLine)
				m_Output.AppendLine();
		}

		void OutputViewState(Config config, object view, bool appendLine = true)
		{
			// A view that is not a Component gets a null from the as cast.
			var viewObject = (view as Component).Ref()?.gameObject;
			// There are four outcomes. No GameObject gives red "(No View)". An object enabled
			// itself but under a disabled parent (activeSelf true, activeInHierarchy false) gives
			// grey "Deactivated by Parent". An object disabled itself gives grey "(View)", and a
			// live one gives green "(View)".
			if (viewObject == null)
				m_Output.Append(config.Red($" (No View)"));
			else if (viewObject.activeSelf && !viewObject.activeInHierarchy)
				m_Output.Append(config.Grey($" (View Deactivated by Parent)"));
			else if (!viewObject.activeSelf)
				m_Output.Append(config.Grey($" (View)"));
			else
				m_Output.Append(config.Green($" (View)"));
			if (appendLine)
				m_Output.AppendLine();
		}



		void OutputSplashScreen(Config config)
		{
			var vm = Services.Get<SplashScreenViewModel>(false);
			if (vm != null)
			{
				// The splash heading uses IsActive. The title screen below colours its heading by
				// IsOpen but shows slot details only while IsActive, so the two flags can differ.
				OutputVMTitle(config, "TitleSplashScreen", vm.IsActive, false);
				OutputViewState(config, Services.Get<SplashScreenView>(false), true);
			}
			else
				m_Output.AppendLine(config.Red("No SplashScreenVM"));
		}

		void OutputTitle(Config config)
		{
			var vm = Services.Get<TitleViewModel>(false);
			if (vm != null)
			{
				OutputVMTitle(config, "Title", vm.IsOpen, false);
				OutputVMState(config, vm.CurrentState, false);
				OutputViewState(config, Services.Get<TitleView>(false), true);
				if (vm.IsActive)
				{
					// Each save slot gets one line, holding either "Empty" or its timestamp. An
					// empty slot 2 prints " 2: Empty".
					foreach (var info in vm.SaveSlotInfo.Value)
						OutputVMState(config, $"{info.SlotID}: {(info.IsEmpty ? "Empty" : $"{info.Timestamp}")}", true);
				}
			}
			else
				m_Output.AppendLine(config.Red("No TitleVM"));
		}

		void OutputCompendium(Config config)
		{
			var vm = Services.Get<CompendiumViewModel>(false);
			if (vm != null)
			{
				OutputVMTitle(config, "Compendium", vm.IsActive.Value, false);
				OutputVMState(config, vm.CurrentState, false);
				OutputViewState(config, Services.Get<CompendiumView>(false), true);
			}
			else
				m_Output.AppendLine(config.Red("No CompendiumVM"));
		}

		void OutputNarrative(Config config)
		{
			// The property pattern binds vm only when the lookup returns a non-null object, so the
			// else branch covers a missing service.
			if (Services.Get<INarrativeViewModel>(false) is { } vm)
			{
				OutputVMTitle(config, "Narrative", vm.IsActive.Value, false);
				OutputViewState(config, Services.Get<NarrativeView>(false), true);

				if (vm.IsActive)
				{
					OutputVMState(config, $"Card Index: {vm.CardIndex.Value}", true);
					OutputVMState(config, $"Card Zone: {vm.CardZone.Value}", true);
					// F2 rounds the position to two decimals, so 0.5 prints as "0.50".
					OutputVMState(config, $"Card Position: {vm.CardPosition.Value:F2}", true);

					OutputVMState(config, "Bearer Title: " + vm.CurrentBearerTitle.Value, true);
					OutputVMState(config, "Bearer Name: " + vm.CurrentBearerName.Value, true);
					OutputVMState(config, $"Age: {vm.CurrentDays.Value}", true);
					OutputVMState(config, $"Year: {vm.CurrentTotalDays.Value}", true);
					OutputVMState(config, "Question: " + vm.CurrentQuestion.Value, true);
					OutputVMState(config, "Narration: " + vm.CurrentNarration.Value, true);
					OutputVMState(config, "Preview Answer: " + vm.PreviewAnswer.Value, true);
				}
			}
			else
				m_Output.AppendLine(config.Red("No NarrativeVM"));
		}

		void OutputInterReign(Config config)
		{
			var vm = Services.Get<InterReignViewModel>(false);
			if (vm != null)
			{
				// The main view's state appears on the heading line here. While the screen is
				// active it appears again on its own labelled line next to the summary and review
				// views.
				OutputVMTitle(config, "InterReign", vm.active.Value, false);
				OutputVMState(config, vm.CurrentState, false);
				OutputViewState(config, Services.Get<InterReignMainView>(false), true);

				if (vm.active)
				{
					OutputVMState(config, $"Score: {vm.RunScore}", true);
					// The label is written without a line break so that the view status on the
					// next call finishes the same line, for example "MainView: (View)".
					OutputVMState(config, "MainView: ", false);
					OutputViewState(config, Services.Get<InterReignMainView>(false), true);
					OutputVMState(config, "SummaryView: ", false);
					OutputViewState(config, Services.Get<InterReignSummaryView>(false), true);
					OutputVMState(config, "RunReview: ", false);
					OutputViewState(config, Services.Get<RunReview>(false), true);
				}
			}
			else
				m_Output.AppendLine(config.Red("No InterReignVM"));
		}

		void OutputObjectiveSelection(Config config)
		{
			var vm = Services.Get<ObjectiveSelectionViewModel>(false);
			if (vm != null)
			{
				OutputVMTitle(config, "ObjectiveSelection", vm.active.Value, false);
				OutputViewState(config, Services.Get<ObjectiveSelectionView>(false), true);

				if (vm.active)
				{
					// These lines show the selection and reroll status and are printed only while
					// the selection screen is active.
					OutputVMState(config, $"Selected: {vm.selected.Value}", true);
					OutputVMState(config, $"Rerolls Left: {vm.numRerollsLeft}", true);
					OutputVMState(config, $"Reroll In Progress: {vm.rerollInProgress}", true);
				}
			}
			else
				m_Output.AppendLine(config.Red("No ObjectiveSelectionVM"));
		}

		void OutputOrientation(Config config)
		{
			var vm = Services.Get<OrientationViewModel>(false);
			if (vm != null)
			{
				// Orientation, SongMap, SongPuzzle and Ending each print only their heading and
				// view status, with no state or detail lines.
				OutputVMTitle(config, "Orientation", vm.IsActive.Value, false);
				OutputViewState(config, Services.Get<OrientationView>(false), true);
			}
			else
				m_Output.AppendLine(config.Red("No OrientationVM"));
		}

		void OutputSongMap(Config config)
		{
			var vm = Services.Get<SongMapViewModel>(false);
			if (vm != null)
			{
				OutputVMTitle(config, "SongMap", vm.IsActive.Value, false);
				OutputViewState(config, Services.Get<SongMapView>(false), true);
			}
			else
				m_Output.AppendLine(config.Red("No SongMapVM"));
		}

		void OutputSongPuzzle(Config config)
		{
			var vm = Services.Get<SongPuzzleViewModel>(false);
			if (vm != null)
			{
				OutputVMTitle(config, "SongPuzzle", vm.active.Value, false);
				OutputViewState(config, Services.Get<SongPuzzleView>(false), true);
			}
			else
				m_Output.AppendLine(config.Red("No SongPuzzleVM"));
		}

		void OutputEnd(Config config)
		{
			var vm = Services.Get<EndingViewModel>(false);
			if (vm != null)
			{
				OutputVMTitle(config, "Ending", vm.active.Value, false);
				OutputViewState(config, Services.Get<EndingView>(false), true);
			}
			else
				m_Output.AppendLine(config.Red("No EndingVM"));
		}
	}
}
