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
            "UI/Title/title.credits: UIScreenView TitleCreditsMenuView",
            "UI/Narrative: NarrativeViewModel NarrativeView NarrativeDeathView NarrativeHeaderView",
            "UI/Narrative/Card: CardView NodeView",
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
            "UI/ConfirmationDialog: ConfirmationDialogViewModel ConfirmationDialogView",
            "Combat: MinigameManager CardManager CombatView CombatEndView CombatInputs MinigameCardsEventManager MinigameTutorialManager MinigameUpgradeManager SignSpawner",
            "Console: AppStateCommand BearersCommand CombatCommand CustomCommand DeathsCommand DeedEffectCommand EndingCommand GotoNodeCommand HeaderCommand SongPuzzleCommand VictoriesCommand",
            "Monitors: AchievementsDebugMonitor AppDebugMonitor BearersDebugMonitor CombatDebugMonitor CustomVariablesDebugMonitor DeedEffectDebugMonitor DeedsDebugMonitor GameModelDebugMonitor HeadersDebugMonitor LinksDebugMonitor NarrativeInputsDebugMonitor NodeInfoDebugMonitor NodeOutcomeDebugMonitor OnboardingDebugMonitor RegionDebugMonitor ReputationDebugMonitor SongPuzzlesDebugMonitor TimeDebugMonitor TintsDebugMonitor VictoriesDebugMonitor ViewModelDebugMonitor",
            "App: AppManager",
        };

        static readonly Assembly[] Assemblies = { typeof(GameObject).Assembly, typeof(Fentafen.Reigns.Jalnenor.AppManager).Assembly };

        /// <summary>Creates the scene's objects inactive, hands them their content, then wakes them in order.</summary>
        public static void Build()
        {
            var made = new Dictionary<string, GameObject>();
            var roots = new List<GameObject>();
            var components = new List<Component>();
            foreach (var entry in Objects)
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

            // One continue prompt, shared by the between-reigns views.
            var nubbin = Get(interReign, "m_ContinueNubbin");
            Set(made["UI/InterReign"].GetComponent<Fentafen.Reigns.Jalnenor.InterReignSummaryView>(), "m_ContinueNubbin", nubbin);
            Set(made["UI/InterReign"].GetComponent<Fentafen.Reigns.Jalnenor.RunReview>(), "m_ContinueNubbin", nubbin);
            Set(made["UI/InterReign"].GetComponent<Fentafen.Reigns.Jalnenor.ObjectiveUnlocks>(), "m_ContinueNubbin", nubbin);

            // A localised label's object carries the text it fills.
            foreach (var label in roots.SelectMany(root => root.GetComponentsInChildren<RosettaPebbleComponent>(true)))
            {
                if (label.GetComponent<TMPro.TextMeshProUGUI>() == null)
                {
                    label.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
                }
            }

            made["Main Camera"].tag = "MainCamera";
            foreach (var root in roots)
            {
                root.SetActive(true);
            }
        }

        /// <summary>Destroys every object of the scene, as leaving it would.</summary>
        public static void Unload()
        {
            foreach (var go in HeadlessHost.AllGameObjects.Where(g => g != null && g.transform.parent == null))
            {
                UnityEngine.Object.DestroyImmediate(go);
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

        static Type Type(string name) =>
            Assemblies.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t))
            ?? throw new ArgumentException($"No component named {name}");

        // A field of a component type that the scene holds refers to the scene's one, not to a blank stand-in of its own.
        static void Link(Component component, List<Component> scene)
        {
            for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var held = field.GetValue(component) as Component;
                    var real = scene.FirstOrDefault(c => c.GetType() == field.FieldType && c != component);
                    if (typeof(Component).IsAssignableFrom(field.FieldType) && real != null && !scene.Contains(held))
                    {
                        field.SetValue(component, real);
                    }
                }
            }
        }

        // A content asset goes to the field named like it (Resources/AllBearersMet.json to m_AllBearersMet), else to every
        // field of its type (Resources/NodeData.json); each input reference is named after its field (m_ConfirmAction
        // reads the action "Confirm").
        static void HandContent(Component component)
        {
            for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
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
}
