// The engine's part of the start: the objects the game's scene holds, their content, and their waking.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Scaffold.Input;
using UnityEngine;

namespace Host
{
    public static class Scene
    {
        // "path: components", one object each; the path's parents are made as plain objects. Services come first and
        // AppManager last, as the scene orders them.
        static readonly string[] Objects =
        {
            "Main Camera: Camera",
            "Framework: EventSystem ConsoleManager SaveSlotsManager InputManager InputPromptManager AchievementsManager PlatformManager SfxManager AmbientSfxManager MusicManager HapticsManager DisplayManager ScreenManager UIEventManager",
            "Game/LocalisationManager: LocalisationManager",
            "Game/NodeManager: NodeManager",
            "Game/GameModel: GameModel",
            "Game/DesignerVars: DesignerVarsComponent",
            "Game/Cheats: CheatsComponent",
            "Game/Saves: SavesManager HighScoreManager",
            "Game/Settings: SettingsModel",
            "Game/Regions: RegionManager LocationManager",
            "Game/Speech: SpeechManager",
            "Game/Background: BackgroundManager BackgroundView",
            "Game/Music: BackgroundMusicManager JukeBox",
            "Game/Curtain: CurtainManager CurtainView",
            "Game/Deeds: DeedEffectManager",
            "Game/Achievements: AchievementsMonitor",
            "UI/Banners: BannerManager BannerView AchievementBannerView HeaderBannerView TutorialBannerView",
            "UI/Splash: SplashScreenViewModel SplashScreenView",
            "UI/Title: TitleViewModel TitleView",
            "UI/Title/title: UIScreenView TitleMainMenuView",
            "UI/Title/title.loadgame: UIScreenView TitleLoadGameMenuView",
            "UI/Title/title.settings: UIScreenView TitleSettingsMenuView",
            "UI/Title/title.settings/Settings: SettingsScreenView",
            "UI/Title/title.settings/Settings/General: SettingsGeneralView",
            "UI/Title/title.settings/Settings/Sound: SettingsSoundView",
            "UI/Title/title.settings/Settings/Display: SettingsDisplayView",
            "UI/Title/title.settings/Settings/Controls: SettingsControlsView",
            "UI/Title/title.settings/Settings/Accessibility: SettingsAccessibilityView",
            "UI/Title/title.settings/Settings/Extra: SettingsExtraView",
            "UI/Title/title.credits: UIScreenView TitleCreditsMenuView",
            "UI/Narrative: NarrativeViewModel NarrativeView NarrativeDeathView",
            "UI/Narrative/Card: CardView NodeView",
            "UI/Narrative/Footer: FooterView",
            "UI/Narrative/Header: NarrativeHeaderView",
            "UI/Narrative/Inputs: NarrativeInputs",
            "UI/Narrative/Tutorial: NarrativeInputsTutorial",
            "UI/Continue: ContinueInputs",
            "UI/EffectOverlay: EffectOverlayViewModel EffectOverlayView",
            "UI/InterReign: InterReignViewModel InterReignMainView InterReignSummaryView RunReview ObjectiveUnlocks",
            "UI/ObjectiveSelection: ObjectiveSelectionViewModel ObjectiveSelectionView",
            "UI/Orientation: OrientationViewModel OrientationView",
            "UI/SongMap: SongMapViewModel SongMapView",
            "UI/SongPuzzle: SongPuzzleViewModel SongPuzzleView",
            "UI/Ending: EndingViewModel EndingView",
            "UI/Compendium: CompendiumViewModel CompendiumView",
            "UI/Compendium/Header: CompendiumHeaderView",
            "UI/Compendium/compendium: UIScreenView",
            "UI/Compendium/compendium/Stats: CompendiumStatsView",
            "UI/Compendium/compendium/ActiveDeeds: CompendiumActiveDeedsView",
            "UI/Compendium/compendium/Settings: CompendiumSettingsView SettingsScreenView",
            "UI/Compendium/compendium/Settings/General: SettingsGeneralView",
            "UI/Compendium/compendium/Settings/Sound: SettingsSoundView",
            "UI/Compendium/compendium/Settings/Display: SettingsDisplayView",
            "UI/Compendium/compendium/Settings/Controls: SettingsControlsView",
            "UI/Compendium/compendium/Settings/Accessibility: SettingsAccessibilityView",
            "UI/Compendium/compendium/Settings/Extra: SettingsExtraView",
            "UI/Compendium/compendium.victories: UIScreenView CompendiumVictoriesView",
            "UI/Compendium/compendium.victory.details: UIScreenView CompendiumVictoryDetailsView",
            "UI/Compendium/compendium.deaths: UIScreenView CompendiumDeathsView",
            "UI/Compendium/compendium.death.details: UIScreenView CompendiumDeathDetailsView",
            "UI/Compendium/compendium.bearers: UIScreenView CompendiumPortraitView",
            "UI/Compendium/compendium.bearer.details: UIScreenView",
            "UI/Compendium/compendium.deeds: UIScreenView CompendiumDeedsListView",
            "UI/Compendium/compendium.deed.details: UIScreenView CompendiumDeedDetailsView",
            "UI/Compendium/compendium.credits: UIScreenView CompendiumCreditsView",
            "UI/ConfirmationDialog: ConfirmationDialogViewModel ConfirmationDialogView",
            // The combat tutorial sits on the board, so the board's hiding at a fight's end disables it and lifts its spawn blocks.
            "Combat/Board: UIShowable CombatView MinigameTutorialManager",
            "Combat/End: UIShowable CombatEndView",
            "Combat: MinigameManager CardManager CombatInputs MinigameCardsEventManager MinigameUpgradeManager SignSpawner",
            "Console: AppStateCommand BearersCommand CombatCommand CustomCommand DeathsCommand DeedEffectCommand EndingCommand GotoNodeCommand HeaderCommand SongPuzzleCommand VictoriesCommand",
            "Monitors: AchievementsDebugMonitor AppDebugMonitor BearersDebugMonitor CombatDebugMonitor CustomVariablesDebugMonitor DeedEffectDebugMonitor DeedsDebugMonitor GameModelDebugMonitor HeadersDebugMonitor LinksDebugMonitor NarrativeInputsDebugMonitor NodeInfoDebugMonitor NodeOutcomeDebugMonitor OnboardingDebugMonitor RegionDebugMonitor ReputationDebugMonitor SongPuzzlesDebugMonitor TimeDebugMonitor TintsDebugMonitor VictoriesDebugMonitor ViewModelDebugMonitor",
            "Monitors/Answers: NodeOutcomeDebugMonitor NodeOutcomeDebugMonitor",
            "App: AppManager",
        };

