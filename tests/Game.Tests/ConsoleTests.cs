// The console's jobs: each command, the console variables and the debug monitors, typed as lines at the running game.
using System.Linq;
using System.Text.RegularExpressions;
using Fentafen.Reigns.Jalnenor;
using Fentafen.Reigns.Jalnenor.Combat;
using Scaffold;
using Xunit;

public class ConsoleTests
{
	// A new reign's first card, its game and what the console prints for each line (terminal colours left out).
	static Session NewReign() { var game = new Session(Session.NewSaves()); game.Type("click m_NewGameButton"); return game; }

	static string Type(Session game, string line) => Regex.Replace(game.Type(line), "\u001b\\[[0-9;]*m", "");

	[Fact]
	public void AppStateListsTheStatesAndSwitchesToOne()
	{
		using var game = NewReign();
		Assert.Contains("StartSelection", Type(game, "appstate list"));
		Assert.Contains("Switching state to 'Title'", Type(game, "appstate Title"));
		Assert.Equal(AppStates.Title, game.State);
		// State names are case-sensitive: "Title" switches, "title" is reported as unknown.
		Assert.Contains("Unknown AppState: title", Type(game, "appstate title"));
	}

	[Fact]
	public void BearersSetsABearerMetAndUnlocked()
	{
		using var game = NewReign();
		// A bearer can be named or given by index; astrologer is #3, so "unlock 3" acts on the
		// same bearer and sets its value to 1.
		Assert.Contains("#3: astrologer: Locked (0) | Met", Type(game, "bearers met astrologer"));
		Assert.True(Services.Get<CompendiumViewModel>().HasMetBearer(BearerType.astrologer));
		Assert.Contains("#3: astrologer: Unlocked (1)", Type(game, "bearers unlock 3"));
		Assert.Equal(1, game.Game.CurrentContext.bearer[3].value);
		Assert.Contains("Unknown BearerID: Foo", Type(game, "bearers lock Foo"));
	}

	[Fact]
	public void CombatStartsAFightOnlyAgainstAMonsterThatHasOne()
	{
		using var game = NewReign();
		var combats = Services.Get<MinigameManager>().AllCombats.Select(c => c.Id.ToString()).ToArray();
		// The listing's first non-empty lines must match AllCombats in order; Take ignores any
		// lines after them.
		Assert.Equal(combats, Type(game, "combat list").Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Take(combats.Length));
		Assert.Contains("Unknown monsterID: 'Foo'", Type(game, "combat Foo"));
		// "end" is a known monster id with no combat, which gets its own message.
		Assert.Contains("No combat exists for monsterID: 'end'", Type(game, "combat end"));
		Assert.Contains($"Starting combat with {combats[0]}", Type(game, "combat " + combats[0]));
		Assert.Equal(AppStates.Combat, game.State);
	}

	[Fact]
	public void CustomReadsAndSetsACustomVariable()
	{
		using var game = NewReign();
		Assert.Contains("advancedfishing set to 4", Type(game, "custom advancedfishing 4"));
		Assert.Equal(4, game.Game.CurrentContext.GetCustomVarValue(CustomType.advancedfishing));
		Assert.Contains("advancedfishing = 4", Type(game, "custom advancedfishing"));
		// Two words are a name and a value, so "get" is taken as the name.
		Assert.Contains("Unknown CustomID: get", Type(game, "custom get level"));
	}

	[Fact]
	public void DeathsMarksDeathsMetAndResetsThem()
	{
		using var game = NewReign();
		// end_bakery is death #3, so DeathsMet[3] is set; "reset all" lists it again as it clears
		// every entry.
		Assert.Contains("#3: end_bakery", Type(game, "deaths met end_bakery"));
		Assert.True(game.Game.CurrentGame.DeathsMet[3]);
		Assert.Contains("#3: end_bakery", Type(game, "deaths reset all"));
		Assert.DoesNotContain(true, game.Game.CurrentGame.DeathsMet);
	}

	[Fact]
	public void DeedEffectAddsAndRemovesADeedOfTheRun()
	{
		using var game = NewReign();
		var deeds = game.Game.ObjectiveData;
		// Uses the first valid deed; the ActiveDeedEffects array is kept and read after each
		// command, so it is expected to change in place.
		int index = System.Array.IndexOf(deeds.valid, true);
		var active = game.Game.CurrentGame.ActiveDeedEffects;
		Assert.Contains($"Added deed effect: #{index}: {deeds.uid[index]}", Type(game, "deedeffect add " + deeds.uid[index]));
		Assert.True(active[index]);
		// Only one effect was added, so removeall reports 1.
		Assert.Contains("1 deed effects removed", Type(game, "deedeffect removeall"));
		Assert.False(active[index]);
		Assert.Contains("Unknown deed effect: Foo", Type(game, "deedeffect remove Foo"));
	}

