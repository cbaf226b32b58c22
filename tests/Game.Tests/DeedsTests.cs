// The deeds chosen between reigns, their effects on the headers, their stars, and the console's deed effects.
using System.Collections.Generic;
using System.Linq;
using Fentafen.Reigns.Jalnenor;
using ReignsCore.DoD;
using Scaffold;
using UnityEngine;
using Xunit;
using static Fentafen.Reigns.Jalnenor.HeaderChangeType;

public class DeedsTests
{
	static int[] Offered => Services.Get<ObjectiveSelectionViewModel>().Selection.Select(s => s.index).ToArray();

	static HeaderChangeType[] Stages => Services.Get<DeedEffectManager>().HeaderStateChanges.Select(r => r.ChangeType).ToArray();

	static Dictionary<HeaderType, int> Change => Services.Get<DeedEffectManager>().HeaderStateChanges.Last().Header.Values;

	static int Header(Session game, HeaderType header) => game.Game.CurrentContext.GetHeaderValue(header);

	static string Loc(string key) => key.NameFromKeyword()[LocalisationUtil.CurrentLanguageIndex];

	// The reign ends by the mob, and the between-reigns screens (and the inn, when a song waits) lead to the deed selection.
	static void EndReignToSelection(Session game)
	{
		game.Die();
		game.ContinueThrough(AppStates.InterReign);
		if (game.State == AppStates.Orientation)
		{
			game.Type("click m_InnButton");
		}
		game.Type("wait 5");
	}

	// A new game's first reign ends, and its selection (the starter deeds, unlocked by that reign) is accepted.
	static Session SecondReign()
	{
		var game = new Session(Session.NewSaves());
		game.Type("click m_NewGameButton");
		EndReignToSelection(game);
		game.Type("click m_AcceptButton");
		game.Type("wait 3");
		return game;
	}

	// Yes answers on five known cards (none brings a header to its bound): the reign's days and the Sign Caster's stars after each.
	static List<(int Days, int Stars)> PlayFiveCards(Session game)
	{
		var after = new List<(int, int)>();
		foreach (var node in new[] { 2, 4, 5, 6, 3 })
		{
			game.Type($"node goto {node}");
			game.Answer("right");
			after.Add((game.Game.CurrentContext.GetTimeValue(TimeType.days), game.Game.CurrentGame.ObjectiveRatings[(int)ObjectiveType.deed_signs]));
		}
		return after;
	}

	[Fact]
	public void TheSelectionOffersThreeDeedsAndARerollReplacesTheHighlightedOne()
	{
		// Rerolls open once the starter deeds (Sign Caster, Killer's Trail, Long Bath) have three stars.
		using var game = SecondReign();
		PlayFiveCards(game);
		game.Type("node goto 2"); // the mob follows a story card, not the troll's fight that a draw may bring
		EndReignToSelection(game);
		Assert.Equal(AppStates.StartSelection, game.State);
		Assert.Contains($"m_RerollButtonTMP] {Loc("redraw_text")} (3)", game.Output);
		var offered = Offered;
		Assert.Equal(3, offered.Distinct().Count());

		game.Type("click DeedCard2");
		var shown = game.Type("click m_RerollButton") + game.Type("wait 2");
		var now = Offered;
		Assert.Equal(new[] { offered[0], offered[2] }, new[] { now[0], now[2] });
		Assert.DoesNotContain(now[1], offered);
		Assert.Contains("m_DeedTitleTMP] " + LocalisationUtil.LocalisationManager.GetObjectiveLoc(now[1]).GetTitle(), shown);
		Assert.Contains($"m_RerollButtonTMP] {Loc("redraw_text")} (2)", shown);

		game.Type("click m_AcceptButton");
		game.Type("wait 3");
		Assert.Equal(AppStates.Narrative, game.State);
		Assert.Equal(now.OrderBy(i => i), Enumerable.Range(0, 53).Where(i => game.Game.CurrentGame.ActiveDeedEffects[i]));
	}

	[Fact]
	public void LeftAndRightMoveBetweenTheDealtDeedsAsTheArrowsDo()
	{
		using var game = new Session(Session.NewSaves());
		game.Type("click m_NewGameButton");
		EndReignToSelection(game);
		var selected = Services.Get<ObjectiveSelectionViewModel>().selected;
		int first = selected.Value;

		var shown = game.Type("right");
		Assert.Equal(first + 1, selected.Value);
		Assert.Contains("m_DeedTitleTMP] " + LocalisationUtil.LocalisationManager.GetObjectiveLoc(Offered[first + 1]).GetTitle(), shown);
		game.Type("left");
		Assert.Equal(first, selected.Value);
	}