        static readonly Assembly[] Assemblies = { typeof(GameObject).Assembly, typeof(Fentafen.Reigns.Jalnenor.AppManager).Assembly };

        /// <summary>Creates the scene's objects inactive, hands them their content, then wakes them in order.</summary>
        public static void Build() => Build(Objects);

        static void Build(IEnumerable<string> objects)
        {
            Busy = () => false;
            var made = new Dictionary<string, GameObject>();
            var roots = new List<GameObject>();
            var components = new List<Component>();
            foreach (var entry in objects)
            {
                var parts = entry.Split(':');
                var go = Path(parts[0].Trim(), made, roots);
                foreach (var name in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    var component = go.AddComponent(Type(name));
                    HandContent(component);
                    components.Add(component);
                }
            }

            foreach (var component in components)
            {
                Link(component, components);
            }

            // The between-reigns onboarding: one step, its character and its captions.
            var interReign = made["UI/InterReign"].GetComponent<Fentafen.Reigns.Jalnenor.InterReignMainView>();
            var character = new GameObject("OnboardingCharacter");
            character.transform.SetParent(interReign.transform, false);
            Set(interReign, "m_OnboardingSteps", new List<Fentafen.Reigns.Jalnenor.InterReignMainView.OnboardingStepInfo>
            {
                new Fentafen.Reigns.Jalnenor.InterReignMainView.OnboardingStepInfo
                {
                    CharacterParent = character.transform,
                    CharacterImage = character.AddComponent<Unity.VectorGraphics.SVGImage>(),
                    Captions = new List<string> { "onboarding_caption_1", "onboarding_caption_2" },
                    ShowCrowd = true,
                },
            });

            // The node outcome monitors of the card's two answers, beside the one of its load outcomes.
            foreach (var (monitor, outcome) in made["Monitors/Answers"].GetComponents<Fentafen.Reigns.Jalnenor.NodeOutcomeDebugMonitor>().Zip(new[] { "Yes", "No" }))
            {
                var field = monitor.GetType().GetField("m_Outcome", BindingFlags.Instance | BindingFlags.NonPublic);
                field.SetValue(monitor, Enum.Parse(field.FieldType, outcome));
            }

            // The deed frames' art, one blank sprite for each frame.
            Set(made["Game/Deeds"].GetComponent<Fentafen.Reigns.Jalnenor.DeedEffectManager>(), "m_FrameSprites",
                Enum.GetValues(typeof(ObjectiveFrame)).Cast<object>().Select(_ => Resources.Load<Sprite>("Frame")).ToList());

            // The banners' art, one blank sprite for each kind of banner.
            Set(made["UI/Banners"].GetComponent<Fentafen.Reigns.Jalnenor.AchievementBannerView>(), "m_BannerImages",
                Enum.GetValues(typeof(Fentafen.Reigns.Jalnenor.BannerManager.BannerType)).Cast<object>().Select(_ => Resources.Load<Sprite>("Frame")).ToList());

            // The run review card's three unlock lines (characters, victories, deaths).
            var reviewCard = (Component)Get(made["UI/InterReign"].GetComponent<Fentafen.Reigns.Jalnenor.RunReview>(), "m_RunReviewCardPrefab");
            Set(reviewCard, "m_UnlocksTMP", Enumerable.Range(1, 3).Select(i =>
            {
                var line = new GameObject($"Unlock{i}");
                line.transform.SetParent(reviewCard.transform, false);
                return line.AddComponent<TMPro.TextMeshProUGUI>();
            }).ToList());

            // The run review deed card's three rating stars, and one sound for each star as it unpacks.
            var reviewDeed = (Component)Get(reviewCard, "m_ObjectiveCardView");
            Set(reviewDeed, "m_RatingStars", Enumerable.Range(1, 3).Select(i =>
            {
                var star = new GameObject($"Star{i}");
                star.transform.SetParent(reviewDeed.transform, false);
                return star.AddComponent<Unity.VectorGraphics.SVGImage>();
            }).ToList());
            Set(made["UI/InterReign"].GetComponent<Fentafen.Reigns.Jalnenor.RunReview>(), "m_StarsSFX",
                Enumerable.Range(1, 3).Select(_ => ScriptableObject.CreateInstance<Scaffold.Audio.SoundEffect>()).ToList());

            // The footer's three deed cards, and the places they move to when one, two or three deeds are active.
            var footer = made["UI/Narrative/Footer"].GetComponent<Fentafen.Reigns.Jalnenor.FooterView>();
            Set(footer, "selectedDeeds", Enumerable.Range(1, 3).Select(i => Child<Fentafen.Reigns.Jalnenor.ObjectiveCardView>(footer, $"FooterDeed{i}")).ToList());
            foreach (var (field, count) in new[] { ("OneDeedTarget", 1), ("TwoDeedsTargets", 2), ("ThreeDeedsTargets", 3) })
            {
                Set(footer, field, Enumerable.Range(1, count).Select(i => Child<Transform>(footer, $"{field}{i}")).ToList());
            }

            // The narrative header: its button, its tooltip holding the tooltip's text, and under it the four header gauges (each
            // its own button, the number of a change on its numeric panel), the places the tooltip's indicator moves to.
            var header = made["UI/Narrative/Header"].GetComponent<Fentafen.Reigns.Jalnenor.NarrativeHeaderView>();
            ((Component)Get(header, "m_TooltipText")).transform.SetParent(((Component)Get(header, "m_Tooltip")).transform, false);
            Set(header, "m_HeaderIndicatorParents", new[] { HeaderType.human, HeaderType.nonhuman, HeaderType.sorcerer, HeaderType.monster }.Select(type =>
            {
                var gauge = Child<Fentafen.Reigns.Jalnenor.HeaderValueView>(header, $"Header: {type}");
                Set(gauge, "m_HeaderType", type);
                Set(gauge, "m_Button", gauge.gameObject.AddComponent<Scaffold.UI.UIComponent>());
                ((Component)Get(gauge, "m_DecisionValue")).transform.SetParent(((Component)Get(gauge, "m_NumericalRect")).transform, false);
                return gauge.transform;
            }).ToList());

            // The compendium's active deeds page: three deed cards, each its own toggle in one group, the places they take
            // for one, two or three deeds, and the chosen deed's texts on its details panel.
            var activeDeeds = made["UI/Compendium/compendium/ActiveDeeds"].GetComponent<Fentafen.Reigns.Jalnenor.CompendiumActiveDeedsView>();
            var deedGroup = activeDeeds.gameObject.AddComponent<Scaffold.UI.UIToggleGroup>();
            Set(activeDeeds, "m_DeedViews", Enumerable.Range(1, 3).Select(i =>
            {
                var view = Child<Fentafen.Reigns.Jalnenor.ActiveDeedView>(activeDeeds, $"ActiveDeed{i}");
                var button = view.gameObject.AddComponent<Scaffold.UI.UIComponent>();
                Set(view, "m_UIComponent", button);
                button.Toggleable.Group = deedGroup;
                view.gameObject.AddComponent<Scaffold.UI.UIClickable>();
                return view;
            }).ToList());
            foreach (var (field, count) in new[] { ("m_OneDeedLayout", 1), ("m_TwoDeedLayout", 2), ("m_ThreeDeedLayout", 3) })
            {
                Set(activeDeeds, field, Enumerable.Range(1, count).Select(i => Child<Transform>(activeDeeds, $"{field}{i}")).ToList());
            }
            PutOn(activeDeeds, "m_DetailsPanel", "m_TitleLabel", "m_EffectLabel", "m_ObjectiveLabel");

            // The deed selection's three cards, and the places they are dealt to.
            var selectionView = made["UI/ObjectiveSelection"].GetComponent<Fentafen.Reigns.Jalnenor.ObjectiveSelectionView>();
            Set(selectionView, "m_ObjectiveViews", Enumerable.Range(1, 3).Select(i =>
            {
                var card = new GameObject($"DeedCard{i}");
                card.transform.SetParent(selectionView.transform, false);
                var view = card.AddComponent<Fentafen.Reigns.Jalnenor.RerollableObjectiveView>();
                Set(view, "_selectButton", card.AddComponent<Scaffold.UI.UIComponent>());
                return view;
            }).ToList());
            foreach (var (field, count) in new[] { ("m_OneDeedTargets", 1), ("m_TwoDeedTargets", 2), ("m_ThreeDeedTargets", 3) })
            {
                Set(selectionView, field, Enumerable.Range(1, count).Select(i =>
                {
                    var spot = new GameObject($"{field}{i}");
                    spot.transform.SetParent(selectionView.transform, false);
                    return spot.transform;
                }).ToList());
            }

            // The confirmation dialog has a modal screen of its own, holding its title, item template and cancel button.
            var dialog = made["UI/ConfirmationDialog"].GetComponent<Fentafen.Reigns.Jalnenor.ConfirmationDialogView>();
            var modal = new GameObject("confirmation");
            modal.transform.SetParent(dialog.transform, false);
            Set(dialog, "m_Modal", modal.AddComponent<Scaffold.UIScreens.UIScreenView>());
            foreach (var field in new[] { "m_Title", "m_ItemTemplate", "m_CancelButton" })
            {
                ((Component)Get(dialog, field)).transform.SetParent(modal.transform, false);
            }
            // Its items' labels are localisation keys.
            ((Component)Get(dialog, "m_ItemTemplate")).gameObject.AddComponent<Fentafen.Reigns.Jalnenor.RosettaPebbleTextView>();

            // One continue prompt, shared by the between-reigns views.
            var nubbin = Get(interReign, "m_ContinueNubbin");
            Set(made["UI/InterReign"].GetComponent<Fentafen.Reigns.Jalnenor.InterReignSummaryView>(), "m_ContinueNubbin", nubbin);
            Set(made["UI/InterReign"].GetComponent<Fentafen.Reigns.Jalnenor.RunReview>(), "m_ContinueNubbin", nubbin);
            Set(made["UI/InterReign"].GetComponent<Fentafen.Reigns.Jalnenor.ObjectiveUnlocks>(), "m_ContinueNubbin", nubbin);

            // The load game screen's three save slots: the slot is its own button (the game names it "SlotButton: <id>"),
            // with a delete button, an empty slot label, and the level, reputation and time labels on its details panel;
            // the buttons call the slot's handlers, as the scene's event bindings do.
            var loadGame = made["UI/Title/title.loadgame"].GetComponent<Fentafen.Reigns.Jalnenor.TitleLoadGameMenuView>();
            Set(loadGame, "m_SlotButtons", Enumerable.Range(0, 3).Select(i =>
            {
                var slot = new GameObject($"Slot{i}");
                slot.transform.SetParent(loadGame.transform, false);
                var view = slot.AddComponent<Fentafen.Reigns.Jalnenor.SaveSlotView>();
                var button = slot.AddComponent<Scaffold.UI.UIComponent>();
                Set(view, "m_SlotButton", button);
                button.Clicked.AddListener(Handler(view, "SlotButton_Clicked"));
                var delete = (Scaffold.UI.UIComponent)Get(view, "m_DeleteButton");
                delete.name = $"DeleteButton: {i}";
                delete.Clicked.AddListener(Handler(view, "DeleteButton_Clicked"));
                PutOn(view, "m_DetailsPanel", "m_LevelLabel", "m_HighScoreLabel", "m_TimestampLabel");
                ((GameObject)Get(view, "m_EmptyPanel")).AddComponent<RosettaPebbleComponent>().locKey = "saveslots_empty";
                return view;
            }).ToArray());

            // The title's buttons carry their labels.
            var mainMenu = made["UI/Title/title"].GetComponent<Fentafen.Reigns.Jalnenor.TitleMainMenuView>();
            foreach (var (field, key) in new[] { ("m_NewGameButton", "mainmenu_newgame"), ("m_ContinueButton", "mainmenu_continue"), ("m_LoadGameButton", "mainmenu_loadgame"), ("m_SettingsButton", "mainmenu_settings"), ("m_QuitButton", "mainmenu_quit") })
            {
                ((Component)Get(mainMenu, field)).gameObject.AddComponent<RosettaPebbleComponent>().locKey = key;
            }

            // The compendium: its three tabs' pages, the stats page's buttons (each its own button, its count in its
            // label) and three high score rows, and list entries that are their own buttons (a death's and a deed's texts on its revealed panel).
            Set(made["UI/Compendium/Header"].GetComponent<Fentafen.Reigns.Jalnenor.CompendiumHeaderView>(), "m_Panels",
                new[] { "Stats", "ActiveDeeds", "Settings" }.Select(page => made["UI/Compendium/compendium/" + page]).ToArray());
            var stats = made["UI/Compendium/compendium/Stats"].GetComponent<Fentafen.Reigns.Jalnenor.CompendiumStatsView>();
            foreach (var page in new[] { "Victories", "Bearers", "Deaths", "Deeds" })
            {
                var button = (Component)Get(stats, $"m_{page}Button");
                Set(button, "m_Button", button.gameObject.AddComponent<Scaffold.UI.UIComponent>());
                ((RosettaPebbleComponent)Get(button, "m_SubtitleLoc")).locKey = "compendium_" + page.ToLowerInvariant();
            }
            Set(stats, "m_HighScoreElements", Enumerable.Range(1, 3).Select(i =>
            {
                var row = new GameObject($"HighScore{i}");
                row.transform.SetParent(stats.transform, false);
                return row.AddComponent<Fentafen.Reigns.Jalnenor.HighScoreElementView>();
            }).ToArray());
            var deeds = made["UI/Compendium/compendium.deeds"].GetComponent<Fentafen.Reigns.Jalnenor.CompendiumDeedsListView>();
            foreach (var list in new Component[] { made["UI/Compendium/compendium.deaths"].GetComponent<Fentafen.Reigns.Jalnenor.CompendiumDeathsView>(), made["UI/Compendium/compendium.bearers"].GetComponent<Fentafen.Reigns.Jalnenor.CompendiumPortraitView>(), deeds })
            {
                var item = (Component)Get(list, "m_ItemTemplate");
                Set(item, "m_UIComponent", item.gameObject.AddComponent<Scaffold.UI.UIComponent>());
            }
            PutOn((Component)Get(made["UI/Compendium/compendium.deaths"].GetComponent<Fentafen.Reigns.Jalnenor.CompendiumDeathsView>(), "m_ItemTemplate"),
                "m_RevealedPanel", "m_NameLabel", "m_SummaryLabel", "m_DescriptionLabel");
            PutOn((Component)Get(deeds, "m_ItemTemplate"), "m_RevealedPanel", "m_NameLabel", "m_ObjectiveLabel", "m_EffectLabel", "m_LyricsLabel");

            // The settings panels, in the title and in the compendium: their controls are bound to their console variables.
            foreach (var settings in new[] { "UI/Title/title.settings/Settings/", "UI/Compendium/compendium/Settings/" })
            {
                var sound = made[settings + "Sound"].GetComponent<Fentafen.Reigns.Jalnenor.SettingsSoundView>();
                var accessibility = made[settings + "Accessibility"].GetComponent<Fentafen.Reigns.Jalnenor.SettingsAccessibilityView>();
                foreach (var (view, field, cvar) in new[] { ((Component)made[settings + "General"].GetComponent<Fentafen.Reigns.Jalnenor.SettingsGeneralView>(), "m_Language", "language"),
                    (accessibility, "m_CombatSpeedSlider", "combat_speed"), (accessibility, "m_CombatSkipToggle", "combat_skip") }
                    .Concat(new[] { "Master", "Music", "Sfx", "Ambient", "Voice", "UI" }.Select(c => ((Component)sound, $"m_{c}VolumeSlider", "volume_" + c.ToLowerInvariant()))))
                {
                    ((Scaffold.UI.CVarControls.UICVarControl)Get(view, field)).CVarName = cvar;
                }
            }

            // The credits screens, in the title and in the compendium, hold the credits view: it lists the credits data's
            // lines in its holder, as tall as those lines, which its scroller moves.
            foreach (var screen in new[] { "UI/Title/title.credits", "UI/Compendium/compendium.credits" })
            {
                var credits = made[screen].AddComponent<Fentafen.Reigns.Jalnenor.SettingsCreditsScreenView>();
                HandContent(credits);
                var holder = (RectTransform)Get(credits, "m_CreditsHolder");
                Set((Component)Get(credits, "m_Scroller"), "m_Content", holder);
                var data = (CreditsData)Get(credits, "m_CreditsData");
                holder.sizeDelta = new Vector2(holder.sizeDelta.x, 40f * Enumerable.Range(0, data.NumItems).Sum(i => data.TryGetCredit(i, out _, out var names) ? 1 + names.Length : 0));
            }

            // The achievements service knows every achievement the monitor can complete.
            var achievements = made["Game/Achievements"].GetComponent<Fentafen.Reigns.Jalnenor.AchievementsMonitor>();
            Set(made["Framework"].GetComponent<Scaffold.Achievements.AchievementsManager>(), "m_Achievements", Fields(achievements)
                .Where(f => f.FieldType == typeof(Scaffold.Achievements.Achievement)).Select(f => (Scaffold.Achievements.Achievement)f.GetValue(achievements)).ToList());

            // The song map's one node, the tourney, a button of its own; the song puzzle's lute header has one string,
            // and its carousel's cards are buttons of their own.
            var songMap = made["UI/SongMap"].GetComponent<Fentafen.Reigns.Jalnenor.SongMapView>();
            var mapNode = new GameObject("TourneyNode").AddComponent<Fentafen.Reigns.Jalnenor.SongMapNodeView>();
            mapNode.transform.SetParent(songMap.transform, false);
            (mapNode.puzzleType, mapNode.locKey, mapNode.contentParent) = (SongPuzzleType.tourney, "map_node_tourney", mapNode.transform);
            Set(mapNode, "m_UIComponent", mapNode.gameObject.AddComponent<Scaffold.UI.UIComponent>());
            mapNode.gameObject.AddComponent<Scaffold.UI.UIClickable>();
            Set(songMap, "m_MapNodes", new List<Fentafen.Reigns.Jalnenor.SongMapNodeView> { mapNode });
            var puzzleView = made["UI/SongPuzzle"].GetComponent<Fentafen.Reigns.Jalnenor.SongPuzzleView>();
            var lute = (Component)Get(puzzleView, "m_LuteHeader");
            var luteString = new GameObject("String");
            luteString.transform.SetParent(lute.transform, false);
            Set(lute, "m_Strings", new List<UnityEngine.UI.Image> { luteString.AddComponent<UnityEngine.UI.Image>() });
            foreach (var field in new[] { "m_DeedsCarouselItemPrefab", "m_DeathsCarouselItemPrefab" })
            {
                var item = (Component)Get(puzzleView, field);
                Set(item, "m_UIComponent", item.gameObject.AddComponent<Scaffold.UI.UIComponent>());
                item.gameObject.AddComponent<Scaffold.UI.UIClickable>();
            }

            // A localised label's object carries the text it fills.
            foreach (var label in roots.SelectMany(root => root.GetComponentsInChildren<RosettaPebbleComponent>(true)))
            {
                if (label.GetComponent<TMPro.TextMeshProUGUI>() == null)
                {
                    label.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
                }
            }

            // The combat board: five columns of five cells, a footer cell under each, a hundred units apart (what flies down a
            // column passes the hero only in his own), and the end screen's two labels.
            var board = made["Combat/Board"].GetComponent<Fentafen.Reigns.Jalnenor.Combat.CombatView>();
            var columns = Enumerable.Range(0, 5).Select(i => At(Child<Fentafen.Reigns.Jalnenor.Combat.Column>(board, $"Column{i}"), 100 * i, 0)).ToList();
            foreach (var column in columns)
            {
                int i = columns.IndexOf(column);
                Set(column, "m_Index", i);
                Set(column, "m_PreviousColumn", columns.ElementAtOrDefault(i - 1));
                Set(column, "m_NextColumn", columns.ElementAtOrDefault(i + 1));
                Set(column, "m_Cells", Enumerable.Range(0, 5).Select(r => At(Child<Fentafen.Reigns.Jalnenor.Combat.Cell>(column, $"Cell{r}"), 0, -100 * r)).ToList());
            }
            Set(board, "m_Columns", columns);
            Set(board, "m_FooterCells", columns.Select(c => At(Child<Transform>(board, "Footer"), c.transform.localPosition.x, -500)).ToList());
            var end = made["Combat/End"].GetComponent<Fentafen.Reigns.Jalnenor.Combat.CombatEndView>();
            ((GameObject)Get(end, "m_VictoryLabel")).AddComponent<TMPro.TextMeshProUGUI>().text = "Victory";
            ((GameObject)Get(end, "m_DefeatLabel")).AddComponent<TMPro.TextMeshProUGUI>().text = "Defeat";

            made["Main Camera"].tag = "MainCamera";
            foreach (var root in roots)
            {
                root.SetActive(true);
            }
        }

