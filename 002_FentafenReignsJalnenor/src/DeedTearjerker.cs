/*
 * Deed that, while applied, raises its triggered event whenever either of two custom values is
 * set, and that merges the human and sorcerer header values into one shared value. Init has to run
 * before any other member, because PopUp, Parameters and the reward values all read the parameters
 * it loads. At the end of a run, romance answers earn a flat rep award and kept weddings earn a
 * multiplier. The star tiers use the objective string and two fixed localised texts.
 */
using Scaffold;
using System;
using System.Collections.Generic;

namespace Fentafen.Reigns.Jalnenor
{
    public class DeedTearjerker : DeedEffectModel
    {
        DeedTearjerkerParameters deedEffectParameters;

        public override ObjectiveType type { get => ObjectiveType.deed_tearjerker; }
        public override ObjectiveParameters Parameters { get => deedEffectParameters; }
        public override string PopUp { get => deedEffectParameters.popUp; }

        public override void Init()
        {
            deedEffectParameters = DeedEffectManager.DeedEffectParameters.DeedTearjerkerParameters;
        }

        public override void Apply()
        {
            // Apply and Remove must be paired, or the handler stays subscribed to OnCustomValueSet
            // after the deed is gone.
            GameModel.OnCustomValueSet += EffectTriggered;
        }

        public override void Remove()
        {
            GameModel.OnCustomValueSet -= EffectTriggered;
        }

        public override HeaderState ProcessUniqueDeedEffects(HeaderState headerState)
        {
            // Only human and sorcerer take part; nonhuman and monster pass through unchanged on
            // every path.
            int leftAffectedHeader = headerState.Values[HeaderType.human];
            int rightAffectedHeader = headerState.Values[HeaderType.sorcerer];

            // With both at zero there is nothing to merge, so a copy holding all four values as
            // given is returned.
            if (leftAffectedHeader == 0 && rightAffectedHeader == 0)
            {
                return new HeaderState()
                {
                    Values =
                    {
                        [HeaderType.human] = headerState.Values[HeaderType.human],
                        [HeaderType.nonhuman] = headerState.Values[HeaderType.nonhuman],
                        [HeaderType.sorcerer] = headerState.Values[HeaderType.sorcerer],
                        [HeaderType.monster] = headerState.Values[HeaderType.monster]
                    }
                };
            }

            int chosenValue;
            // The larger magnitude wins: human 2 and sorcerer -5 give -5 to both. Equal values
            // keep that value. Only equal magnitudes of opposite sign, such as 3 and -3, reach the
            // card-zone check: Left takes the lower value, -3, and any other zone takes the
            // higher, 3.
            if (Math.Abs(leftAffectedHeader) > Math.Abs(rightAffectedHeader))
            {
                chosenValue = leftAffectedHeader;
            }
            else if (Math.Abs(rightAffectedHeader) > Math.Abs(leftAffectedHeader))
            {
                chosenValue = rightAffectedHeader;
            }
            else if (leftAffectedHeader == rightAffectedHeader)
            {
                chosenValue = leftAffectedHeader;
            }
            else if (Scaffold.Services.Get<INarrativeViewModel>().CardZone == CardSelectionZones.Left)
            {
                chosenValue = Math.Min(leftAffectedHeader, rightAffectedHeader);
            }
            else
            {
                chosenValue = Math.Max(leftAffectedHeader, rightAffectedHeader);
            }

            // A fresh HeaderState is returned; the input object is never changed.
            return new HeaderState()
            {
                Values =
                {
                    [HeaderType.human] = chosenValue,
                    [HeaderType.nonhuman] = headerState.Values[HeaderType.nonhuman],
                    [HeaderType.sorcerer] = chosenValue,
                    [HeaderType.monster] = headerState.Values[HeaderType.monster]
                }
            };
        }

        public void EffectTriggered(CustomType uid, int valueBefore, int valueAfter)
        {
            // valueBefore and valueAfter are ignored, so any set of either type fires the event,
            // even a set to zero.
            if (uid == CustomType.RomancedThisRun || uid == CustomType.TornAWayFromTheirSpouse)
            {
                OnEffectTriggered?.Invoke();
            }
        }

        public override List<RunRecordEntry> GetResults()
        {
            List<RunRecordEntry> records = new List<RunRecordEntry>();

            // Romanced someone else's partner
            int numRomanced = CountAnswers(CustomType.RomancedAPartner);
            if (numRomanced > 0)
            {
                // Added only when at least one romance answer was counted; the two keys let the
                // text follow the count.
                records.Add(GenerateRepAwardedRecord(numRomanced, deedEffectParameters.romancedRepAwarded, "deed_tearjerker_reward_romance_sg", "deed_tearjerker_reward_romance_pl"));
            }

            // Hot on the inside
            int numWeddingsAttended = GameModel.CurrentContext.GetCustomVarValue(CustomType.KeptWedding);
            // This count is read straight from the custom variable rather than through
            // CountAnswers, and one key serves both forms.
            if (numWeddingsAttended > 0)
            {
                records.Add(GenerateMultiplierAwardedRecord(numWeddingsAttended, deedEffectParameters.weddingRepMultiplier, "deed_tearjerker_reward_wedding", "deed_tearjerker_reward_wedding"));
            }

            return records;
        }

        public override List<RunRecordEntry> GenerateStarRatingRecords()
        {
            List<RunRecordEntry> starGoals = new List<RunRecordEntry>();

            string stars1Text = NameUtil.NameFromKeyword("deed_tearjerker_score_1")[LocalisationUtil.CurrentLanguageIndex];
            string stars2Text = NameUtil.NameFromKeyword("deed_tearjerker_score_2")[LocalisationUtil.CurrentLanguageIndex];

            // One star shows the deed's own objective string; the two higher tiers use localised
            // keywords picked by the current language index.
            starGoals.Add(new RunRecordEntry(RunRecordType.OneStar, ObjectiveString, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));
            starGoals.Add(new RunRecordEntry(RunRecordType.TwoStar, stars1Text, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));
            starGoals.Add(new RunRecordEntry(RunRecordType.ThreeStar, stars2Text, 0, 0, 0, false, null, (int)type, RunRecordTheme.None));

            return starGoals;
        }
    }
}
