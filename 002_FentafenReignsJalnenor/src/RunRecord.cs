/*
 * Collects the entries a run produces and totals them into the experience gained, along with the
 * lightbulb counts and unlocks recorded for the run. Each RunRecordEntry carries flat xp, a bonus,
 * a multiplier share and optional outcomes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ReignsCore.DoD;


namespace Fentafen.Reigns.Jalnenor
{
    [Serializable]
    public class RunRecord
    {
        private List<RunRecordEntry> _runRecordEntries;
        private int lightbulbsFromLevelling;

        private int lightbulbsFromDeeds;

        private DataElement[] unlocksReceived;

        public Sprite deathsSprite;
        public List<RunRecordEntry> RunRecordEntries
        {
            get { return _runRecordEntries; }
        }

        public int LightBulbsFromLevelling
        {
            get { return lightbulbsFromLevelling; }
        }

        public int LightBulbsFromDeeds
        {
            get { return lightbulbsFromDeeds; }
        }

        public bool firstStory;

        public DataElement[] UnlocksReceived
        {
            get { return unlocksReceived; }
        }

        public RunRecord()
        {
            _runRecordEntries = new List<RunRecordEntry>();
            
        }

        public void AddEntry(RunRecordEntry runRecordEntry)
        {

            _runRecordEntries.Add(runRecordEntry);
        }

        public void SetLightbulbsFromLevelling(int value)
        {
            lightbulbsFromLevelling = value;
        }

        public void SetLightbulbsFromDeeds(int value)
        {
            lightbulbsFromDeeds = value;
        }

        public void SetUnlocksReceived(DataElement[] dataElements)
        {
            unlocksReceived = dataElements;
        }

        public int GetXPGained()
        {
            // Flat amounts are summed, then scaled by 1 plus the summed multipliers. For example,
            // entries giving xp 100 with newBonus 20 and mult 0.5 yield 120 × 1.5 = 180.
            int xpGained = _runRecordEntries.Sum(e => e.xp + e.newBonus);
            float multiplier = 1 + _runRecordEntries.Sum(e => e.mult);
            return Mathf.RoundToInt(xpGained * multiplier);
        }
    }


    [Serializable]
    public class RunRecordEntry
    {
        public RunRecordType type;
        public string text;
        public int xp;
        public float mult;
        public int newBonus;
        public bool lightbulb;
        public DataElement[] outcomes;
        public int id;
        public RunRecordTheme theme;

        /// <summary>
        /// Arguments map by position: ObjectiveString becomes text, Rep becomes xp, Mul becomes
        /// mult, and Theme becomes id, not theme.
        /// </summary>
        public RunRecordEntry(RunRecordType type, string ObjectiveString, int Rep = 0, float Mul = 0f, int newBonus = 0, bool lightbulb = false, DataElement[] outcomes = null, int Theme = -1, RunRecordTheme themeType = RunRecordTheme.None)
        {
            this.type = type;
            this.text = ObjectiveString;
            this.xp = Rep;
            this.mult = Mul;
            this.newBonus = newBonus;
            this.lightbulb = lightbulb;
            this.outcomes = outcomes;
            this.id = Theme;
            this.theme = themeType;
        }


        /// <summary>
        /// Negative xp still counts as worth showing, but a negative multiplier alone does not.
        /// </summary>
        public bool WorthShowing()
        {
            return xp != 0 || mult > 0f || newBonus > 0 || lightbulb || outcomes != null;
        }

    }
}