        /// <summary>Destroys every object of the scene, as leaving it would.</summary>
        public static void Unload()
        {
            // The last made goes first, so the services outlive the views that let go of them.
            foreach (var go in HeadlessHost.AllGameObjects.Where(g => g != null && g.transform.parent == null).Reverse())
            {
                UnityEngine.Object.DestroyImmediate(go);
            }
        }

        /// <summary>True while a scene that plays itself still has work to do; the start runs it until then.</summary>
        public static Func<bool> Busy = () => false;

        /// <summary>The game's scene with the automated play-tester in it, as its test scene holds it: it plays a set
        /// number of reigns, taking the answers the directive files name, and is done when it has written its report.</summary>
        public static void BuildAutomatedTest(IEnumerable<string> directiveFiles)
        {
            Build();
            // The splash plays for longer than the play-tester waits before it reboots the game, as the logos' animation does.
            var splash = HeadlessHost.AllGameObjects.Select(g => g.GetComponent<Fentafen.Reigns.Jalnenor.SplashScreenView>()).First(v => v != null);
            Set((Component)Get(splash, "m_Animation"), "m_Duration", 3f);
            var go = new GameObject("AutomatedTesting");
            go.SetActive(false);
            var automation = go.AddComponent<Fentafen.Reigns.Jalnenor.Automation.AutomatedTesting>();
            Set(automation, "m_UntilDeathCount", 3);
            // A directive file that is not there is named and left out; the run goes on with the others.
            var missing = directiveFiles.Where(file => !System.IO.File.Exists(file)).ToList();
            missing.ForEach(file => Console.WriteLine($"? no directive file {file}"));
            Set(automation, "m_RawDirectives", directiveFiles.Except(missing).Select(file =>
                new TextAsset(System.IO.File.ReadAllText(file)) { name = System.IO.Path.GetFileNameWithoutExtension(file) }).ToList());
            go.SetActive(true);
            Busy = () => !System.IO.Directory.Exists((string)Get(automation, "m_FolderName") ?? "");
        }

