/*
 * Queues banner requests that come from game events and public calls, then releases them to the
 * banner views a frame at a time. Start subscribes to death-card, combat-win, custom-value,
 * new-bearer and header-popup events. Each handler builds localized text and counts before
 * enqueuing a request. Update dequeues at most one request per queue per frame and invokes the
 * matching Action for whatever handlers are attached. Tutorial and achievement requests wait until
 * their view is registered and idle, while header requests are released without such a check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentafen.Reigns.Jalnenor.Combat;
using Scaffold.Audio;
using Scaffold;

namespace Fentafen.Reigns.Jalnenor
{
    public class BannerManager : MonoBehaviour
    {
        //------------------------------------------------------------------------
		public enum BannerType
        {
            NewCharacter,
            NewDeath,
            NewVictory,
            NewAdHoc,
            Header,
            Tutorial,
            Big
        }

		/// <summary>
		/// Invoked by Update with the next achievement or big-banner request once the achievement
		/// view is idle.
		/// </summary>
		public System.Action<BannerRequest> AchievementBannerRequested;
		public System.Action<BannerRequest> HeaderBannerRequested;
		public System.Action HeaderBannerDismissRequested;

		/// <summary>
		/// Receives only the tutorial text, not the full request.
		/// </summary>
		public System.Action<string> TutorialBannerRequested;

		/// <summary>
		/// Both dismissal events are raised from TutorialBannerDismissed, not from this class's own
		/// queue handling.
		/// </summary>
		public System.Action OnTutorialBannerDismissed;

		public System.Action OnAllTutorialBannersDismissed;

		//-------------------------------------------------------------------------
		[SerializeField]
		public MinigameSettingsCollection m_MinigameSettings;

		[SerializeField]
		public Sprite m_BannerIconTest;
		
		[SerializeField]
        Scaffold.Audio.SoundEffect m_ConfettiStarsSFX;

		ServiceRef<IGameModel> m_GameModel;
		ServiceRef<INarrativeViewModel> m_NarrativeViewModel;
		ServiceRef<CompendiumViewModel> m_CompendiumVM;
		ServiceRef<AchievementBannerView> m_AchievementBanner;
		ServiceRef<HeaderBannerView> m_HeaderBanner;
		ServiceRef<TutorialBannerView> m_TutorialBanner;

		ServiceRef<EffectOverlayViewModel> m_EffectOverlayVM;

		/// <summary>
		/// There is one queue per banner kind, and the achievement queue also carries Big requests,
		/// so those are shown in order with achievements.
		/// </summary>
		readonly Queue<BannerRequest> m_QueuedAchievementRequests = new Queue<BannerRequest>();
		readonly Queue<BannerRequest> m_QueuedHeaderBannerRequests = new Queue<BannerRequest>();
		readonly Queue<BannerRequest> m_QueuedTutorialRequests = new Queue<BannerRequest>();

		//------------------------------------------------------------------------
		public struct BannerRequest
		{
			public BannerType BannerType;
			public string BannerName;
			public string BannerDescription;
			/// <summary>
			/// Callers use these as a pair of counts, such as combats won and combats in total;
			/// requests that show no counts pass 0 and 0.
			/// </summary>
			public int CountBefore;
			public int CountAfter;
			public Sprite Icon;
			public bool AutoDismiss;
		}

        //------------------------------------------------------------------------
        void Awake()
        {
            Services.Register(this);
        }

        //------------------------------------------------------------------------
        void Start()
        {
            if (m_NarrativeViewModel.Ref != null)
            {
                m_NarrativeViewModel.Ref.DeathCardShown += NarrativeViewModel_DeathCardShown;
            }
            
            if(m_GameModel.Ref != null)
            {
				m_GameModel.Ref.OnCombatWin += GameModel_CombatWin;
				m_GameModel.Ref.OnCustomValueSet += GameModel_CustomValueSet;
				m_GameModel.Ref.OnNewBearerMet += GameModel_NewBearerMet;
				m_GameModel.Ref.OnHeaderValuePopupTrigger += GameModel_HeaderValuePopup;		
			}
		}

		//------------------------------------------------------------------------
		void Update()
		{
			// Only one tutorial banner goes out at a time: the next one waits until the tutorial
			// view reports no active banner.
			if (m_QueuedTutorialRequests.Count > 0 && m_TutorialBanner.Ref != null && m_TutorialBanner.Ref.BannerActive == false)
            {
                BannerRequest request = m_QueuedTutorialRequests.Dequeue();
                TutorialBannerRequested?.Invoke(request.BannerName);
            }
            // Header requests aren't gated on a view, so several queued at once go out on
            // successive frames whatever is showing.
            if(m_QueuedHeaderBannerRequests.Count > 0)
            {
                BannerRequest request = m_QueuedHeaderBannerRequests.Dequeue();
                HeaderBannerRequested?.Invoke(request);
            }
			if (m_QueuedAchievementRequests.Count > 0 && m_AchievementBanner.Ref != null && m_AchievementBanner.Ref.BannerActive == false)
            {
                BannerRequest request = m_QueuedAchievementRequests.Dequeue();
                AchievementBannerRequested?.Invoke(request);
            }
        }

        //------------------------------------------------------------------------
        void OnDestroy()
        {
            Services.Unregister<BannerManager>(this);

            if (m_NarrativeViewModel.HasRef)
            {
				m_NarrativeViewModel.Ref.DeathCardShown -= NarrativeViewModel_DeathCardShown;
			}
            
            if(m_GameModel.HasRef)
            {
				m_GameModel.Ref.OnCombatWin -= GameModel_CombatWin;
				m_GameModel.Ref.OnCustomValueSet -= GameModel_CustomValueSet;
				m_GameModel.Ref.OnNewBearerMet -= GameModel_NewBearerMet;
			}
        }

		//------------------------------------------------------------------------
		public bool TutorialActive { get { return m_TutorialBanner.Ref.BannerActive; } }

		//------------------------------------------------------------------------
		public void ShowPopup(string locKey)
		{
			// The key becomes a per-language name table indexed by the current language, so the
			// queued banner already carries localized text.
			var text = NameUtil.NameFromKeyword(locKey)[LocalisationUtil.CurrentLanguageIndex];
			RequestTutorialBanner(text);
		}

		//------------------------------------------------------------------------
		public void TutorialBannerDismissed()
		{
			OnTutorialBannerDismissed?.Invoke();

			// This is checked after the single-dismissal event, so the all-dismissed event fires
			// only when no further tutorial request is waiting.
			if(m_QueuedTutorialRequests.Any() == false)
			{
				OnAllTutorialBannersDismissed?.Invoke();
			}
		}

		//------------------------------------------------------------------------
		public void RequestAchievementBanner(BannerType bannerType, string text, int countBefore = 0, int countAfter = 0)
		{
			// Achievement-style requests always auto-dismiss and carry no icon or description.
			BannerRequest request = new BannerRequest()
			{
				BannerType = bannerType,
				BannerName = text,
				BannerDescription = "",
				CountBefore = countBefore,
				CountAfter = countAfter,
				Icon = null,
				AutoDismiss = true
			};
			m_QueuedAchievementRequests.Enqueue(request);
		}

		//-------------------------------------------------------------------------
		public void RequestHeaderBanner(string text, bool autoDismiss=false)
		{
			BannerRequest request = new BannerRequest()
			{
				BannerType = BannerType.Header,
				BannerName = text,
				BannerDescription = "",
				CountBefore = 0,
				CountAfter = 0,
				Icon = null,
				AutoDismiss = autoDismiss
			};
			m_QueuedHeaderBannerRequests.Enqueue(request);
		}

		//-------------------------------------------------------------------------
		public void RequestTutorialBanner(string text)
		{
			BannerRequest request = new BannerRequest()
			{
				BannerType = BannerType.Tutorial,
				BannerName = text,
				BannerDescription = "",
				CountBefore = 0,
				CountAfter = 0,
				Icon = null,
				AutoDismiss = false
			};
			m_QueuedTutorialRequests.Enqueue(request);
		}

		//-------------------------------------------------------------------------
		public void RequestBigBanner(string titleLocKey, string textLocKey, Sprite icon)
		{
			BannerRequest request = new BannerRequest()
			{
				BannerType = BannerType.Big,
				BannerName = titleLocKey,
				BannerDescription = textLocKey,
				CountBefore = 0,
				CountAfter = 0,
				Icon = icon,
				AutoDismiss = true
			};
			m_QueuedAchievementRequests.Enqueue(request);
		}

		//-------------------------------------------------------------------------
		public void DismissHeaderBanner()
		{
			HeaderBannerDismissRequested?.Invoke();
		}

		//------------------------------------------------------------------------
		void GameModel_CombatWin(global::BearerType bearerID, bool newVictory, bool isNarrative, bool wasAutoWon)
        {
            // Only interested in the callback when a new victory had been achieved
            if (newVictory == false)
            {
                return;
            }

			// A bearer with no entry in the minigame settings gets neither a banner nor a
			// victory-count increment.
			MinigameSettings settings = m_MinigameSettings.All.FirstOrDefault((c) => c.Id == bearerID);
			if (settings == null)
			{
				return;
			}

			var bearerName = m_GameModel.Ref.BearerData.GetBearerNameOrTitle(settings.Id, LocalisationUtil.CurrentLanguageIndex);
			// Counts fall back to 0 when the compendium view model is missing. For example, 3 won
			// out of 12 combats gives CountBefore 3 and CountAfter 12.
			var combatsWon = m_CompendiumVM.Ref?.GetCombatsWon().Count() ?? 0;
			var combatsTotal = m_CompendiumVM.Ref?.GetCombats().Count() ?? 0;
			RequestAchievementBanner(BannerType.NewVictory, bearerName, combatsWon, combatsTotal);
			
			// increment var that tracks victories earned
			m_GameModel.Ref.CurrentContext.IncrementCustomVarValue(CustomType.new_victories_won, 1);
		}

		//-----------------------------------------------------------------------
		void NarrativeViewModel_DeathCardShown(DeathType deathType, bool isNewDeath)
        {
            if (isNewDeath == false)
            {
                return;
            }

            // The met count is raised by one for the banner, so with 4 deaths met out of 20 the
            // banner gets 5 and 20.
            int deathsMet = m_CompendiumVM.Ref?.GetDeathsMet().Count() ?? 0;
            int deathsTotal = m_CompendiumVM.Ref?.GetDeaths().Count() ?? 0;
            DeathLoc deathLoc = Services.Get<LocalisationManager>().GetDeathLoc((int)deathType);
            // Without a death entry the banner text is empty, but the banner, effect and sound
            // still go ahead.
            var text = deathLoc?.GetTitle() ?? "";
            RequestAchievementBanner(BannerType.NewDeath, text, deathsMet+1, deathsTotal);
            m_EffectOverlayVM.Ref.TriggerOneShotDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.NewDeath);
            m_ConfettiStarsSFX?.Play(null);
        }

		//-----------------------------------------------------------------------
		void GameModel_CustomValueSet(global::CustomType customID, int valueBefore, int valueAfter)
		{
			if(valueBefore == valueAfter)
			{
				return;
			}

			// Match convention for custom vars, e.g.  popup_character_met
			var customVarTypeName = customID.ToString();
			// IndexOf returning 0 means the name starts with "popup_"; names that have the prefix
			// elsewhere, or not at all, are ignored.
			if(customVarTypeName.IndexOf("popup_") != 0)
			{
				return;
			}

			// The loc key name in the CVS file must match the custom var name + suffix _text
			var locKeyName = $"{customVarTypeName}_text";
			var locKey = NameUtil.NameFromKeyword(locKeyName);

			// A missing translation for the current language produces no banner rather than an
			// empty one.
			var text = locKey[LocalisationUtil.CurrentLanguageIndex];
			if(string.IsNullOrEmpty(text))
			{
				return;
			}

			RequestAchievementBanner(BannerType.NewAdHoc, text, 0, 0);
		}

		//------------------------------------------------------------------------
		void GameModel_NewBearerMet(int nodeID)
		{
			var nodeData = Services.Get<NodeManager>().nodeData;

			var bearerType = nodeData.bearerType[nodeID];
			var traits = m_GameModel.Ref.BearerData.Traits[(int)bearerType];
			// Only bearers with the achievements_when_met trait are reported, and the player dummy
			// is skipped before any banner or counter change.
			if(traits.Traits.Contains(global::TraitType.achievements_when_met))
			{
				var snapshot = Services.Get<INarrativeViewModel>().GetBearer(nodeData, nodeID);
				if(snapshot.bearer == global::BearerType.playerdummy)
				{
					return;
				}
				int metTotal = m_CompendiumVM.Ref?.GetBearersMet().Count() ?? 0;
				int bearersTotal = m_CompendiumVM.Ref?.GetBearers().Count() ?? 0;
				var name = snapshot.currentName[LocalisationUtil.CurrentLanguageIndex];
				var title = Services.Get<LocalisationManager>().GetBearerLoc((int)snapshot.bearer).GetTitle();

				// A unique title shows the bearer's current name, and a unique name shows the
				// title; unique_title wins if both are set. With neither trait no banner is
				// queued, but the met counter still rises.
				if(traits.Traits.Contains(global::TraitType.unique_title))
				{
					RequestAchievementBanner(BannerType.NewCharacter, name, metTotal, bearersTotal);
				}
				else if(traits.Traits.Contains(global::TraitType.unique_name))
				{
					RequestAchievementBanner(BannerType.NewCharacter, title, metTotal, bearersTotal);
				}

                // increment var that tracks characters met
                m_GameModel.Ref.CurrentContext.IncrementCustomVarValue(CustomType.new_characters_met, 1);
			}
		}

		//------------------------------------------------------------------------
		void GameModel_HeaderValuePopup()
		{
			// The header-value popup goes through the tutorial queue, so it waits behind any
			// tutorial banners already queued.
			var text = NameUtil.NameFromKeyword("onboarding_reignsvalues_popup")[LocalisationUtil.CurrentLanguageIndex];
			RequestTutorialBanner(text);
		}
	}
}