	[Fact]
	public void TheChosenDeedsActOnTheNextReignsAnswers()
	{
		using var game = SecondReign();
		Assert.Equal(new[] { 2, 3, 9 }, Offered.OrderBy(i => i));
		game.Type("node goto 2");
		var card = Services.Get<NodeManager>().nodeData.yes[2].values.Where(o => o.type == DataElementType.header).ToDictionary(o => (HeaderType)o.uid, o => o.value);

		// The Killer's Trail refuses a no to a human: the card stays, and a banner says why.
		Assert.Contains("m_HeaderBannerTMP] " + Loc("blocked_response_human_no"), game.Answer("left"));
		Assert.Equal(2, game.Game.CurrentNodeIndex);

		// The Long Bath halves every change to Humans (rounded to even); the other headers take the card's change.
		game.Answer("right");
		Assert.Equal(50 + Mathf.RoundToInt(card[HeaderType.human] * 0.5f), Header(game, HeaderType.human));
		Assert.Equal(50 + card[HeaderType.monster], Header(game, HeaderType.monster));
	}

	[Fact]
	public void TheHumanBlockLetsANoToTheMageAndTheElfBeAnswered()
	{
		using var game = new Session(Session.NewSaves());
		game.Type("click m_NewGameButton");
		game.Type("custom blocked_response_human_no 1");
		foreach (var node in new[] { 4, 5 })
		{
			game.Type($"node goto {node}");
			Assert.DoesNotContain(Loc("blocked_response_human_no"), game.Answer("left"));
			Assert.NotEqual(node, game.Game.CurrentNodeIndex);
		}
	}

	[Fact]
	public void ADeedsStarsRiseWithTheDaysOfTheReign()
	{
		using var game = SecondReign();
		var after = PlayFiveCards(game);

		// One star once a day has passed, two after more than two days, three after more than four.
		Assert.Equal(after.Select(a => a.Days > 4 ? 3 : a.Days > 2 ? 2 : 1), after.Select(a => a.Stars));
		Assert.Equal(new[] { 1, 2, 3 }, after.Select(a => a.Stars).Distinct());
		Assert.Contains((int)ObjectiveType.deed_signs, Services.Get<DeedEffectManager>().ObjectivesThreeStarredThisRun);
	}

	[Fact]
	public void TheHeaderChangePipelineRunsItsStagesInOrderWithImmunityCapAndSafetyNet()
	{
		using var game = new Session(Session.NewSaves());
		game.Type("click m_NewGameButton");
		game.Type("node goto 6");
		Assert.Equal(new[] { (HeaderType.nonhuman, 15), (HeaderType.sorcerer, -25) },
			Services.Get<NodeManager>().nodeData.yes[6].values.Select(o => ((HeaderType)o.uid, o.value)).OrderBy(c => c.Item1));
		game.Type("header set nonhuman 90");
		game.Type("header set sorcerer 25");
		game.Type("right");

		// Leaning previews the answer: the cap trims Nonhumans to land on 100, then the safety net stops Sorcerers at 10.
		Assert.Equal(new[] { FromCard, UniqueEffects, Normalisers, Multipliers, Cap, SafetyNet, Final }, Stages);
		Assert.Equal((10, -15), (Change[HeaderType.nonhuman], Change[HeaderType.sorcerer]));

		// Immunity to losses comes before the cap: Sorcerers lose nothing, so the net has nothing to catch.
		game.Type("custom T_Negative_Any_Immunity 1");
		Assert.Equal(new[] { FromCard, UniqueEffects, Normalisers, Multipliers, Immunity, Cap, Final }, Stages);
		Assert.Equal((10, 0), (Change[HeaderType.nonhuman], Change[HeaderType.sorcerer]));

		// Without a bound in reach only the immunity acts; the answer applies the final changes and uses the immunity's turn.
		game.Type("header set nonhuman 50");
		Assert.Equal(new[] { FromCard, UniqueEffects, Normalisers, Multipliers, Immunity, Final }, Stages);
		game.Type("right");
		Assert.Equal((65, 25), (Header(game, HeaderType.nonhuman), Header(game, HeaderType.sorcerer)));
		Assert.Equal(0, game.Game.CurrentContext.GetCustomVarValue(CustomType.T_Negative_Any_Immunity));
	}

