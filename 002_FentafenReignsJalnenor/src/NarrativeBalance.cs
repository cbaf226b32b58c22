using Scaffold;
using Scaffold.Designer;
using Scaffold.SaveSlots;
using UnityEngine;
using UnityEngine.Serialization;

namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// Designer-tuned narrative numbers; the public properties are read-only views over the
    /// serialized fields so runtime code cannot change the asset.
    /// </summary>
    [CreateAssetMenu(menuName = "Reigns/Designer Variables/Narrative Balance", fileName = "NarrativeBalance")]
    public class NarrativeBalance : DesignerVariables
    {
        public override string Category => "Narrative";
        public override string Title => "Narrative Balance";
    
        public int[] BalanceValues => balanceValues;
        public int ReputationPerLevel => reputationPerLevel;
        public int ReputationPerSummary => reputationPerSummary;
        public int ReputationPerDeedComplete => reputationPerDeedComplete;
        public int LongestRunBonus => longestRunBonus;
        public int LevelGainThresholdMedium => levelGainThresholdMedium;
        public int LevelGainThresholdHigh => levelGainThresholdHigh;
        public int LevelGainThresholdVeryHigh => levelGainThresholdVeryHigh;
        public int BronzeFrameRepValue => bronzeFrameRepValue;
        public int SilverFrameRepValue => silverFrameRepValue;
        public int GoldFrameRepValue => goldFrameRepValue;
        public int DimeritiumFrameRepValue => dimeritiumFrameRepValue;
        public int RunReviewAudienceLow => runReviewAudienceLow;
        public int RunReviewAudienceMedium => runReviewAudienceMedium;
        public int RunReviewAudienceHigh => runReviewAudienceHigh;
        public int ThemeCardXPPerPoint => themeCardXPPerPoint;
        public int NewCharacterXP => newCharacterXP;
        public int NewVictoryXP => newVictoryXP;
        public int HeaderValueHighThreshold => headerValueHighThreshold;
        public int HeaderValueLowThreshold  => headerValueLowThreshold;
        /// <summary>
        /// The safety-net thresholds sit alongside the header thresholds; keep them ordered
        /// consistently with HeaderValueHigh/LowThreshold when tuning.
        /// </summary>
        public int SafetyNetUpperThreshold  => safetyNetUpperThreshold;
        public int SafetyNetLowerThreshold  => safetyNetLowerThreshold;
        public int HighSafetyNet  => highSafetyNet;
        public int LowSafetyNet  => lowSafetyNet;

        public System.Collections.Generic.List<ObjectiveType> PreferredDeeds => preferredDeeds;

        public int SongPuzzleLockoutDuration => songPuzzleLockoutDuration;
        public int MinSongPuzzleDeeds => minSongPuzzleDeeds;
        public int MinSongPuzzleDeaths => minSongPuzzleDeaths;
        public int MaxSongPuzzleDeeds => maxSongPuzzleDeeds;
        public int MaxSongPuzzleDeaths => maxSongPuzzleDeaths;
        public int NumLevelNames => numLevelNames;

        public int RunLengthShort => runLengthShort;
        public int RunLengthMedium => runLengthMedium;
        public int RunLengthLong => runLengthLong;

        /// <summary>
        /// Returned by reference through BalanceValues, so callers can change elements of the
        /// asset's array.
        /// </summary>
        [SerializeField] int[] balanceValues;
        [SerializeField] int reputationPerLevel;
        [SerializeField] int reputationPerSummary;
        [SerializeField] int reputationPerDeedComplete;
        [SerializeField] int longestRunBonus;
        [SerializeField] int levelGainThresholdMedium;
        [SerializeField] int levelGainThresholdHigh;
        [SerializeField] int levelGainThresholdVeryHigh;
        /// <summary>
        /// Frame thresholds are expected to rise from bronze through dimeritium.
        /// </summary>
        [SerializeField] int bronzeFrameRepValue; // reputation thresholds to obtaining frames
        [SerializeField] int silverFrameRepValue;
        [SerializeField] int goldFrameRepValue;
        [SerializeField] int dimeritiumFrameRepValue;
        [SerializeField] int runReviewAudienceLow; // requirement for audience to increase from Low to Medium
        [SerializeField] int runReviewAudienceMedium; // requirement for audience to increase from Medium to High
        [SerializeField] int runReviewAudienceHigh;
	    [SerializeField] int themeCardXPPerPoint; // player expertise is gained from playing the type of deed
	    [SerializeField] int newCharacterXP;
	    [SerializeField] int newVictoryXP;
        [SerializeField] int headerValueHighThreshold; //Threshold before theme cards weigh in on setting header values, can be changed based on difficulty settings
        [SerializeField] int headerValueLowThreshold;
        [SerializeField] int safetyNetUpperThreshold; //Threshold before Divine Favour weighs in on setting header values, can be changed based on difficulty settings
        [SerializeField] int safetyNetLowerThreshold;
        [SerializeField] int highSafetyNet; //This should be low until needed, more time spent in an extreme means more of a safety net is needed to pull you back
        [SerializeField] int lowSafetyNet; //This should be low until needed, more time spent in an extreme means more of a safety net is needed to pull you back
        [SerializeField] System.Collections.Generic.List<ObjectiveType> preferredDeeds;
        [SerializeField] int songPuzzleLockoutDuration; // This controls how many deeds you must play for the song puzzle to be removed for a given Deed. For hard deeds that are hard to complete, you may want to have a longer duration
        /// <summary>
        /// Min and max deeds/deaths bound the window in which the song puzzle can trigger, so each
        /// min should not exceed its max.
        /// </summary>
        [SerializeField] int minSongPuzzleDeeds; //minimum number of deeds played before song puzzle can trigger
        [SerializeField] int minSongPuzzleDeaths; // minimum number of deaths before song puzzle can trigger
        [SerializeField] int maxSongPuzzleDeeds; // maximum number of deeds before song puzzle cannot not trigger
        [SerializeField] int maxSongPuzzleDeaths; // maximum number of deaths before song puzzle cannot trigger
        [SerializeField] int numLevelNames;
        /// <summary>
        /// Short, medium and long lengths are expected to increase in that order.
        /// </summary>
        [SerializeField] int runLengthShort; //Range is too short to long. Higher is more deeds/ death = play length.
        [SerializeField] int runLengthMedium;
        [SerializeField] int runLengthLong;
        
    }
}
