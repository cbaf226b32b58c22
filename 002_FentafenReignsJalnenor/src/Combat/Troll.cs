/*
 * A monster that may throw a rock at random and then waits for it. After the base tick, each Tick
 * counts a cooldown down. At zero, a roll against m_ThrowRockProbability spawns a rock as a child
 * of the troll and initialises it with a random pair of neighbouring column indices.
 */
using Scaffold;
using UnityEngine;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor.Combat
{
    //==================================================================================================================
    public class Troll: Monster
    {
        #region Serlialized 

        //-------------------- 
        [SerializeField] private float m_ThrowRockProbability = 0.2f;
        [SerializeField] private TrollRock m_Rock;

        #endregion

        #region Non-serlialized 

        //-------------------- 
        int m_Countdown = 0;

        #endregion

        #region Methods
        
        //-------------------------------------------------------------------------------------------------------------- 
        protected override void Start()
        {
            base.Start();
        }

        //-------------------------------------------------------------------------------------------------------------- 
        public override  void Init(CombatView view, HealthView healthView)
        {
            base.Init(view, healthView);

            // Starts with no cooldown, so the first tick can already roll.
            m_Countdown = 0;
        }

        //-------------------------------------------------------------------------------------------------------------- 
        public override void Tick()
        {
            base.Tick();

            m_Countdown = Mathf.Max(0, m_Countdown - 1);
            if (m_Countdown > 0)
            {
                return;
            }

            if (Random.value < m_ThrowRockProbability)
            {
                ThrowRock();
            }
        }

        //-------------------------------------------------------------------------------------------------------------- 
        private void ThrowRock()
        {
            // The int Random.Range excludes its upper bound. With 4 columns, columnID runs from 0
            // to 2 and endColumnID from 1 to 3, so the end column exists whenever there are at
            // least 2 columns.
            int columnID = Random.Range(0, View.NumColumns-1);
            int endColumnID = columnID + 1;

            // Parented to the troll without keeping world position, so the prefab's local
            // placement applies.
            TrollRock rock = Instantiate(m_Rock, transform, false);
            rock.Init(columnID, endColumnID);

            m_Countdown = 5;

            // The cooldown covers the rock's duration plus five ticks. With DurationInTicks 3 it
            // is 8, so the next seven ticks skip the roll.
            m_Countdown = 5 + rock.DurationInTicks;
        }

        #endregion
    }
}
