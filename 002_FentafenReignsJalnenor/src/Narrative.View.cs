/*
 * Keeps the narrative screen's visibility, day counter and interaction sounds in step with the
 * narrative view model. It registers itself as a service in Awake. In Start it binds to view-model
 * properties and subscribes to drag, death and custom-value events, and OnDestroy removes each of
 * them. Visibility is worked out from both the narrative and the compendium active flags, with an
 * open compendium taking precedence. Showing or hiding switches this GameObject and the narrative
 * inputs together.
 */
using Scaffold;
using Scaffold.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.Serialization;

namespace Fentafen.Reigns.Jalnenor
{
	public class NarrativeView : MonoBehaviour
	{
		// Serialized Fields ======================================================================

		[SerializeField] private CanvasGroup m_CanvasGroup;

		[FormerlySerializedAs("yearInPowerText")]
		[SerializeField] private TextMeshProUGUI m_YearInPowerText;
		[FormerlySerializedAs("yearText")]
		[SerializeField] private TextMeshProUGUI m_YearText;
		[FormerlySerializedAs("moneyText")]
		[SerializeField] private TextMeshProUGUI m_MoneyText;

		[SerializeField] private SoundEffect m_SwipeUpSfx;
		[SerializeField] private SoundEffect m_SelectSfx;
		[SerializeField] private SoundEffect m_DeselectSfx;
		[SerializeField] private SoundEffect m_MoneyUpSfx;
		[SerializeField] private SoundEffect m_MoneyDownSfx;
		[SerializeField] private SoundEffect m_DeathSfx;

		// Runtime Fields =========================================================================

		// Services ---------------------------

		private Scaffold.ServiceRef<INarrativeViewModel> m_NarrativeVM;
		private Scaffold.ServiceRef<CompendiumViewModel> m_CompendiumVM;
		private Scaffold.ServiceRef<IGameModel> m_GameModel;
		private Scaffold.ServiceRef<INarrativeInputs> m_NarrativeInputs;
		private Scaffold.ServiceRef<BackgroundManager> m_BackgroundManager;
		private Scaffold.ServiceRef<DesignerVarsComponent> m_DesignerVars;

		// Component Accessors ----------------

		private INarrativeViewModel NarrativeVM => m_NarrativeVM.Ref;
		private CompendiumViewModel CompendiumVM => m_CompendiumVM.Ref;
		private IGameModel GameModel => m_GameModel.Ref;
		private INarrativeInputs NarrativeInputs => m_NarrativeInputs.Ref;
		private BackgroundManager BackgroundManager => m_BackgroundManager.Ref;
		private GameFeel GameFeel => m_DesignerVars.Ref.GameFeel;

		// Awake / Start / OnDestroy ------------------------------------------------------------

		protected void Awake()
		{
			// Registered in Awake so components that resolve services in their own Start can
			// already find this view; it is unregistered first in OnDestroy.
			Scaffold.Services.Register(this);
		}

		protected void Start()
		{
			NarrativeVM.IsActive.Bind(NarrativeVM_IsActiveChanged);
			// The compendium view model is optional: the null-conditional skips binding when it is
			// absent, and SyncVisibility then treats it as inactive.
			CompendiumVM?.IsActive.Bind(CompendiumVM_IsActiveChanged);
			NarrativeVM.CurrentDays.Bind(NarrativeVM_CurrentDaysChanged);
			NarrativeVM.CardPosition.Bind(NarrativeVM_CardPositionChanged);
			NarrativeVM.DragStarted += NarrativeVM_DragStarted;
			NarrativeVM.DragEnded += NarrativeVM_DragEnded;
			NarrativeVM.DeathCardShown += NarrativeVM_DeathCardShown;
			this.GameModel.OnCustomValueSet += NarrativeVM_CustomValueSet;
		}

		/// <summary>
		/// Mirrors Start one for one, so a binding added there needs a matching removal here or the
		/// view-model keeps calling into a destroyed view.
		/// </summary>
		protected void OnDestroy()
		{
			Scaffold.Services.Unregister(this);
			NarrativeVM.IsActive.Unbind(NarrativeVM_IsActiveChanged);
			CompendiumVM?.IsActive.Unbind(CompendiumVM_IsActiveChanged);
			NarrativeVM.CurrentDays.Unbind(NarrativeVM_CurrentDaysChanged);
			NarrativeVM.CardPosition.Unbind(NarrativeVM_CardPositionChanged);
			NarrativeVM.DragStarted -= NarrativeVM_DragStarted;
			NarrativeVM.DragEnded -= NarrativeVM_DragEnded;
			NarrativeVM.DeathCardShown -= NarrativeVM_DeathCardShown;
			this.GameModel.OnCustomValueSet -= NarrativeVM_CustomValueSet;
		}

		/// <summary>
		/// An open compendium wins. Narrative active and compendium active gives hidden; with no
		/// compendium, `?.Value == true` is false and the narrative flag alone decides.
		/// </summary>
		private void SyncVisibility()
		{
			if (CompendiumVM?.IsActive.Value == true)
			{
				Hide();
				return;
			}

			if (NarrativeVM.IsActive.Value)
			{
				Show();
			}
			else
			{
				Hide();
			}
		}

		private void Show()
		{
			// Deactivating the GameObject does not undo the bindings made in Start, so these
			// handlers still run while hidden and can call Show again.
			gameObject.SetActive(true);
			// Inputs are switched with the view so swipes are only read while the narrative is
			// visible; the null-conditional tolerates a missing inputs service.
			m_NarrativeInputs.Ref?.SetActive(true);
		}

		private void Hide()
		{
			gameObject.SetActive(false);
			m_NarrativeInputs.Ref?.SetActive(false);
		}

		/// <summary>
		/// Ignores the passed flag and recomputes from both view models, because either one
		/// changing can flip the result.
		/// </summary>
		private void NarrativeVM_IsActiveChanged(bool isVisible)
		{
			SyncVisibility();
		}

		private void CompendiumVM_IsActiveChanged(bool isVisible)
		{
			SyncVisibility();
		}

		private void NarrativeVM_CurrentDaysChanged(int value)
		{
			if (value > 0)
			{
				// Only exactly 1 takes the singular key: 1 gives "day_sg", 2 or 40 give "day_pl".
				string dayCaption = value == 1 ? "day_sg" : "day_pl";
				// If localisation is unavailable, daySuffix is null and only the number with its
				// line break is shown.
				string daySuffix = LocalisationUtil.LocalisationManager.Ref()?.GetGeneralLoc(dayCaption)?.GetValue();
				// TextMeshPro rich text puts the suffix on a second line at 80% size, e.g. value 5
				// gives "5", a line break, then the plural word.
				m_YearInPowerText.text = $"{value}\n<size=80%>{daySuffix}";
			}
			else
			{
				// Zero or negative day counts blank the counter.
				m_YearInPowerText.text = "";
			}
		}

		private void NarrativeVM_CardPositionChanged(Vector2 position)
		{
		}

		private void NarrativeVM_DragStarted()
		{
			m_SelectSfx.Play();
		}

		private void NarrativeVM_DragEnded()
		{
			m_DeselectSfx.Play();
		}

		private void NarrativeVM_CustomValueSet(CustomType customID, int valueBefore, int valueAfter)
		{
		}

		private void NarrativeVM_DeathCardShown(DeathType deathType, bool isNewDeath)
		{
			// One death sound plays for every death type, new or repeated.
			m_DeathSfx.Ref()?.Play();
		}
	}
}
