/*
 * Builds a debug label that replays the deed effect manager's recorded header state changes in
 * order, printing the four header values (human, nonhuman, sorcerer, monster) as coloured, padded
 * numbers. GetLabel first stops early when there is no context, no node, no manager or no recorded
 * change. It then walks HeaderStateChanges, using lastHeaderState as the baseline that colours the
 * next step. Unique-effect and normaliser steps print per-deed rows from the manager's own lists,
 * and multiplier steps print per-deed and total multiplier rows. All rows go into one
 * StringBuilder that is cleared at the start of each call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Scaffold;
using Scaffold.DebugMonitors;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedEffectDebugMonitor : BaseDebugMonitor
    {
        /// <summary>
        /// Minimum width each printed number is padded to. PadLeft and PadRight never truncate, so
        /// longer numbers keep their full length and push the columns out.
        /// </summary>
        [SerializeField] private int m_Padding = 5;
        /// <summary>
        /// True right-aligns numbers by padding on the left; false pads on the right instead.
        /// </summary>
        [SerializeField] private bool m_PadLeft = true;

        private readonly StringBuilder m_Output = new StringBuilder();
        private Scaffold.ServiceRef<INarrativeViewModel> m_NarrativeVM;
        /// <summary>
        /// Per-deed multiplier rows keyed by deed name. CalculateMultipliers replaces this
        /// dictionary on every call, so it only ever holds the rows for the most recent multiplier
        /// step.
        /// </summary>
        private Dictionary<string, MonitorDeedMultiplierRecord> m_DeedMultiplierRecords;

        public override string Id => "deedeffects";
        public override string Title => "DeedEffects";

        protected override string GetLabel(Config config)
        {
            // Cleared before the early returns too, so a stale label from an earlier call can
            // never leak into a later one.
            m_Output.Clear();

            var gameModel = Scaffold.Services.Get<IGameModel>(false);
            if (gameModel?.CurrentContext == null)
            {
                // no game running
                return config.Red("No Context");
            }

            // An index of -1 is treated as no card being shown, so there is nothing to attribute
            // effects to.
            if (gameModel.CurrentNodeIndex == -1)
            {
                // no new card
                return config.Red("No Node");
            }

            var deedEffectManager = Scaffold.Services.Get<DeedEffectManager>(false);
            if (deedEffectManager == null)
            {
                return config.Red("No DeedEffectManager");
            }

            // The order of this list sets the order of the printed rows, and each entry's Header
            // is the state after that step.
            var headerChanges = deedEffectManager.HeaderStateChanges;
            if (headerChanges.Count == 0)
            {
                return config.White("no effects");
            }

            // Both names start on the same freshly built HeaderState, so the first step is
            // coloured against it rather than against a real previous state.
            var currentHeaderState = new HeaderState();
            var lastHeaderState = currentHeaderState;

            foreach (var headerChange in headerChanges)
            {
                // For most cases the step's Header becomes the baseline for the next step, so a
                // step that moves a value is coloured relative to the step just before it.
                switch (headerChange.ChangeType)
                {
                    case HeaderChangeType.FromCard:
                        m_Output.Append("card : ");
                        ShowHeaderChanges(config, lastHeaderState, headerChange.Header);
                        lastHeaderState = headerChange.Header;
                        break;

                    case HeaderChangeType.UniqueEffects:
                        // This case prints every entry in the manager's UniqueDeedEffects list
                        // rather than this step's header. Each entry's Header values are shown as
                        // signed amounts, coloured by sign through ShowUniqueEffects.
                        var headerChangesUniquePre = deedEffectManager.UniqueDeedEffects;
                        if (headerChangesUniquePre.Count > 0)
                        {
                            foreach (var headerChangesUnique in headerChangesUniquePre)
                            {
                                ShowUniqueEffects(config, headerChangesUnique.ChangeDescription, headerChangesUnique.Header);
                            }
                        }

                        lastHeaderState = headerChange.Header;
                        break;
                    case HeaderChangeType.Normalisers:
                        // Handled like unique effects, but it reads the normaliser list and uses
                        // the same signed-amount formatting.
                        var headerChangesNormalised = deedEffectManager.NormaliseDeedEffects;
                        if (headerChangesNormalised.Count > 0)
                        {
                            foreach (var headerChangeNormalised in headerChangesNormalised)
                            {
                                ShowNormaliseEffects(config, headerChangeNormalised.ChangeDescription, headerChangeNormalised.Header);
                            }
                        }

                        lastHeaderState = headerChange.Header;
                        break;
                    case HeaderChangeType.Multipliers:
                        // The multipliers are looked up for this step's header. When the list is
                        // empty, neither the multiplier rows nor the header row are printed, but
                        // the baseline still advances.
                        var multipliers = deedEffectManager.GetAllHeaderMultipliers(headerChange.Header);
                        if (multipliers.Count > 0)
                        {
                            // The per-deed and total multiplier rows are printed before the
                            // resulting header values.
                            CalculateMultipliers(config, multipliers, headerChange.Header);

                            // This row is compared with the HeaderState built at the top of
                            // GetLabel, not with lastHeaderState, so its colours show the
                            // difference from a newly constructed HeaderState.
                            ShowHeaderChanges(config, currentHeaderState, headerChange.Header);
                        }

                        lastHeaderState = headerChange.Header;
                        break;

                    case HeaderChangeType.Immunity:
                        m_Output.Append("immunity : ");
                        ShowHeaderChanges(config, lastHeaderState, headerChange.Header);
                        lastHeaderState = headerChange.Header;
                        break;


                    case HeaderChangeType.SecondLife:
                        m_Output.Append("gravedigger : ");
                        ShowHeaderChanges(config, lastHeaderState, headerChange.Header);
                        lastHeaderState = headerChange.Header;
                        break;

                    case HeaderChangeType.Cap:
                        m_Output.Append("cap : ");
                        ShowHeaderChanges(config, lastHeaderState, headerChange.Header);
                        lastHeaderState = headerChange.Header;
                        break;

                    case HeaderChangeType.SafetyNet:
                        m_Output.Append("safety net : ");
                        ShowHeaderChanges(config, lastHeaderState, headerChange.Header);
                        lastHeaderState = headerChange.Header;
                        break;

                    case HeaderChangeType.Final:
                        m_Output.Append("final : ");
                        // Like the multiplier row, the final row is coloured against the
                        // HeaderState built at the top of GetLabel rather than against the
                        // previous step.
                        ShowHeaderChanges(config, currentHeaderState, headerChange.Header);
                        lastHeaderState = headerChange.Header;
                        break;
                }
            }

            return m_Output.TrimEnd().ToString();
        }

        /// <summary>
        /// Prints one row of the four after-values in a fixed order. Each value is coloured green
        /// if it rose, red if it fell and grey if it did not change compared with before.
        /// </summary>
        private void ShowHeaderChanges(Config config, HeaderState before, HeaderState after)
        {
            string humanText = ColouriseHeaderValue(config, before.Values[HeaderType.human], after.Values[HeaderType.human]);
            string nonhumanText = ColouriseHeaderValue(config, before.Values[HeaderType.nonhuman], after.Values[HeaderType.nonhuman]);
            string sorcererText = ColouriseHeaderValue(config, before.Values[HeaderType.sorcerer], after.Values[HeaderType.sorcerer]);
            string monsterText = ColouriseHeaderValue(config, before.Values[HeaderType.monster], after.Values[HeaderType.monster]);
            
            m_Output.AppendLine(humanText + " " + nonhumanText + " " + sorcererText + " " + monsterText);
        }

        /// <summary>
        /// Values here are treated as signed changes rather than absolute levels: positive is
        /// green, negative is red and zero is grey, with the deed description in front.
        /// </summary>
        private void ShowUniqueEffects(Config config, string deedName, HeaderState headers)
        {
            string humanText = ColouriseValue(config, headers.Values[HeaderType.human]);
            string nonhumanText = ColouriseValue(config, headers.Values[HeaderType.nonhuman]);
            string sorcererText = ColouriseValue(config, headers.Values[HeaderType.sorcerer]);
            string monsterText = ColouriseValue(config, headers.Values[HeaderType.monster]);
            
            m_Output.AppendLine(deedName + " : " + humanText + " " + nonhumanText + " " + sorcererText + " " + monsterText);
        }

        /// <summary>
        /// Uses the same format as ShowUniqueEffects, so unique-effect and normaliser rows can only
        /// be told apart by their description text.
        /// </summary>
        private void ShowNormaliseEffects(Config config, string deedName, HeaderState headers)
        {
            string humanText = ColouriseValue(config, headers.Values[HeaderType.human]);
            string nonhumanText = ColouriseValue(config, headers.Values[HeaderType.nonhuman]);
            string sorcererText = ColouriseValue(config, headers.Values[HeaderType.sorcerer]);
            string monsterText = ColouriseValue(config, headers.Values[HeaderType.monster]);
            
            m_Output.AppendLine(deedName + " : " + humanText + " " + nonhumanText + " " + sorcererText + " " + monsterText);
        }

        /// <summary>
        /// The lookups below need all four header keys in the dictionary. CalculateMultipliers
        /// seeds every record it passes in with all four, each set to 1.0.
        /// </summary>
        private void ShowMultipliers(Config config, string deedName, MonitorDeedMultiplierRecord multipliers )
        {
            float humanMultiplier = multipliers.DeedMultiplierRecord[HeaderType.human];
            float nonhumanMultiplier = multipliers.DeedMultiplierRecord[HeaderType.nonhuman];
            float sorcererMultiplier = multipliers.DeedMultiplierRecord[HeaderType.sorcerer];
            float monsterMultiplier = multipliers.DeedMultiplierRecord[HeaderType.monster];

            var humanText = ColouriseMultiplier(config, humanMultiplier);
            var nonhumanText = ColouriseMultiplier(config, nonhumanMultiplier);
            var sorcererText = ColouriseMultiplier(config, sorcererMultiplier);
            var monsterText = ColouriseMultiplier(config, monsterMultiplier);
            
            m_Output.AppendLine("mult - " + deedName + " : " + humanText + " " + nonhumanText + " " + sorcererText + " " + monsterText);
        }
        
        /// <summary>
        /// Example: with before 40, after 45, m_Padding 5 and m_PadLeft true, the text becomes "
        /// 45" and is coloured green; if after were 40 it would be grey.
        /// </summary>
        private string ColouriseHeaderValue(Config config, int valueBefore, int valueAfter)
        {
            string text = valueAfter.ToString();
            text = m_PadLeft ? text.PadLeft(m_Padding) : text.PadRight(m_Padding);
            if (valueAfter > valueBefore)
            {
                text =  config.Green(text);
            }
            else if(valueAfter < valueBefore)
            {
                text = config.Red(text);
            }
            else
            {
                text = config.Grey(text);
            }

            return text;
        }
        
        private string ColouriseValue(Config config, float value)
        {
            // float.ToString uses the current culture and prints no fixed decimals, so 0.5 may
            // appear as "0,5" on some locales.
            string text = value.ToString();
            text = m_PadLeft ? text.PadLeft(m_Padding) : text.PadRight(m_Padding);
            
            text =  value > 0 ? config.Green(text) : value < 0 ? config.Red(text) : config.Grey(text);

            return text;
        }
        
        /// <summary>
        /// Multipliers are coloured around a neutral value of 1, not 0: 1.2 is green, 0.8 is red
        /// and exactly 1 is grey.
        /// </summary>
        private string ColouriseMultiplier(Config config, float value)
        {
            string text = value.ToString();
            text = m_PadLeft ? text.PadLeft(m_Padding) : text.PadRight(m_Padding);
            
            text =  value > 1 ? config.Green(text) : value < 1 ? config.Red(text) : config.Grey(text);

            return text;
        }

        /// <summary>
        /// Multipliers are combined additively, not multiplied. Each entry adds (TotalMultiplier -
        /// 1) to its deed's row and to the total for that header. Example: two deeds at 1.5 and 1.2
        /// on human give a total of 1 + 0.5 + 0.2 = 1.7, not 1.8.
        /// </summary>
        private void CalculateMultipliers(Config config, List<HeaderMultiplier> multiplierRecords, HeaderState cumulativeRecord)
        {
            // The total row starts at a neutral 1.0 for every header, so headers with no
            // multiplier show as grey 1.
            var totalMultiplier = new MonitorDeedMultiplierRecord();
            totalMultiplier.DeedMultiplierRecord.Add(HeaderType.human, 1.0f);
            totalMultiplier.DeedMultiplierRecord.Add(HeaderType.nonhuman, 1.0f);
            totalMultiplier.DeedMultiplierRecord.Add(HeaderType.sorcerer, 1.0f);
            totalMultiplier.DeedMultiplierRecord.Add(HeaderType.monster, 1.0f);
            
            m_DeedMultiplierRecords = new Dictionary<string, MonitorDeedMultiplierRecord>();
            foreach (var multiplier in multiplierRecords)
            {
                foreach (var deedMultiplier in multiplier.DeedMultipliers)
                {
                    var deedMultiplierRecord = new MonitorDeedMultiplierRecord();
                    deedMultiplierRecord.DeedMultiplierRecord.Add(HeaderType.human, 1.0f);
                    deedMultiplierRecord.DeedMultiplierRecord.Add(HeaderType.nonhuman, 1.0f);
                    deedMultiplierRecord.DeedMultiplierRecord.Add(HeaderType.sorcerer, 1.0f);
                    deedMultiplierRecord.DeedMultiplierRecord.Add(HeaderType.monster, 1.0f);
                    
                    // TryAdd keeps the first record stored for a deed name. A deed that appears
                    // under several headers therefore builds up one shared row, and the record
                    // created on each later pass is thrown away.
                    m_DeedMultiplierRecords.TryAdd(deedMultiplier.DeedName, deedMultiplierRecord);
                    m_DeedMultiplierRecords[deedMultiplier.DeedName].DeedMultiplierRecord[multiplier.Header] += (deedMultiplier.TotalMultiplier - 1.0f);
                    totalMultiplier.DeedMultiplierRecord[multiplier.Header] += (deedMultiplier.TotalMultiplier - 1.0f);
                }
            }

            // The per-deed rows are printed in the dictionary's enumeration order, followed by the
            // "total" row.
            foreach (var deedMultipliers in m_DeedMultiplierRecords)
            {
                ShowMultipliers(config, deedMultipliers.Key, deedMultipliers.Value);
            }
         
            ShowMultipliers(config, "total", totalMultiplier);
        }

        private class MonitorDeedMultiplierRecord
        {
            public Dictionary<HeaderType, float> DeedMultiplierRecord = new Dictionary<HeaderType, float>();
        }
    }
}
