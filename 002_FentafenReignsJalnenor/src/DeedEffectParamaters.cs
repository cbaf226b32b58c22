/*
 * Holds the tunable numbers for deed effects in one ScriptableObject asset. Each deed has one
 * serialized parameter object, exposed through a read-only getter of the same name as its type.
 * Each per-deed class declared here derives from ObjectiveParameters, so a deed carries the shared
 * objective data plus a few fields of its own. The classes are plain [Serializable] data with
 * public fields, so Unity stores them inline in the asset and draws them as nested groups in the
 * Inspector. Nothing here computes or checks a value; whatever is entered is handed to callers as
 * it stands.
 */
using System;
using System.Collections.Generic;
using Scaffold.Designer;
using UnityEngine;
using UnityEngine.Serialization;

namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// CreateAssetMenu adds an entry under Assets &gt; Create at this menu path, and a new asset
    /// gets DeedEffectParameters as its default file name.
    /// </summary>
    [CreateAssetMenu(menuName = "Reigns/Designer Variables/Deed Effect Parameters", fileName = "DeedEffectParameters")]
    public class DeedEffectParameters : DesignerVariables
    {
        /// <summary>
        /// Category and Title override DesignerVariables members. This asset sits under Deeds,
        /// while the cheat assets in this program all use Cheats.
        /// </summary>
        public override string Category => "Deeds";
        public override string Title => "Deed Effect Parameters";

        /// <summary>
        /// Each field starts as a new instance, so a freshly created asset already has an object
        /// behind every getter. Unity stores values under these field names. Renaming a field drops
        /// its saved data unless a FormerlySerializedAs attribute names the old one;
        /// UnityEngine.Serialization, imported above, provides that attribute.
        /// </summary>
        [SerializeField]
        private DeedSignsParameters _deedSignsParameters = new DeedSignsParameters();
        [SerializeField]
        private DeedSerialKillerCaughtParameters _deedSerialKillerCaughtParameters = new DeedSerialKillerCaughtParameters();
        /// <summary>
        /// Unity matches stored values by field name, not by position. Moving these lines only
        /// changes the order in which the deed groups are listed in the Inspector.
        /// </summary>
        [SerializeField]
        private DeedAstrologerParameters _deedAstrologerParameters = new DeedAstrologerParameters();
        [SerializeField]
        private DeedNobleDeathsParameters _deedNobleDeathsParameters = new DeedNobleDeathsParameters();
        [SerializeField]
        private DeedRatsParameters _deedRatsParameters = new DeedRatsParameters();
        [SerializeField]
        private DeedTrollParameters _deedTrollParameters = new DeedTrollParameters();
        [SerializeField]
        private DeedCormoranParameters _deedCormoranParameters = new DeedCormoranParameters();
        [SerializeField]
        private DeedBathedParameters _deedBathedParameters = new DeedBathedParameters();
        [SerializeField]
        private DeedLebiodaParameters _deedLebiodaParameters = new DeedLebiodaParameters();
        [SerializeField]
        private DeedChildrenParameters _deedChildrenParameters = new DeedChildrenParameters();
        [SerializeField]
        private DeedEyeballTattooParameters _deedEyeballTattooParameters = new DeedEyeballTattooParameters();
        [SerializeField]
        private DeedFishingParameters _deedFishingParameters = new DeedFishingParameters();
        [SerializeField]
        private DeedWereJalnenorParameters _deedWereJalnenorParameters = new DeedWereJalnenorParameters();
        [SerializeField]
        private DeedSnakeWomanParameters _deedSnakeWomanParameters = new DeedSnakeWomanParameters();
        [SerializeField]
        private DeedDancingParameters _deedDancingParameters = new DeedDancingParameters();
        [SerializeField]
        private DeedEntrepreneurParameters _deedEntrepreneurParameters = new DeedEntrepreneurParameters();
        [SerializeField]
        private DeedSerialKillerTrickedParameters _deedSerialKillerTrickedParameters = new DeedSerialKillerTrickedParameters();
        [SerializeField]
        private DeedLongLifeParameters _deedLongLifeParameters = new DeedLongLifeParameters();
        [SerializeField]
        private DeedGoldenGoatParameters _deedGoldenGoatParameters = new DeedGoldenGoatParameters();
        [SerializeField]
        private DeedGwentParameters _deedGwentParameters = new DeedGwentParameters();
        [SerializeField]
        private DeedAnimalsParameters _deedAnimalsParameters = new DeedAnimalsParameters();
        [SerializeField]
        private DeedCosyParameters _deedCosyParameters = new DeedCosyParameters();
        [SerializeField]
        private DeedMerchantParameters _deedMerchantParameters = new DeedMerchantParameters();
        [SerializeField]
        private DeedVranCampParameters _deedVranCampParameters = new DeedVranCampParameters();
        [SerializeField]
        private DeedTarasqueParameters _deedTarasqueParameters = new DeedTarasqueParameters();
        [SerializeField]
        private DeedShrunkCoupleParameters _deedShrunkCoupleParameters = new DeedShrunkCoupleParameters();
        [SerializeField]
        private DeedHandyParameters _deedHandyParameters = new DeedHandyParameters();
        [SerializeField]
        private DeedAntigoneParameters _deedAntigoneParameters = new DeedAntigoneParameters();
        [SerializeField]
        private DeedRoachParameters _deedRoachParameters = new DeedRoachParameters();
        [SerializeField]
        private DeedBartekParameters _deedBartekParameters = new DeedBartekParameters();
        [SerializeField]
        private DeedHatParameters _deedHatParameters = new DeedHatParameters();
        [SerializeField]
        private DeedDwarfInventorParameters _deedDwarfInventorParameters = new DeedDwarfInventorParameters();
        [SerializeField]
        private DeedDjinnParameters _deedDjinnParameters = new DeedDjinnParameters();
        [SerializeField]
        private DeedRichHalflingParameters _deedRichHalflingParameters = new DeedRichHalflingParameters();
        [SerializeField]
        private DeedPotionsParameters _deedPotionsParameters = new DeedPotionsParameters();
        [SerializeField]
        private DeedGlaucusParameters _deedGlaucusParameters = new DeedGlaucusParameters();
        [SerializeField]
        private DeedRomanceParameters _deedRomanceParameters = new DeedRomanceParameters();
        [SerializeField]
        private DeedElfChefParameters _deedElfChefParameters = new DeedElfChefParameters();
        [SerializeField]
        private DeedComedyParameters _deedComedyParameters = new DeedComedyParameters();
        [SerializeField]
        private DeedTragedyParameters _deedTragedyParameters = new DeedTragedyParameters();
        [SerializeField]
        private DeedWanderlustParameters _deedWanderlustParameters = new DeedWanderlustParameters();
        [SerializeField]
        private DeedWildParameters _deedWildParameters = new DeedWildParameters();
        [SerializeField]
        private DeedAvariceParameters _deedAvariceParameters = new DeedAvariceParameters();
        [SerializeField]
        private DeedTearjerkerParameters _deedTearjerkerParameters = new DeedTearjerkerParameters();
        [SerializeField]
        private DeedViolenceParameters _deedViolenceParameters = new DeedViolenceParameters();
        [SerializeField]
        private DeedCourageParameters _deedCourageParameters = new DeedCourageParameters();
        [SerializeField]
        private DeedBearersParameters _deedBearersParameters = new DeedBearersParameters();
        [SerializeField]
        private DeedDishonourParameters _deedDishonourParameters = new DeedDishonourParameters();
        [SerializeField]
        private DeedMinigamesParameters _deedMinigamesParameters = new DeedMinigamesParameters();
        [SerializeField]
        private DeedDeedsParameters _deedDeedsParameters = new DeedDeedsParameters();
        [SerializeField]
        private DeedMortalParameters _deedMortalParameters = new DeedMortalParameters();




        /// <summary>
        /// Every getter returns the stored object itself, because these are classes and not
        /// structs. A caller that edits a field through it edits the asset's data, and in the
        /// Editor such edits to a ScriptableObject asset can outlast play mode.
        /// </summary>
        public DeedSignsParameters DeedSignsParameters => _deedSignsParameters;

        public DeedSerialKillerCaughtParameters DeedSerialKillerCaughtParameters => _deedSerialKillerCaughtParameters;

        public DeedAstrologerParameters DeedAstrologerParameters => _deedAstrologerParameters;

        public DeedNobleDeathsParameters DeedNobleDeathsParameters => _deedNobleDeathsParameters;

        public DeedRatsParameters DeedRatsParameters => _deedRatsParameters;

        public DeedTrollParameters DeedTrollParameters => _deedTrollParameters;

        public DeedCormoranParameters DeedCormoranParameters => _deedCormoranParameters;

        public DeedBathedParameters DeedBathedParameters => _deedBathedParameters;

        public DeedLebiodaParameters DeedLebiodaParameters => _deedLebiodaParameters;

        public DeedChildrenParameters DeedChildrenParameters => _deedChildrenParameters;

        public DeedEyeballTattooParameters DeedEyeballTattooParameters => _deedEyeballTattooParameters;

        public DeedFishingParameters DeedFishingParameters => _deedFishingParameters;

        public DeedWereJalnenorParameters DeedWereJalnenorParameters => _deedWereJalnenorParameters;

        public DeedSnakeWomanParameters DeedSnakeWomanParameters => _deedSnakeWomanParameters;

        public DeedDancingParameters DeedDancingParameters => _deedDancingParameters;

        public DeedEntrepreneurParameters DeedEntrepreneurParameters => _deedEntrepreneurParameters;

        public DeedSerialKillerTrickedParameters DeedSerialKillerTrickedParameters => _deedSerialKillerTrickedParameters;

        public DeedLongLifeParameters DeedLongLifeParameters => _deedLongLifeParameters;

        public DeedGoldenGoatParameters DeedGoldenGoatParameters => _deedGoldenGoatParameters;

        public DeedGwentParameters DeedGwentParameters => _deedGwentParameters;

        public DeedAnimalsParameters DeedAnimalsParameters => _deedAnimalsParameters;

        public DeedCosyParameters DeedCosyParameters => _deedCosyParameters;

        public DeedMerchantParameters DeedMerchantParameters => _deedMerchantParameters;

        public DeedVranCampParameters DeedVranCampParameters => _deedVranCampParameters;

        public DeedTarasqueParameters DeedTarasqueParameters => _deedTarasqueParameters;

        public DeedShrunkCoupleParameters DeedShrunkCoupleParameters => _deedShrunkCoupleParameters;

        public DeedHandyParameters DeedHandyParameters => _deedHandyParameters;

        public DeedAntigoneParameters DeedAntigoneParameters => _deedAntigoneParameters;

        public DeedRoachParameters DeedRoachParameters => _deedRoachParameters;

        public DeedBartekParameters DeedBartekParameters => _deedBartekParameters;

        public DeedHatParameters DeedHatParameters => _deedHatParameters;

        public DeedDwarfInventorParameters DeedDwarfInventorParameters => _deedDwarfInventorParameters;

        public DeedDjinnParameters DeedDjinnParameters => _deedDjinnParameters;

        public DeedRichHalflingParameters DeedRichHalflingParameters => _deedRichHalflingParameters;

        public DeedPotionsParameters DeedPotionsParameters => _deedPotionsParameters;

        public DeedGlaucusParameters DeedGlaucusParameters => _deedGlaucusParameters;

        public DeedRomanceParameters DeedRomanceParameters => _deedRomanceParameters;

        public DeedElfChefParameters DeedElfChefParameters => _deedElfChefParameters;

        public DeedComedyParameters DeedComedyParameters => _deedComedyParameters;

        public DeedTragedyParameters DeedTragedyParameters => _deedTragedyParameters;

        public DeedWanderlustParameters DeedWanderlustParameters => _deedWanderlustParameters;

        public DeedWildParameters DeedWildParameters => _deedWildParameters;

        public DeedAvariceParameters DeedAvariceParameters => _deedAvariceParameters;

        public DeedTearjerkerParameters DeedTearjerkerParameters => _deedTearjerkerParameters;

        public DeedViolenceParameters DeedViolenceParameters => _deedViolenceParameters;

        public DeedCourageParameters DeedCourageParameters => _deedCourageParameters;

        public DeedBearersParameters DeedBearersParameters => _deedBearersParameters;

        public DeedDishonourParameters DeedDishonourParameters => _deedDishonourParameters;

        public DeedMinigamesParameters DeedMinigamesParameters => _deedMinigamesParameters;

        public DeedDeedsParameters DeedDeedsParameters => _deedDeedsParameters;

        public DeedMortalParameters DeedMortalParameters => _deedMortalParameters;
        


    }

    /// <summary>
    /// Shared base for the per-deed parameter classes. Its fields are serialized ahead of each
    /// subclass's own fields, so they head every deed's Inspector group.
    /// </summary>
    [Serializable]
    public class ObjectiveParameters
    {
        public ObjectiveFrame frame;
        /// <summary>
        /// The lists have no initializer. An instance made with new in code therefore holds null
        /// here until Unity has serialized it. The two-star and three-star conditions are kept in
        /// separate lists, and either list may be empty.
        /// </summary>
        public List<ObjectiveRatingConditions> twoStars;
        public List<ObjectiveRatingConditions> threeStars;
        public List<HeaderValueMultiplier> headerMultipliers;
        public List<string> footerFeedbackTriggers;
        /// <summary>
        /// Both feedback toggles are false on a new instance, so they have to be ticked separately
        /// for each deed that wants them.
        /// </summary>
        public bool enableCardTiltFeedback;
        public bool enableHeaderAdjustmentFeedback;
        public string popUp;
    }

    /// <summary>
    /// Each subclass only adds fields after the inherited objective data. None has a constructor,
    /// property or check, so a value can be zero or negative if that is what the Inspector holds.
    /// </summary>
    [Serializable]
    public class DeedSignsParameters : ObjectiveParameters
    {
        public int repPerSignCast;
    }
    [Serializable]
    public class DeedSerialKillerCaughtParameters : ObjectiveParameters
    {
        public int repAwarded;
        /// <summary>
        /// A float field left unset is 0, not 1, so a repMultiplier that was never filled in leaves
        /// any product it is used in at 0.
        /// </summary>
        public float repMultiplier;
    }
    [Serializable]
    public class DeedAstrologerParameters : ObjectiveParameters
    {
        public float showValueChance;
        public float repMultiplier;
    }
    [Serializable]
    public class DeedNobleDeathsParameters : ObjectiveParameters
    {
        /// <summary>
        /// everyXCards is a plain int; nothing here keeps it above zero.
        /// </summary>
        public int everyXCards;
        public float negativeHumanChangeIncrease;
        public float repMultiplier;
    }
    [Serializable]
    public class DeedRatsParameters : ObjectiveParameters
    {
        public float repMultiplierPerRat;
        public float repMultiplierPerCat;
    }
    [Serializable]
    public class DeedTrollParameters : ObjectiveParameters
    {
        public int newJobRepAwarded;
        public float repMultiplierPerJob;
    }
    [Serializable]
    public class DeedCormoranParameters : ObjectiveParameters
    {
        public int repPerCommonerYesSwipe;
        public float questlineCompleteMultiplier;
    }
    [Serializable]
    public class DeedBathedParameters : ObjectiveParameters
    {
        public float repMultiplierPerRomanceAnswer;
    }
    [Serializable]
    public class DeedLebiodaParameters : ObjectiveParameters
    {
        /// <summary>
        /// monsterHeaderMinusAwarded also appears in DeedAnimalsParameters. Likewise
        /// headerValueChange appears in both DeedChildrenParameters and DeedWereJalnenorParameters,
        /// and fishRepAwarded in both DeedDjinnParameters and DeedGlaucusParameters. Each class
        /// keeps its own copy, so tuning one deed leaves the other unchanged.
        /// </summary>
        public int monsterKillHumanChange;
        public int cultWitnessRepAwarded;
        public float cultistHelpedRepMultiplier;
        public int fightAvoidanceAwarded;
        public int monsterHeaderMinusAwarded;
    }
    [Serializable]
    public class DeedChildrenParameters : ObjectiveParameters
    {
        public int headerValueChange;
        public int niceAnswerRepAwarded;
        public float girlReturnedRepMultiplier;
    }
    [Serializable]
    public class DeedEyeballTattooParameters : ObjectiveParameters
    {
        public int tattooRepAwarded;
        public float proSquirrelRepMultiplier;
    }
    [Serializable]
    public class DeedFishingParameters : ObjectiveParameters
    {
        public int repPerGoneFishing;
    }
    [Serializable]
    public class DeedWereJalnenorParameters : ObjectiveParameters
    {
        public int headerValueChange;
        public int wereBoardMetRepAwarded;
        public float reunitedRepMultiplier;
    }
    [Serializable]
    public class DeedSnakeWomanParameters : ObjectiveParameters
    {
        public int femaleYesRepAwarded;
        public float snakeWomanSavedRepMultiplier;
        public float snakeWomanDoomedRepMultiplier;
    }
    [Serializable]
    public class DeedDancingParameters : ObjectiveParameters
    {
        public float swipeTimer;
        public int speedSwipeRepAwarded;
        /// <summary>
        /// Range only shapes the Inspector control into a slider between 0 and 1; a typed 1.5
        /// becomes 1. Assignments made from code are not clamped. The 0.9f initializer applies only
        /// to newly created instances, so existing assets keep their stored value.
        /// </summary>
        [Range(0,1)]
        public float combatSpeed = 0.9f;
    }
    [Serializable]
    public class DeedEntrepreneurParameters : ObjectiveParameters
    {
        public int moneyActionRepAwarded;
        public int moneyAnswerRepAwarded;
    }
    [Serializable]
    public class DeedSerialKillerTrickedParameters : ObjectiveParameters
    {
        public float hiddenValueChance;
        public int blindSwipeRepAwarded;
        public float killerCaughtRepMultiplier;
        public float killerTrickedRepMultiplier;
    }
    [Serializable]
    public class DeedLongLifeParameters : ObjectiveParameters
    {
        /// <summary>
        /// The values come in pairs of a float change and an int card count, one pair for an
        /// initial phase and one for an ongoing phase. Every count here, including
        /// survivedCardCount and gravediggerCardCount, is an int.
        /// </summary>
        public float initialValueChange;
        public int initialCardCount;
        public float ongoingValueChange;
        public int ongoingCardCount;
        public int survivedRepAwarded;
        public int survivedCardCount;
        public int gravediggerCardCount;
    }
    [Serializable]
    public class DeedGoldenGoatParameters : ObjectiveParameters
    {
        public int dragonFedRepAwarded;
        public int mountainsLostRepAwarded;
        public int dragonDeadRepAwarded;
        public float goatShavedRepMultiplier;
        public float goatRefusedRepMultiplier;
    }
    [Serializable]
    public class DeedGwentParameters : ObjectiveParameters
    {
        /// <summary>
        /// Unlike most classes here, this one holds two floats next to a single int award. Both
        /// floats start at 0 like every other unset number.
        /// </summary>
        public float baseMultiplier;
        public float gambledRepMultiplier;
        public int edgeRepAwarded;
    }
    [Serializable]
    public class DeedAnimalsParameters : ObjectiveParameters
    {
        public float animalsMetRepMultiplier;
        public int combatAvoidedRepAwarded;
        public int monsterHeaderMinusAwarded;
    }
    [Serializable]
    public class DeedCosyParameters : ObjectiveParameters
    {
        public int cosyAnswerRepAwarded;
        public float mealsRepMultiplier;
        public float beveragesRepMultiplier;
    }
    [Serializable]
    public class DeedMerchantParameters : ObjectiveParameters
    {
        public float fakeMonsterRepMultiplier;
        public int nonHumanRepAwarded;
        /// <summary>
        /// nonHumanRepThreshold and nonHumanRepAwarded are independent ints. Nothing in this class
        /// ties the award to the threshold or orders them.
        /// </summary>
        public int nonHumanRepThreshold;
    }
    [Serializable]
    public class DeedVranCampParameters : ObjectiveParameters
    {
        public int earsPleasedRepAwarded;
        /// <summary>
        /// These three fields start with a capital letter, unlike the rest. The Inspector labels
        /// them the same way either way. Recasing the names would drop the stored values unless
        /// FormerlySerializedAs keeps the old names.
        /// </summary>
        public float CampReachedRepMultiplier;
        public float FatalNavRepMultiplier;
        public float BardAssistedRepMultiplier;
    }
    [Serializable]
    public class DeedTarasqueParameters : ObjectiveParameters
    {
        public int beastsSlainRepAwarded;
        public int cultistsRejectedRepAwarded;
        public float tarasqueSlainRepMultiplier;
    }
    [Serializable]
    public class DeedShrunkCoupleParameters : ObjectiveParameters
    {
        public int magesRepAwarded;
        public int wizardsRepAwarded;
        public float betrayedRepMultiplier;
    }
    [Serializable]
    public class DeedHandyParameters : ObjectiveParameters
    {
        public float deglovedRepMultiplier;
        public float weddingRepMultiplier;
        public float witnessRepMultiplier;
    }
    [Serializable]
    public class DeedAntigoneParameters : ObjectiveParameters
    {
        public float unearthedRepMultiplier;
        public int afterlifeEncounterRepAwarded;
        public float secondLifeMultiplier;
    }
    [Serializable]
    public class DeedRoachParameters : ObjectiveParameters
    {
        public float proRoachRepMultiplier;
    }
    [Serializable]
    public class DeedBartekParameters : ObjectiveParameters
    {
        public int vigilanteRepAwarded;
        public int draconianRepAwarded;
    }
    [Serializable]
    public class DeedHatParameters : ObjectiveParameters
    {
        public int halflingRepAwarded;
        public float hatRepMultiplier;
        /// <summary>
        /// hatYPos is a float with no unit or bounds fixed here. It is stored exactly as entered.
        /// </summary>
        public float hatYPos;
    }
    [Serializable]
    public class DeedDwarfInventorParameters : ObjectiveParameters
    {
        public int inventionsRepAwarded;
        public float deathRepMultiplier;
        public float completeRepMultiplier;
    }
    [Serializable]
    public class DeedDjinnParameters : ObjectiveParameters
    {
        public int fishRepAwarded;
        public float djinnRepMultiplier;
    }
    [Serializable]
    public class DeedRichHalflingParameters : ObjectiveParameters
    {
        public float murderRepMultiplier;
        public int bloodRepAwarded;
        /// <summary>
        /// turnsBlocked is a whole number with no lower bound here, so 0 or a negative count is
        /// kept as entered.
        /// </summary>
        public int turnsBlocked;
    }
    [Serializable]
    public class DeedPotionsParameters : ObjectiveParameters
    {
        public float potionRepMultiplier;
        /// <summary>
        /// potionTurnCount is an int count, kept beside two float factors that start at 0 when
        /// unset.
        /// </summary>
        public int potionTurnCount;
        public float potionValueMultiplier;
    }
    [Serializable]
    public class DeedGlaucusParameters : ObjectiveParameters
    {
        public int fishRepAwarded;
        public float castRepMultiplier;
        public int fishermanRepAwarded;
    }
    [Serializable]
    public class DeedRomanceParameters : ObjectiveParameters
    {
        /// <summary>
        /// As with every class in this file, the single multiplier defaults to 0 until it is set in
        /// the asset.
        /// </summary>
        public float romanceRepMultiplier;
    }

}
