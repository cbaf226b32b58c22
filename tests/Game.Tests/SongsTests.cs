// After a reign, orientation and the song map, the tourney song puzzle, its ending, and the rules they rest on.
using System.Linq;
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using Xunit;

public class SongsTests
{
	const int Tourney = (int)SongPuzzleType.tourney;

	// A first reign ended by the angry mob (the tourney's last answer) after the Sign Caster, one of its first answers, was
	// three-starred: the deeds' own star ratings are another area's job, so the rating is set here.
	static Session TourneyAvailable()
	{
		var game = new Session(Session.NewSaves());
		game.Type("click m_NewGameButton");
		game.Game.CurrentGame.ObjectivesState[2] = 1;
		game.Game.CurrentGame.ObjectiveRatings[2] = 3;
		EndReign(game);
		return game;
	}

	// The human header at its bound: the angry mob's death card, answered, ends the reign; its screens are continued through.
	static void EndReign(Session game, bool continueThrough = true)
	{
		game.Die();
		if (continueThrough) game.ContinueThrough(AppStates.InterReign);
	}

	// Clicks the carousel card showing that deed or death (the cards are dealt in a random order).
	static string Pick(Session game, string shown, string id)
	{
		var name = shown.Split(new[] { ", ", "\n" }, System.StringSplitOptions.None).Last(n => n.EndsWith(": " + id)).Split("clickable: ").Last().Trim();
		return game.Type("click " + name);
	}

	// Waits for the continue prompt, then continues; returns what was shown.
	static string Continue(Session game, float wait = 8) => game.Type($"wait {wait}") + game.Type("continue");

	// From orientation, through the map, to the tourney's first step with its deeds dealt.
	static string OpenTourney(Session game)
	{
		Continue(game, 3);
		game.Type("click m_SongMapButton");
		game.Type("wait 8");
		game.Type("click MapNode #0: tourney");
		// The dandelion's and the intro's texts, then the first song's tutorial banner, each continued.
		return game.Type("click m_ConfirmButton") + Continue(game, 15) + Continue(game) + Continue(game) + game.Type("wait 8");
	}

	[Fact]
	public void AReignsEndShowsItsScoreThenOrientationAndTheSongMap()
	{
		using var game = TourneyAvailable();
		Assert.Contains("m_ScoreTMP] " + Services.Get<InterReignViewModel>().RunScore, game.Output);
		Assert.Equal(AppStates.Orientation, game.State);
		Assert.Contains("m_PerformancesText] One performance awaits", game.Output);
		Assert.Contains("A song is ready to be sung.", game.Output);

		Continue(game, 3);
		var map = game.Type("click m_SongMapButton") + game.Type("wait 8");
		Assert.Equal(AppStates.SongMap, game.State);
		Assert.Contains("m_HeaderText] Where will you sing?", map);
		Assert.Contains("m_HeaderText] The Great Tourney", game.Type("click MapNode #0: tourney"));
		game.Type("click m_BackButton");
		Assert.Equal(AppStates.Orientation, game.State);
	}

	[Fact]
	public void TheTourneyAnsweredRightGivesItsRewardDeedThenItsEndingAndTheTitle()
	{
		using var game = TourneyAvailable();
		var shown = OpenTourney(game);
		Assert.Contains("m_Label] A tourney in the capital!", shown);
		Assert.Contains("m_Label] First verse: which deed kept you longest on the throne?", shown);

		Pick(game, shown, "deed_signs");
		Assert.Contains("Long did the ruler reign", game.Type("click m_ConfirmButton"));
		Assert.Contains("m_Label] Last verse: how did your reign end?", Continue(game, 3) + game.Type("wait 8"));

		Pick(game, game.Output, "end_commonerlow");
		game.Type("click m_ConfirmButton");
		shown = Continue(game, 3) + game.Type("wait 15");
		Assert.Contains("m_RewardNameTMP] Gone Fishing", shown);
		game.Game.CurrentGame.ObjectivesState[13] = 0; // the level-ups may have drawn it already
		Continue(game, 3);
		Continue(game, 3);
		Assert.Equal(1, game.Game.CurrentGame.ObjectivesState[13]);
		Assert.Equal(2, game.Game.CurrentGame.SongPuzzleState[Tourney]);
		Assert.Equal(AppStates.Ending, game.State);

		shown = game.Output + Continue(game) + Continue(game) + Continue(game) + game.Type("wait 8");
		Assert.Contains("m_GameOverTMP] The song is sung", shown);
		Assert.Contains("m_CutsceneTMP] And so the tale lives on.", shown);
		Assert.Equal(EndingType.GeraltTrue, Services.Get<EndingViewModel>().CurrentEnding);
		Assert.Equal(AppStates.Title, game.State);
		game.Type("click m_ContinueButton");
		Assert.Equal(AppStates.Narrative, game.State);
	}