        /// <summary>The localisation screenshot sandbox: the game's scene with the sandbox's app manager and narrative view
        /// model in place of the game's; it walks every language and node, captures each, then quits.</summary>
        public static void BuildScreenshotSandbox()
        {
            Build(Objects.Select(entry => entry.StartsWith("App:") ? "App: ScreenshotSandboxAppManager"
                : entry.StartsWith("UI/Narrative:") ? "UI/Narrative: NarrativeViewModelStub" : entry));
            // It quits when it is done; an exception ends its walk early.
            bool broken = false;
            Application.logMessageReceived += (message, stackTrace, type) => broken |= type == LogType.Exception;
            Busy = () => !broken && !HeadlessHost.QuitRequested;
        }

        /// <summary>The combat sandbox: the game's scene run by the sandbox's app manager; it plays one fight, and quits when
        /// the player continues from the fight's end.</summary>
        public static void BuildCombatSandbox()
        {
            Build(Objects.Select(entry => entry.StartsWith("App:") ? "App: CombatSandboxAppManager" : entry));
            Busy = () => Scaffold.Services.Get<Fentafen.Reigns.Jalnenor.Combat.MinigameManager>().State != Fentafen.Reigns.Jalnenor.Combat.MinigameManager.CombatStates.End;
        }

        // A component's click handler, as a scene's event binding names it.
        static UnityEngine.Events.UnityAction<Scaffold.UI.UIClickable> Handler(Component component, string method) =>
            (UnityEngine.Events.UnityAction<Scaffold.UI.UIClickable>)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction<Scaffold.UI.UIClickable>), component, method);

        static T Child<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        static T At<T>(T component, float x, float y) where T : Component
        {
            component.transform.localPosition = new Vector3(x, y, 0);
            return component;
        }

        // The objects of the component's named fields go under its panel (a GameObject field), as the scene nests them.
        static void PutOn(Component component, string panel, params string[] fields)
        {
            foreach (var field in fields)
            {
                ((Component)Get(component, field)).transform.SetParent(((GameObject)Get(component, panel)).transform, false);
            }
        }

        static object Get(Component component, string field) =>
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(component);

        static void Set(Component component, string field, object value) =>
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(component, value);

        static GameObject Path(string path, Dictionary<string, GameObject> made, List<GameObject> roots)
        {
            if (made.TryGetValue(path, out var go))
            {
                return go;
            }

            int slash = path.LastIndexOf('/');
            go = new GameObject(path.Substring(slash + 1));
            if (slash < 0)
            {
                go.SetActive(false);
                roots.Add(go);
            }
            else
            {
                go.transform.SetParent(Path(path.Substring(0, slash), made, roots).transform, false);
            }

            made[path] = go;
            return go;
        }

        static readonly Dictionary<string, Type> ComponentTypes = Assemblies.SelectMany(a => a.GetTypes())
            .Where(t => typeof(Component).IsAssignableFrom(t)).GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());

        static Type Type(string name) =>
            ComponentTypes.TryGetValue(name, out var type) ? type : throw new ArgumentException($"No component named {name}");

        // The fields a component declares, its base classes' included, down to the engine's behaviour.
        static IEnumerable<FieldInfo> Fields(Component component)
        {
            for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    yield return field;
                }
            }
        }

        // A field of a component type that the scene holds refers to the scene's one, not to a blank stand-in of its own.
        static void Link(Component component, List<Component> scene)
        {
            foreach (var field in Fields(component).Where(f => typeof(Component).IsAssignableFrom(f.FieldType)))
            {
                var real = scene.FirstOrDefault(c => c.GetType() == field.FieldType && c != component);
                if (real != null && !scene.Contains(field.GetValue(component) as Component))
                {
                    field.SetValue(component, real);
                }
            }
        }

        // A content asset goes to the field named like it (Resources/AllBearersMet.json to m_AllBearersMet), else to every
        // field of its type (Resources/NodeData.json); each input reference is named after its field (m_ConfirmAction
        // reads the action "Confirm").
        static void HandContent(Component component)
        {
            foreach (var field in Fields(component))
            {
                if (typeof(ScriptableObject).IsAssignableFrom(field.FieldType))
                {
                    var asset = Resources.Load(field.Name.Replace("m_", ""), field.FieldType) ?? Resources.Load(field.FieldType.Name, field.FieldType);
                    if (asset != null)
                    {
                        field.SetValue(component, asset);
                    }
                }
                else if (field.FieldType.IsArray && typeof(ScriptableObject).IsAssignableFrom(field.FieldType.GetElementType()))
                {
                    var asset = Resources.Load(field.FieldType.GetElementType().Name, field.FieldType.GetElementType());
                    if (asset != null)
                    {
                        var one = Array.CreateInstance(field.FieldType.GetElementType(), 1);
                        one.SetValue(asset, 0);
                        field.SetValue(component, one);
                    }
                }
                else if (field.FieldType == typeof(InputActionRef))
                {
                    var name = field.Name.Replace("m_", "").Replace("Action", "");
                    field.SetValue(component, new InputActionRef(name));
                }
            }
        }
    }
}
