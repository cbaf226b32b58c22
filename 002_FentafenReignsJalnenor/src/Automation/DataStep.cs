/*
 * Records one step of an automated run as a value type whose data can be read back as text
 * columns. The constructor fixes the step kind and blanks every data group. The Populate methods
 * then fill groups independently, each raising its own Has flag, and several can be combined on
 * one step. Every gated string getter returns an empty string while its group is unpopulated, so
 * unset columns come out blank rather than as sentinel numbers. PopulateInterReign also asks the
 * deed effect service for star ratings, so that service must be reachable when it runs.
 */
using System.Linq;
using ReignsCore.DoD;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Automation
{
    public struct DataStep
    {
        public enum Types
        {
            None,
            Node,
            Combat,
            Death,
            InterReign,
            NoNodes,
            Error,
            Exception,
            Assert,
            Achievement,
        }

        /// <summary>
        /// Set only in the constructor, so a step's kind cannot change once it is built.
        /// </summary>
        private readonly Types m_Type;
        
        /// <summary>
        /// Each m_Has flag gates the string getters of its group. The raw fields behind a flag keep
        /// their constructor sentinels until a Populate method sets that flag.
        /// </summary>
        private bool m_HasNode;
        private bool m_HasBearer;
        
        private int m_NodeID;
        private BearerType m_BearerID;
        private string m_BearerVariation;
        private bool m_IsLeft;
        
        private bool m_HasDeath;
        private DeathType m_DeathID;
        
        private bool m_HasHeader;
        private int m_HeaderHuman;
        private int m_HeaderNonHuman;
        private int m_HeaderSorcerer;
        private int m_HeaderMonster;

        private bool m_HasDeeds;
        private ObjectiveType m_Deed1;
        private ObjectiveType m_Deed2;
        private ObjectiveType m_Deed3;

        private bool m_HasDeedRatings;
        private int m_Deed1Rating;
        private int m_Deed2Rating;
        private int m_Deed3Rating;

        private bool m_HasScore;
        private int m_RunLength;
        private int m_BearersMet;
        private int m_Score;
        private float m_ScoreMultiplier;
        private int m_Level;

        private string m_Description;

        /// <summary>
        /// Assigns every field, as this struct constructor must. Node ID, header values, deed
        /// ratings and run length start at -1 as sentinels. default(DataStep) skips this
        /// constructor, which leaves NodeIDAsInt at 0 rather than -1 and Type as None.
        /// </summary>
        public DataStep(Types type)
        {
            m_Type = type;

            m_HasNode = false;
            m_NodeID = -1;
            m_IsLeft = false;

            m_HasBearer = false;
            m_BearerID = BearerType.none;
            m_BearerVariation = null;

            m_HasDeath = false;
            m_DeathID = DeathType.none;

            m_HasHeader = false;
            m_HeaderHuman = -1;
            m_HeaderNonHuman = -1;
            m_HeaderSorcerer = -1;
            m_HeaderMonster = -1;

            m_HasDeeds = false;
            m_Deed1 = ObjectiveType.none;
            m_Deed2 = ObjectiveType.none;
            m_Deed3 = ObjectiveType.none;

            m_HasDeedRatings = false;
            m_Deed1Rating = -1;
            m_Deed2Rating = -1;
            m_Deed3Rating = -1;

            m_HasScore = false;
            m_RunLength = -1;
            m_BearersMet = 0;
            m_Score = 0;
            m_ScoreMultiplier = 0;
            m_Level = 0;
            
            m_Description = null;
        }

        #region data_static_properties

        /// <summary>
        /// Type gives the enum name as text, such as Node, while TypeAsEnum keeps the value for
        /// comparisons.
        /// </summary>
        public string Type => m_Type.ToString();
        public Types TypeAsEnum => m_Type;

        /// <summary>
        /// Returns the raw field without checking m_HasNode, so a step with no node yields -1 here
        /// while NodeID yields an empty string.
        /// </summary>
        public int NodeIDAsInt => m_NodeID;
        
        public string NodeID
        {
            get
            {
                if (!m_HasNode)
                {
                    return "";
                }

                return m_NodeID.ToString();
            }
        }
        public bool IsLeft => m_IsLeft;
        /// <summary>
        /// One-letter swipe code: empty with no node, L for a left choice, R otherwise.
        /// </summary>
        public string Swipe
        {
            get
            {
                if (!m_HasNode)
                {
                    return "";
                }

                if (m_IsLeft)
                {
                    return "L";
                }

                return "R";
            }
        }

        public string BearerID
        {
            get
            {
                if (!m_HasBearer)
                {
                    return "";
                }

                return m_BearerID.ToString();
            }
        }

        public BearerType BearerIDAsEnum => m_BearerID;
        /// <summary>
        /// Unlike the gated getters, returns the raw field, which stays null until
        /// PopulateNodeState supplies a variation.
        /// </summary>
        public string BearerVariation => m_BearerVariation;

        public string DeathID
        {
            get
            {
                if (!m_HasDeath)
                {
                    return "";
                }

                return m_DeathID.ToString();
            }
        }

        /// <summary>
        /// Localised death title from LocaliseDeath; it stays empty until a death is recorded.
        /// </summary>
        public string DeathName
        {
            get
            {
                if (!m_HasDeath)
                {
                    return "";
                }

                return LocaliseDeath(m_DeathID);
            }
        }

        /// <summary>
        /// All four header getters stay empty until PopulateGameState copies the values from the
        /// model's current context.
        /// </summary>
        public string HeaderHuman
        {
            get
            {
                if (!m_HasHeader)
                {
                    return "";
                }

                return m_HeaderHuman.ToString();
            }
        }

        public string HeaderNonHuman
        {
            get
            {
                if (!m_HasHeader)
                {
                    return "";
                }

                return m_HeaderNonHuman.ToString();
            }
        }

        public string HeaderSorcerer
        {
            get
            {
                if (!m_HasHeader)
                {
                    return "";
                }

                return m_HeaderSorcerer.ToString();
            }
        }

        public string HeaderMonster
        {
            get
            {
                if (!m_HasHeader)
                {
                    return "";
                }

                return m_HeaderMonster.ToString();
            }
        }

        /// <summary>
        /// Deed IDs and names share one gate, which either PopulateGameState or PopulateInterReign
        /// opens. The ratings only appear after PopulateInterReign.
        /// </summary>
        public string Deed1ID
        {
            get
            {
                if (!m_HasDeeds)
                {
                    return "";
                }

                return m_Deed1.ToString();
            }
        }

        public string Deed1Name
        {
            get
            {
                if (!m_HasDeeds)
                {
                    return "";
                }

                return LocaliseDeed(m_Deed1);
            }
        }

        public string Deed1Rating
        {
            get
            {
                if (!m_HasDeedRatings)
                {
                    return "";
                }

                return m_Deed1Rating.ToString();
            }
        }

        public string Deed2ID
        {
            get
            {
                if (!m_HasDeeds)
                {
                    return "";
                }

                return m_Deed2.ToString();
            }
        }

        public string Deed2Name
        {
            get
            {
                if (!m_HasDeeds)
                {
                    return "";
                }

                return LocaliseDeed(m_Deed2);
            }
        }

        public string Deed2Rating
        {
            get
            {
                if (!m_HasDeedRatings)
                {
                    return "";
                }

                return m_Deed2Rating.ToString();
            }
        }

        public string Deed3ID
        {
            get
            {
                if (!m_HasDeeds)
                {
                    return "";
                }

                return m_Deed3.ToString();
            }
        }

        public string Deed3Name
        {
            get
            {
                if (!m_HasDeeds)
                {
                    return "";
                }

                return LocaliseDeed(m_Deed3);
            }
        }

        public string Deed3Rating
        {
            get
            {
                if (!m_HasDeedRatings)
                {
                    return "";
                }

                return m_Deed3Rating.ToString();
            }
        }

        /// <summary>
        /// The score group, meaning run length, bearers met, score, multiplier and level, is filled
        /// only by PopulateInterReign.
        /// </summary>
        public string RunLength
        {
            get
            {
                if (!m_HasScore)
                {
                    return "";
                }

                return m_RunLength.ToString();
            }
        }

        public string BearersMet
        {
            get
            {
                if (!m_HasScore)
                {
                    return "";
                }

                return m_BearersMet.ToString();
            }
        }

        public string Score
        {
            get
            {
                if (!m_HasScore)
                {
                    return "";
                }

                return m_Score.ToString();
            }
        }

        public string ScoreMultiplier
        {
            get
            {
                if (!m_HasScore)
                {
                    return "";
                }

                // Uses fixed two decimals and the invariant culture, so 1.5 prints as 1.50 with a
                // dot whatever the machine's locale.
                return m_ScoreMultiplier.ToString("F2",
                    System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public string MultipliedScore
        {
            get
            {
                if (!m_HasScore)
                {
                    return "";
                }

                return MultipliedScoreAsInt.ToString();
            }
        }

        /// <summary>
        /// Rounds score times multiplier with Mathf.RoundToInt, which sends exact halves to the
        /// even integer. For example, 120 × 1.25 gives 150, and 5 × 0.5 gives 2.5, which rounds to
        /// 2. Returns 0 rather than empty when no score is recorded.
        /// </summary>
        public int MultipliedScoreAsInt
        {
            get
            {
                if (!m_HasScore)
                {
                    return 0;
                }

                return Mathf.RoundToInt(m_Score * m_ScoreMultiplier);
            }
        }

        public string Level
        {
            get
            {
                if (!m_HasScore)
                {
                    return "";
                }
                
                return m_Level.ToString();
            }
        }

        /// <summary>
        /// The only freely settable member; the constructor leaves it null.
        /// </summary>
        public string Description
        {
            get => m_Description;
            set => m_Description = value;
        }

        #endregion data_static_properties

        /// <summary>
        /// Checks all three slots whatever m_HasDeeds says. Before deeds are set, every slot holds
        /// ObjectiveType.none, so HasDeed(ObjectiveType.none) returns true.
        /// </summary>
        public bool HasDeed(ObjectiveType deedID)
        {
            return (m_Deed1 == deedID || m_Deed2 == deedID || m_Deed3 == deedID);
        }

        /// <summary>
        /// Returns the rating of the first slot holding the deed, checking slots 1, 2, 3 in order.
        /// A deed in no slot gives 0, while a deed that is present but not yet rated gives the -1
        /// sentinel. After PopulateInterReign, ratings are 1 to 3.
        /// </summary>
        public int GetDeedRating(ObjectiveType deedID)
        {
            if (m_Deed1 == deedID)
            {
                return m_Deed1Rating;
            }
            
            if (m_Deed2 == deedID)
            {
                return m_Deed2Rating;
            }
            
            if (m_Deed3 == deedID)
            {
                return m_Deed3Rating;
            }

            return 0;
        }
        
        /// <summary>
        /// Fills the node and bearer groups together, so NodeID, Swipe and BearerID all become
        /// non-empty. Because DataStep is a struct, this must be called on the stored variable;
        /// calling it on a copy, such as one read through a List indexer, changes only that copy.
        /// </summary>
        public void PopulateNodeState(int nodeID, BearerType bearerID, string bearerVariation, bool isLeft)
        {
            m_HasNode = true;
            m_NodeID = nodeID;
            m_IsLeft = isLeft;
            
            m_HasBearer = true;
            m_BearerID = bearerID;
            m_BearerVariation = bearerVariation;
        }

        public void PopulateDeathState(DeathType deathID)
        {
            m_HasDeath = true;
            m_DeathID = deathID;
        }

        /// <summary>
        /// Sets only the bearer group, so NodeID and Swipe stay empty for combat steps.
        /// </summary>
        public void PopulateCombatState(BearerType bearerID)
        {
            m_HasBearer = true;
            m_BearerID = bearerID;
        }
        
        public void PopulateGameState(IGameModel gameModel)
        {
            // A null model leaves both the header and deed groups unpopulated.
            if (gameModel == null)
            {
                return;
            }

            Context context = gameModel.CurrentContext;

            // Headers
            m_HasHeader = true;
            m_HeaderHuman = context.GetHeaderValue(HeaderType.human);
            m_HeaderNonHuman = context.GetHeaderValue(HeaderType.nonhuman);
            m_HeaderSorcerer = context.GetHeaderValue(HeaderType.sorcerer);
            m_HeaderMonster = context.GetHeaderValue(HeaderType.monster);

            // Deeds
            m_HasDeeds = true;
            
            // Copies the active deed IDs into the three slots. ElementAtOrDefault yields 0 for a
            // missing position, so with two active deeds the third slot becomes (ObjectiveType)0,
            // and any IDs past the third are dropped. m_HasDeeds is set even when the list is
            // empty.
            int[] deedIDs = gameModel.CurrentGame.ActiveDeedIDs.ToArray();
            m_Deed1 = (ObjectiveType) deedIDs.ElementAtOrDefault(0);
            m_Deed2 = (ObjectiveType) deedIDs.ElementAtOrDefault(1);
            m_Deed3 = (ObjectiveType) deedIDs.ElementAtOrDefault(2);
        }
        
        /// <summary>
        /// Records the end-of-reign summary: three deeds, their star ratings and the score figures.
        /// The deeds overwrite any that PopulateGameState set earlier.
        /// </summary>
        public void PopulateInterReign(IGameModel gameModel,
            ObjectiveType deed1ID, ObjectiveType deed2ID, ObjectiveType deed3ID,
            int runLength, int bearersMet, int score, float scoreMultiplier, int level)
        {
            // Deeds
            m_HasDeeds = true;
            m_Deed1 = deed1ID;
            m_Deed2 = deed2ID;
            m_Deed3 = deed3ID;
            
            // Deed Ratings
            m_HasDeedRatings = true;
            // Must come after the deed assignments above, because each rating is looked up from
            // the slot value just written.
            m_Deed1Rating = CalculateDeedStarRating(m_Deed1);
            m_Deed2Rating = CalculateDeedStarRating(m_Deed2);
            m_Deed3Rating = CalculateDeedStarRating(m_Deed3);

            // Score
            m_HasScore = true;
            m_RunLength = runLength;
            m_BearersMet = bearersMet;
            m_Score = score;
            m_ScoreMultiplier = scoreMultiplier;
            m_Level = level;
        }
        
        /// <summary>
        /// The none value maps to the literal text none. Any other death is looked up by its
        /// integer value and its title used, giving an empty string when the lookup yields null.
        /// LocaliseDeed follows the same scheme with the objective table.
        /// </summary>
        private string LocaliseDeath(DeathType deathID)
        {
            if (deathID == DeathType.none)
            {
                return "none";
            }
            
            return LocalisationUtil.LocalisationManager.GetDeathLoc((int) deathID)?.GetTitle() ?? "";
        }

        private string LocaliseDeed(ObjectiveType deedID)
        {
            if (deedID == ObjectiveType.none)
            {
                return "none";
            }
            
            return LocalisationUtil.LocalisationManager.GetObjectiveLoc((int) deedID)?.GetTitle() ?? "";
        }

        /// <summary>
        /// Rates a deed 3 if it is listed as three-starred this run, else 2 if two-starred, else 1.
        /// So a deed in both lists rates 3, and an unlisted deed, including none, rates 1.
        /// </summary>
        private int CalculateDeedStarRating(ObjectiveType deedID)
        {
            // The service result is dereferenced without a null check, so DeedEffectManager must
            // be registered before any inter-reign step is populated.
            DeedEffectManager deedEffectManager = Scaffold.Services.Get<DeedEffectManager>(false);
            
            var threeStarIDs = deedEffectManager.ObjectivesThreeStarredThisRun;
            var twoStarIDs =  deedEffectManager.ObjectivesTwoStarredThisRun;

            if (threeStarIDs.Contains((int) deedID))
            {
                return 3;
            }
            
            if (twoStarIDs.Contains((int) deedID))
            {
                return 2;
            }

            return 1;
        }
    }
}
