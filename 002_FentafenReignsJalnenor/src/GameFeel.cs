/*
 * Gathers every game-feel parameter group into one ScriptableObject asset that designers create
 * from the Assets menu and edit in the Inspector. Each group is a private serialized field,
 * created with new so that a freshly made asset starts with every group's defaults. Each group is
 * exposed through a get-only property. Callers reach a value by going from the asset's property to
 * the group and then to a field; DesignerVarsComponent is one holder of a GameFeel reference.
 */
using UnityEngine;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor {
    /// <summary>
    /// Adds Reigns/Designer Variables/GameFeel under Assets &gt; Create and names new assets
    /// GameFeel by default.
    /// </summary>
    [CreateAssetMenu(menuName = "Reigns/Designer Variables/GameFeel", fileName = "GameFeel")]
    public class GameFeel : Scaffold.Designer.DesignerVariables
    {
        /// <summary>
        /// Category and Title override string members of Scaffold.Designer.DesignerVariables and
        /// return fixed text.
        /// </summary>
        public override string Category => "Game Feel";
        public override string Title => "Parameters";
        
        /// <summary>
        /// The initializer seeds new assets; Unity serializes [Serializable] class fields inline,
        /// so the values saved in the asset replace these defaults when it loads.
        /// </summary>
        [SerializeField] private CardViewParameters cardView = 
        new CardViewParameters();
        /// <summary>
        /// Each property returns the stored group object itself, so code that writes to its fields
        /// changes the values every other reader of this asset sees; only reassigning the group is
        /// blocked.
        /// </summary>
        public CardViewParameters CardView => cardView;

        [SerializeField] private CompendiumViewParameters compendiumView = new CompendiumViewParameters();
        public CompendiumViewParameters CompendiumView => compendiumView;

        [SerializeField] private AchievementBannerParameters achievementBanner = 
            new AchievementBannerParameters();
        public AchievementBannerParameters AchievementBanner => achievementBanner;
        
        [SerializeField] private TutorialBannerParameters tutorialBanner = new TutorialBannerParameters();
        public TutorialBannerParameters TutorialBanner => tutorialBanner;

        [SerializeField] private FooterDeedParameters footerDeeds = 
            new FooterDeedParameters();
        public FooterDeedParameters FooterDeeds => footerDeeds;
        
        [SerializeField] private FooterDeedIntroParameters footerDeedIntro = 
            new FooterDeedIntroParameters();
        /// <summary>
        /// The properties FooterIntro, FooterFlip and FooterHighlight are named differently from
        /// their fields. Saved data is keyed by the field name, so renaming a field without
        /// FormerlySerializedAs drops its stored values.
        /// </summary>
        public FooterDeedIntroParameters FooterIntro => footerDeedIntro;

        [SerializeField] private FooterDeedFlipParameters footerDeedFlip = 
            new FooterDeedFlipParameters();
        public FooterDeedFlipParameters FooterFlip => footerDeedFlip;

        [SerializeField] private FooterDeedHighlightParameters footerDeedHighlight = 
            new FooterDeedHighlightParameters();
        public FooterDeedHighlightParameters FooterHighlight => footerDeedHighlight;
        
        [SerializeField] private FooterDeedScoreParameters footerDeedScore = 
            new FooterDeedScoreParameters();
        public FooterDeedScoreParameters FooterDeedScore => footerDeedScore;

        [SerializeField] private CarouselParameters carousel = 
            new CarouselParameters();
        public CarouselParameters Carousel => carousel;

        [SerializeField] private StarVFXParameters starVFX = 
            new StarVFXParameters();
        public StarVFXParameters StarVFX => starVFX;

        [SerializeField] private SongPuzzleParameters songPuzzle = 
            new SongPuzzleParameters();
        public SongPuzzleParameters SongPuzzle => songPuzzle;

        [SerializeField] private SongMapParameters songMap = 
            new SongMapParameters();
        public SongMapParameters SongMap => songMap;

        [SerializeField] private DeedSelectionParameters deedSelection = 
            new DeedSelectionParameters();
        public DeedSelectionParameters DeedSelection => deedSelection;

        [SerializeField] private EndingParameters ending = 
            new EndingParameters();
        public EndingParameters Ending => ending;
        /// <summary>
        /// Combat is a group here as well, so the Header, Min and Range attributes from
        /// CombatParameters appear nested inside this asset's Inspector.
        /// </summary>
        [SerializeField] private CombatParameters combat =
            new CombatParameters();
        public CombatParameters Combat => combat;
        
        [SerializeField] private RunReviewParameters runReview = 
            new RunReviewParameters();
        public RunReviewParameters RunReview => runReview;

        [SerializeField] private OnboardingCutsceneParameters onboardingCutscene =
            new OnboardingCutsceneParameters();
        public OnboardingCutsceneParameters OnboardingCutscene => onboardingCutscene;

        [SerializeField] private DeedUnlocksParameters deedUnlocks =
            new DeedUnlocksParameters();
        public DeedUnlocksParameters DeedUnlocks => deedUnlocks;
        
        [SerializeField] private DeathSequenceParameters deathSequence =
            new DeathSequenceParameters();
        public DeathSequenceParameters DeathSequence => deathSequence;

        [SerializeField] private SwiftFootedParameters swiftFooted =
            new SwiftFootedParameters();
        public SwiftFootedParameters SwiftFooted => swiftFooted;

        [SerializeField] private CurtainParameters curtain =
            new CurtainParameters();
        public CurtainParameters Curtain => curtain;

        [SerializeField] private VFXParameters vfx =
            new VFXParameters();
        public VFXParameters VFX => vfx;

        [SerializeField] private PunchAndJudyParameters punchAndJudy = 
            new PunchAndJudyParameters();
        public PunchAndJudyParameters PunchAndJudy => punchAndJudy;

        [SerializeField] private DeedFeedbackParameters deedFeedback =
            new DeedFeedbackParameters();
        public DeedFeedbackParameters DeedFeedback => deedFeedback;
    }
}