	[Fact]
	public void EveryDeedEffectSwitchesOnAndOffFromTheConsoleAndPlayGoesOn()
	{
		using var game = new Session(Session.NewSaves());
		game.Type("click m_NewGameButton");
		var data = game.Game.ObjectiveData;
		var ids = game.Type("deedeffect ids");
		Assert.All(Enumerable.Range(0, 53).Where(i => data.valid[i]), i => Assert.Contains($"{i}: {data.uid[i]}", ids));

		var deeds = Enumerable.Range(2, 51).ToArray();
		Assert.All(deeds, i => Assert.Contains($"Added deed effect: #{i}: {data.uid[i]}", game.Type($"deedeffect add {i}")));
		Assert.DoesNotContain("Exception", game.Answer("right") + game.Answer("left") + game.Answer("right"));
		Assert.All(deeds, i => Assert.Contains($"Removed deed effect: #{i}: {data.uid[i]}", game.Type($"deedeffect remove {i}")));
		Assert.DoesNotContain(true, game.Game.CurrentGame.ActiveDeedEffects);
	}

	// Every deed of the content set unlocked; each reign's three are then marked three-starred, so the next selection deals three others.
	[Fact]
	public void EveryDeedIsDealtAtTheSelectionThenPlaysAndIsReviewedWithItsStars()
	{
		using var game = new Session(Session.NewSaves());
		game.Type("click m_NewGameButton");
		var state = game.Game.CurrentGame;
		var deeds = Enumerable.Range(0, 53).Where(i => game.Game.ObjectiveData.valid[i]).ToArray();
		foreach (var i in deeds)
		{
			state.ObjectivesState[i] = 1;
		}
		var reviewed = new List<int>();
		EndReignToSelection(game);
		while (reviewed.Count < deeds.Length)
		{
			var dealt = Offered;
			Assert.Empty(dealt.Intersect(reviewed));
			reviewed.AddRange(dealt);
			game.Type("click m_AcceptButton");
			game.Type("wait 3");
			foreach (var i in dealt)
			{
				state.ObjectiveRatings[i] = 3;
			}
			int start = game.Output.Length;
			game.Type("node goto 2");
			EndReignToSelection(game);
			Assert.All(dealt, i => Assert.Contains("m_CardTitleTMP] " + LocalisationUtil.LocalisationManager.GetObjectiveLoc(i).GetTitle(), game.Output.Substring(start)));
		}
		Assert.Equal(deeds, reviewed.Order());
		Assert.DoesNotContain("Exception", game.Output);
	}

	// The compendium's deeds page lists every deed, revealing the unlocked ones, and an unlocked one opens its details.
	[Fact]
	public void TheCompendiumListsEveryDeedAndShowsAnUnlockedOnesDetails()
	{
		using var game = SecondReign();
		var compendium = Services.Get<CompendiumViewModel>();
		var loc = LocalisationUtil.LocalisationManager;
		game.Type("click m_CompendiumButton");
		var list = game.Type("click m_DeedsButton");
		var items = HeadlessHost.AllGameObjects.Select(g => g.GetComponent<DeedElementView>()).Where(v => v != null && v.gameObject.activeInHierarchy).ToList();
		Assert.Equal(compendium.GetDeeds(), items.Select(v => v.DeedID));
		// Every deed is listed; the locked ones hide their texts.
		Assert.All(compendium.GetDeeds(), d => Assert.Equal(compendium.IsDeedUnlocked(d),
			list.Contains($"Deed #{(int)d}: {d}/m_RevealedPanel/m_NameLabel] {loc.GetObjectiveLoc((int)d).GetTitle()}")));

		// The Sign Caster (unlocked by the first reign) opens its details page.
		var details = game.Type("click Deed #2: deed_signs");
		Assert.Equal(CompendiumViewModel.CompendiumState.DeedDetails, compendium.CurrentState);
		Assert.Contains("compendium.deed.details/m_Item/m_NameLabel] " + loc.GetObjectiveLoc(2).GetTitle(), details);
		Assert.Contains("compendium.deed.details/m_Item/m_EffectLabel] " + loc.GetObjectiveLoc(2).GetEffect(), details);
	}
}