	[Fact]
	public void EveryThemeEndingShowsItsTextThenTheTitleWhoseContinueStartsAReign()
	{
		using var game = new Session(Session.NewSaves());
		game.Type("click m_NewGameButton");
		foreach (var (ending, key) in new[] { (3, "ending_text_true"), (4, "ending_text_romantic"), (5, "ending_text_tragic"), (0, "") })
		{
			var shown = game.Type($"ending {ending}") + game.Type("wait 5");
			Assert.Contains("m_ThemeEndingTMP] " + LocalisationUtil.LocalisationManager.GetGeneralLoc(key).GetValue(), shown);
			game.ContinueThrough(AppStates.Ending);
			Assert.Equal(AppStates.Title, game.State);
			game.Type("click m_ContinueButton");
			Assert.Equal(AppStates.Narrative, game.State);
		}
	}

	[Fact]
	public void AWrongAnswerFailsTheTourneyAndLocksItOut()
	{
		using var game = TourneyAvailable();
		Pick(game, OpenTourney(game), "deed_bearers");
		Assert.Equal(48, Services.Get<SongPuzzleViewModel>().SelectedCarouselItemIndex);

		Assert.Contains("m_Label] The crowd boos you off the stage.", game.Type("click m_ConfirmButton") + game.Type("wait 8"));
		Continue(game, 3);
		Assert.Equal(2, game.Game.CurrentGame.SongPuzzleLockState[Tourney]);
		Assert.Equal(1, game.Game.CurrentGame.SongPuzzleState[Tourney]);
		Assert.Equal(AppStates.StartSelection, game.State);
	}

	[Fact]
	public void ATourneyIsOfferedOnlyForAThreeStarredDeedAndADeathAmongItsAnswersAndNotWhileLockedOut()
	{
		using var game = new Session(Session.NewSaves());
		game.Type("click m_NewGameButton");
		var state = game.Game.CurrentGame;
		int Offered() { game.Game.DetermineAvailableSongPuzzles(); return state.SongPuzzleState[Tourney]; }
		Assert.Contains("tourney - (12)", game.Type("songpuzzle ids"));

		game.Type("deaths met end_commonerlow");
		Assert.Equal(0, Offered()); // no deed three-starred
		(state.ObjectivesState[10], state.ObjectiveRatings[10]) = (1, 3);
		Assert.Equal(0, Offered()); // a three-starred deed, but not one of its answers
		(state.ObjectivesState[47], state.ObjectiveRatings[47]) = (1, 3);
		game.Type("deaths reset all");
		game.Type("deaths met 9");
		Assert.Equal(0, Offered()); // a death met, but not one of its answers

		Assert.Contains("tourney - (12)", game.Type("songpuzzle reveal 12") + game.Type("songpuzzle available"));
		Assert.Equal(1, Services.Get<SongPuzzleViewModel>().GetNumAvailablePuzzles());
		state.SongPuzzleLockState[Tourney] = 1;
		Assert.Equal(0, Services.Get<SongPuzzleViewModel>().GetNumAvailablePuzzles());
		EndReign(game);
		Assert.Equal(0, state.SongPuzzleLockState[Tourney]);
		Assert.Equal(AppStates.Orientation, game.State);
	}

	[Fact]
	public void AReignScoresItsRecordTimesItsMultiplierAndANewDeathEarnsMore()
	{
		int Score(bool deathMetBefore)
		{
			using var game = new Session(Session.NewSaves());
			game.Type("click m_NewGameButton");
			if (deathMetBefore) game.Type("deaths met end_commonerlow");
			EndReign(game, false);
			var record = game.Game.CurrentRunRecord.RunRecordEntries;
			var vm = Services.Get<InterReignViewModel>();
			Assert.Equal(1f + record.Sum(e => e.mult), vm.RunMultiplier);
			Assert.Equal((int)(record.Sum(e => e.xp + e.newBonus) * vm.RunMultiplier), vm.RunScore);
			return vm.RunScore;
		}

		Assert.Equal(100, Score(false) - Score(true));
	}
}
