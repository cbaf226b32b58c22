/*
 * Builds the text of a "Combat" debug monitor panel by reading several combat services on every
 * GetLabel call and writing their state into one shared StringBuilder. GetLabel clears the
 * builder, then either writes a single status line or, while a combat is running, calls the
 * section helpers in a fixed order: timing, upgrades, cards, tutorial, spawners and then the
 * jalnenor. Each helper appends to m_Output rather than returning text, checks its own service for
 * null, and writes an error line in place of its section when the service is missing. Each section
 * ends with a blank line as a separator.
 */
using System.Text;
using Fentafen.Reigns.Jalnenor.Combat;
using Scaffold;
using Scaffold.DebugMonitors;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class CombatDebugMonitor : BaseDebugMonitor
    {
        public override string Title => "Combat";
        public override string Id => "combat";
        
        /// <summary>
        /// The builder is reused across calls instead of creating a new one on each refresh. Every
        /// GetLabel call starts by clearing it, so text from the previous call never carries over.
        /// </summary>
        private readonly StringBuilder m_Output = new();
        
        /// <summary>
        /// These service references are read through Ref each time a value is needed. Ref may be
        /// null, and each section reports that as an error line instead of throwing.
        /// </summary>
        private ServiceRef<MinigameManager> m_MinigameManager;
        private ServiceRef<MinigameUpgradeManager> m_UpgradeManager;
        private ServiceRef<CardManager> m_CardManager;
        private ServiceRef<MinigameTutorialManager> m_TutorialManager;
        private ServiceRef<SignSpawner> m_SignSpawner;

        /// <summary>
        /// A missing manager and an idle combat each give a one-line label. Only a state other than
        /// None produces the full set of sections.
        /// </summary>
        protected override string GetLabel(Config config)
        {
            m_Output.Clear();

            MinigameManager minigameManager = m_MinigameManager.Ref;
            if (minigameManager == null)
            {
                m_Output.AppendLine(config.Error("No Minigame Manager"));
            }
            else if (minigameManager.State == MinigameManager.CombatStates.None)
            {
                m_Output.AppendLine(config.Grey("No combat running"));
            }
            else
            {
                m_Output.AppendLine($"State: {m_MinigameManager.Ref.State}");
                
                GetTimingLabel(config);
                GetUpgradeLabel(config);
                GetCardsLabel(config);
                GetTutorialLabel(config);
                GetSpawnerLabel(config);
                GetJalnenorLabel(config);
            }

            return m_Output.ToString();
        }

        private void GetTimingLabel(Config config)
        {
            MinigameManager mgManager = m_MinigameManager.Ref;
            if (mgManager == null)
            {
                m_Output.AppendLine(config.Error("No Minigame Manager"));
            }
            else
            {
                // The base rhythm is added only while the rhythm is overridden, so that the
                // current and base values appear side by side on one line.
                m_Output.Append($"Rhythm: {m_MinigameManager.Ref.Rhythm}");
                if (mgManager.IsRhythmOverriden)
                    m_Output.Append($" (Base={m_MinigameManager.Ref.BaseRhythm})");
                m_Output.AppendLine();
                
                m_Output.AppendLine($"Tick Interval: {m_MinigameManager.Ref.TickInterval:F2}");
                // The value in parentheses is the number of seconds until the tick, worked out as
                // the absolute tick time minus Time.time. With NextTickAt at 12.50 and Time.time
                // at 12.00 it shows "in 0.50". It turns negative once the tick time has passed.
                m_Output.AppendLine($"Next Tick At: {m_MinigameManager.Ref.NextTickAt:F2} (in {(m_MinigameManager.Ref.NextTickAt - Time.time):F2})");
                m_Output.AppendLine($"Next Half Tick At: {m_MinigameManager.Ref.NextHalfTickAt:F2} (in {(m_MinigameManager.Ref.NextHalfTickAt - Time.time):F2})");
            }

            m_Output.AppendLine();
        }
        
        private void GetUpgradeLabel(Config config)
        {
            if (m_UpgradeManager.Ref == null)
            {
                m_Output.AppendLine(config.Error("No Upgrade Manager"));
            }
            else
            {
                // This local helper gives every upgrade type the same format. A level of zero or
                // more is shown with its number through config.Green. A negative level is shown as
                // the bare type name through config.Grey.
                void AppendUpgradeLevel(UpgradeTypes type)
                {
                    int level = m_UpgradeManager.Ref.GetUpgradeLevel(type);
                    m_Output.Append(level >= 0
                        ? config.Green($"- {type}: {level}")
                        : config.Grey($"- {type}"));
                    m_Output.AppendLine();
                }
                
                // The upgrade types are listed in a fixed order, one line each, under this
                // heading.
                m_Output.AppendLine(config.Bold("Current Upgrades:"));
                
                AppendUpgradeLevel(UpgradeTypes.Aard);
                AppendUpgradeLevel(UpgradeTypes.Axii);
                AppendUpgradeLevel(UpgradeTypes.Igni);
                AppendUpgradeLevel(UpgradeTypes.Quen);
                AppendUpgradeLevel(UpgradeTypes.Yrden);
                AppendUpgradeLevel(UpgradeTypes.Finisher);
                AppendUpgradeLevel(UpgradeTypes.Potion);
                AppendUpgradeLevel(UpgradeTypes.Criticals);

                // The unique-win count is added to the same list, directly under the upgrade
                // levels.
                int wins = m_UpgradeManager.Ref.GetNumUniqueWins();
                m_Output.Append("- Unique Wins: ");
                m_Output.Append(config.Green($"{wins}"));
                m_Output.AppendLine();

                CombatUpgrade upgrade = m_UpgradeManager.Ref.GetNextUpgrade();
                // This relies on the object's bool conversion, so a null upgrade takes the "No
                // more upgrades" branch.
                if (upgrade)
                {
                    m_Output.Append("- Next Upgrade: ");
                    m_Output.Append(config.Green($"{upgrade.UpgradeType}_{upgrade.Level}"));
                    m_Output.Append(" at ");
                    m_Output.Append(config.Green($"{upgrade.WinsNeeded}"));
                    // The singular is used for one or fewer: 1 prints "1 win", 0 prints "0 win"
                    // and 3 prints "3 wins".
                    m_Output.Append(upgrade.WinsNeeded <= 1 ? " win" : " wins");
                    m_Output.AppendLine();
                }
                else
                {
                    m_Output.AppendLine(config.Red("- No more upgrades available"));
                }
            }

            m_Output.AppendLine();
        }
        
        private void GetCardsLabel(Config config)
        {
            if (m_CardManager.Ref == null)
            {
                m_Output.AppendLine(config.Error("No Card Manager"));
            }
            else
            {
                // Between attacks there is no current attack, and its name is left blank.
                m_Output.Append("Attack: " + m_CardManager.Ref.CurrentAttack?.name);
                // The fallbacks only apply if the reference turns null between reads.
                m_Output.Append($" {m_CardManager.Ref?.AttackPatternID ?? -1}");
                // The row is shown as the current pattern row over the number of rows. It falls
                // back to 0/0 if the reference cannot be read.
                m_Output.Append($" (Row {m_CardManager.Ref?.PatternRow ?? 0}/{m_CardManager.Ref?.NumPatternRows ?? 0})");
                m_Output.AppendLine();
            }
            
            m_Output.AppendLine();
        }
        
        private void GetTutorialLabel(Config config)
        {
            if (m_TutorialManager.Ref == null)
            {
                m_Output.AppendLine(config.Error("No Tutorial Manager"));
            }
            else
            {
                m_Output.AppendLine(config.Bold("Tutorial:"));
                m_Output.AppendLine($" - IsRunning: {m_TutorialManager.Ref.IsRunning}");
                m_Output.AppendLine($" - IsMoveTaught: {m_TutorialManager.Ref.IsMoveTaught}");
                m_Output.AppendLine($" - IsAttackTaught: {m_TutorialManager.Ref.IsAttackTaught}");
                m_Output.AppendLine($" - IsSignsTaught: {m_TutorialManager.Ref.IsSignsTaught}");
            }
            
            m_Output.AppendLine();
        }
        
        private void GetSpawnerLabel(Config config)
        {
            // The heading is written before any null check, so the section appears even when both
            // services are missing. The card manager and the sign spawner are checked separately,
            // so one missing service does not hide the other's line. Error lines are indented to
            // sit under the heading.
            m_Output.AppendLine(config.Bold("Spawners:"));
            
            if (m_CardManager.Ref == null)
            {
                m_Output.AppendLine(config.Error("  No Card Manager"));
            }
            else
            {
                m_Output.AppendLine($" - Countdown: {m_CardManager.Ref.Countdown}");
                m_Output.AppendLine($" - Jalnenor Cards: {m_CardManager.Ref.AllowJalnenorCard}");
                m_Output.AppendLine($" - Monster Cards: {m_CardManager.Ref.AllowMonsterCard}");
            }
            
            if (m_SignSpawner.Ref == null)
            {
                m_Output.AppendLine(config.Error("  No Sign Spawner"));
            }
            else
            {
                m_Output.AppendLine($" - Signs: {m_SignSpawner.Ref.AllowSigns}");
            }
            
            m_Output.AppendLine();
        }
        
        private void GetJalnenorLabel(Config config)
        {
            m_Output.AppendLine(config.Bold("Jalnenor:"));
            // The null-conditional makes a missing minigame manager show as "No Jalnenor" instead
            // of throwing.
            Combat.Jalnenor jalnenor = m_MinigameManager.Ref?.Jalnenor;
            if (jalnenor == null)
            {
                m_Output.AppendLine(config.Error("  No Jalnenor"));
            }
            else
            {
                m_Output.AppendLine(" - Facing: " + (jalnenor.IsFacingRight  ? "Right" : "Left"));
                // -1 marks that the view or the jalnenor's column could not be resolved.
                m_Output.AppendLine($" - ColumnID: {m_MinigameManager.Ref?.View?.JalnenorColumn?.Index ?? -1}");
                // Each status flag is followed by its tick count or quen count in parentheses.
                m_Output.AppendLine($" - IsRooted: {jalnenor.IsRooted} ({jalnenor.RootedTicks})");
                m_Output.AppendLine($" - IsStunned: {jalnenor.IsStunned} ({jalnenor.StunnedTicks})");
                m_Output.AppendLine($" - IsPoisoned: {jalnenor.IsPoisoned} ({jalnenor.PoisonedTicks})");
                m_Output.AppendLine($" - HasQuen: {jalnenor.HasQuen} ({jalnenor.QuenCount})");
            }
            m_Output.AppendLine();
        }
    }
}