	[Fact]
	public void EndingPlaysTheNamedEnding()
	{
		using var game = NewReign();
		Assert.Contains("#1: GeraltTrue", Type(game, "ending list"));
		Assert.Contains("Unknown AppState: Foo", Type(game, "ending Foo"));
		Assert.Contains("Running ending 'DandelionTrue'", Type(game, "ending DandelionTrue"));
		Assert.Equal(EndingType.DandelionTrue, Services.Get<EndingViewModel>().CurrentEnding);
		Assert.Equal(AppStates.Ending, game.State);
	}

	[Fact]
	public void NodeJumpsToAValidNodeOnly()
	{
		using var game = NewReign();
		// Picks node 4 when the reign already sits on node 3, so the jump always moves to another
		// node.
		int target = game.Game.CurrentNodeIndex == 3 ? 4 : 3;
		Assert.Contains($"Goto node ID: {target} success", Type(game, $"node goto {target}"));
		Assert.Equal(target, game.Game.CurrentNodeIndex);
		Assert.Contains("Invalid node ID: 999", Type(game, "node goto 999"));
	}

	[Fact]
	public void HeaderSetsEveryHeaderAtOnce()
	{
		using var game = NewReign();
		// "all" sets every header; monster is header #3 and moves from 50 to 40, and sorcerer is
		// checked at 40 too.
		Assert.Contains("#3: Setting monster to 40 (from 50)", Type(game, "header set all 40"));
		Assert.Equal(40, game.Game.CurrentContext.GetHeaderValue(HeaderType.sorcerer));
		Assert.Contains("Unknown HeaderID: foo", Type(game, "header get foo"));
	}

	[Fact]
	public void SongPuzzleRevealsThePuzzlesAndListsTheAvailableOnes()
	{
		using var game = NewReign();
		// A new reign has no song puzzles available; after revealall every puzzle with a state
		// above 0 must be listed as "Name - (index)".
		Assert.Contains("NONE AVAILABLE", Type(game, "songpuzzle available"));
		Assert.Contains("All song puzzles now available", Type(game, "songpuzzle revealall"));
		var state = game.Game.CurrentGame.SongPuzzleState;
		var shown = Type(game, "songpuzzle available");
		Assert.All(Enumerable.Range(0, state.Length).Where(i => state[i] > 0), i => Assert.Contains($"{(SongPuzzleType)i} - ({i})", shown));
		Assert.Contains("Invalid songpuzzleID", Type(game, "songpuzzle reveal x"));
	}

	[Fact]
	public void VictoriesMarksCombatsWonAndResetsThem()
	{
		using var game = NewReign();
		// leshen is combat #81, so CombatWins[81] is set.
		Assert.Contains("#81: leshen", Type(game, "victories won leshen"));
		Assert.True(game.Game.CurrentGame.CombatWins[81]);
		Type(game, "victories reset all");
		Assert.DoesNotContain(true, game.Game.CurrentGame.CombatWins);
	}

	[Fact]
	public void ConsoleVariablesSetTheLanguageAndTheCombatAccessibility()
	{
		using var game = NewReign();
		var shown = Type(game, "language fr");
		Assert.Contains("language = fr", shown);
		// Switching language reprints the current card's question in French.
		Assert.Contains(LocalisationUtil.LocalisationManager.GetNodeLoc(game.Game.CurrentNodeIndex).GetQuestion(), shown);
		Assert.Contains("'xx' is not one of", Type(game, "language xx"));
		Assert.Contains("combat_speed = 1", Type(game, "combat_speed 2"));
		Assert.Contains("combat_skip = true", Type(game, "combat_skip true"));
		// With combat_skip on, leshen's combat is expected to be skipped.
		Assert.True(Services.Get<MinigameManager>().IsToBeSkipped(BearerType.leshen));
	}

	[Fact]
	public void EachDebugMonitorShowsTheGamesCurrentValues()
	{
		using var game = NewReign();
		var listed = Type(game, "monitor");
		// Each monitor id must appear in the listing as "id - ".
		foreach (var id in ("achievements app bearers combat customvars deedeffects deeds game_model headers links narrative_inputs node_info node_outcome.Load " +
			"node_outcome.Yes node_outcome.No onboarding region reputation song_puzzles times tints victories view_model").Split(' '))
			Assert.Contains(id + " - ", listed);

		// One answer moves the reign to day 1, which the times monitor must show.
		game.Answer("right");
		Type(game, "header set human 30");
		Type(game, "custom advancedfishing 4");
		int node = game.Game.CurrentNodeIndex;
		Assert.Contains("human 30 | nonhuman", Type(game, "monitor headers"));
		Assert.Contains($"Node Index: {node}", Type(game, "monitor game_model"));
		Assert.Contains($"Node Info: [{node}]", Type(game, "monitor node_info"));
		Assert.Contains("days 1", Type(game, "monitor times"));
		Assert.Contains("advancedfishing=4", Type(game, "monitor customvars"));
		Assert.Contains("State: Narrative", Type(game, "monitor app"));
		Assert.Contains(LocalisationUtil.LocalisationManager.GetNodeLoc(node).GetQuestion(), Type(game, "monitor view_model"));
	}
}
