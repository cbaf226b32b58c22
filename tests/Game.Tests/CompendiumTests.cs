// The compendium's and the settings' jobs: opened during a reign and from the title, through the game's own views.
using System.Collections.Generic;
using System.Linq;
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using Scaffold.Audio;
using Xunit;
using State = Fentafen.Reigns.Jalnenor.CompendiumViewModel.CompendiumState;

public class CompendiumTests
{
	/// <summary>
	/// Resolved from Services on every access, so it always follows the current session.
	/// </summary>
	static CompendiumViewModel Compendium => Services.Get<CompendiumViewModel>();

	// Dies once by the human header, then starts the next reign.
	static Session SecondReign()
	{
		var game = new Session(Session.NewSaves());
		game.Type("click m_NewGameButton");
		game.Die();
		game.ContinueThrough(AppStates.InterReign);
		game.Type("wait 5");
		game.Type("click m_AcceptButton");
		game.Type("wait 3");
		return game;
	}

	[Fact]
	public void TheCompendiumOpensDuringAReignAndCountsThePlayFromItsFirstOpen()
	{
		using var game = SecondReign();
		Assert.Equal(AppStates.Narrative, game.State);
		var stats = game.Type("click m_CompendiumButton");
		Assert.Equal(State.Stats, Compendium.CurrentState);
		// The single death from SecondReign gives the count of 1.
		Assert.Contains($"Deaths 1/{Compendium.GetDeaths().Count()}", stats);
		Assert.Contains($"Characters {Compendium.GetBearersMet().Count()}/{Compendium.GetBearers().Count()}", stats);
		Assert.Contains($"Deeds {Compendium.GetDeedsUnlocked().Count()}/{Compendium.GetDeeds().Count()}", stats);
		Assert.Contains($"Victories {Compendium.GetCombatsWon().Count()}/{Compendium.GetCombats().Count()}", stats);
		// The first high score is taken as the best and must be printed in the HighScore1 row.
		var best = Services.Get<HighScoreManager>().HighScores.First();
		Assert.Contains($"HighScore1/m_NameLabel] {best.Days} days", stats);

		game.Type("click m_DeathsButton");
		Assert.Equal(State.Deaths, Compendium.CurrentState);
		var met = Compendium.GetDeathsMet().Single();
		var unmet = Compendium.GetDeaths().First(d => d != met);
		// Clicking a death not yet met must leave the page on Deaths; only a met death opens its
		// details.
		game.Type($"click Death #{(int)unmet}: {unmet}");
		Assert.Equal(State.Deaths, Compendium.CurrentState);
		var details = game.Type($"click Death #{(int)met}: {met}");
		Assert.Equal(State.DeathDetails, Compendium.CurrentState);
		Assert.Contains("compendium.death.details/m_Item/m_NameLabel] " + LocalisationUtil.LocalisationManager.GetDeathLoc((int)met).GetTitle(), details);

		// Two backs unwind DeathDetails to Deaths, then Deaths to Stats.
		game.Type("click m_BackButton");
		game.Type("click m_BackButton");
		Assert.Equal(State.Stats, Compendium.CurrentState);

		game.Type("click m_CloseButton");
		Assert.False(Compendium.IsOpen);
		// After closing, an answer must still advance the card, so the compendium no longer holds
		// the input.
		var node = game.Game.CurrentNodeIndex;
		game.Answer("right");
		Assert.NotEqual(node, game.Game.CurrentNodeIndex);
	}

	[Fact]
	public void TheActiveDeedsPageListsTheReignsDeedsAndShowsTheChosenOne()
	{
		using var game = SecondReign();
		var deeds = Services.Get<ObjectiveSelectionViewModel>().Selection;
		// A reign offers three deeds; ActiveDeed3 shows the one at index 2.
		Assert.Equal(3, deeds.Length);
		game.Type("click m_CompendiumButton");
		Assert.Contains("m_TitleLabel] " + deeds[0].title, game.Type("click Tab #1: ActiveDeeds"));
		Assert.Equal(State.ActiveDeeds, Compendium.CurrentState);
		var chosen = game.Type("click ActiveDeed3");
		Assert.Contains("m_EffectLabel] " + deeds[2].effect, chosen);
		Assert.Contains("m_ObjectiveLabel] " + deeds[2].objective, chosen);
	}

	[Fact]
	public void TheNarrativeHeadersButtonOpensTheCompendiumInTheNextReignToo()
	{
		using var game = SecondReign();
		game.Type("click m_HeaderButton");
		Assert.Equal(State.Stats, Compendium.CurrentState);
	}

	[Fact]
	public void TitleSettingsChangeAVolumeAndTheLanguageAndResetAPanel()
	{
		using var game = new Session(Session.NewSaves());
		game.Type("click m_SettingsButton");
		// Keeps the Volumes dictionary and reads it after each command, so the test relies on it
		// being updated in place.
		var volumes = ((SfxManager)Services.Get<ISfxManager>()).Volumes;
		game.Type("volume_music 0.3");
		Assert.Equal(0.3f, volumes["music"]);
		game.Type("click m_ResetButton");
		// Reset must restore the panel's default music volume, compared exactly.
		Assert.Equal(0.7079458f, volumes["music"]);

		game.Type("language fr");
		Assert.Contains("m_NewGameButton] Nouvelle partie", game.Type("click m_BackButton"));
	}

	[Fact]
	public void MainMenuInTheCompendiumsSettingsAsksThenReturnsToTheTitle()
	{
		using var game = new Session(Session.NewSaves());
		game.Type("click m_NewGameButton");
		game.Type("click m_CompendiumButton");
		game.Type("click Tab #2: Settings");
		// The prompt is expected in English, and the app stays in Narrative until the quit is
		// confirmed.
		Assert.Contains("Quit the game?", game.Type("click m_MainMenuButton"));
		Assert.Equal(AppStates.Narrative, game.State);
		game.Type("click ConfirmationItem: mainmenu_quit");
		Assert.Equal(AppStates.Title, game.State);
	}

	[Fact]
	public void SettingsSurviveARestart()
	{
		var saves = Session.NewSaves();
		using (var game = new Session(saves))
		{
			// Settings are changed on the title; the second session on the same saves must load
			// them.
			game.Type("language fr");
			game.Type("volume_sfx 0.25");
		}

		using (var game = new Session(saves))
		{
			Assert.Contains("m_NewGameButton] Nouvelle partie", game.Output);
			Assert.Equal(0.25f, ((SfxManager)Services.Get<ISfxManager>()).Volumes["sfx"]);
			}
	}

	[Fact]
	public void PagesStackUnderTopPagesAndClosingIsSilentOnce()
	{
		using var game = new Session(Session.NewSaves());
		var steps = new List<(State, bool)>();
		// Records every state change with its direction, forwards being true for GoTo and Open.
		Compendium.StateChanged += (state, forwards) => steps.Add((state, forwards));

		Compendium.Open();
		Compendium.GoTo(State.Deaths);
		Compendium.GoTo(State.DeathDetails);
		Compendium.GoBack();
		Assert.Equal(State.Deaths, Compendium.CurrentState);

		// Settings does not stack on Deaths: going back from it gives None rather than Deaths, and
		// the compendium is still open.
		Compendium.GoTo(State.Settings);
		Compendium.GoBack();
		Assert.Equal(State.None, Compendium.CurrentState);
		Assert.True(Compendium.IsOpen);
		// This back from None fires no StateChanged event, as the expected list shows.
		Compendium.GoBack();

		Compendium.Open();
		Compendium.Close();
		// The second Close fires no event, so only one (None, false) follows the last Open.
		Compendium.Close();
		Assert.False(Compendium.IsOpen);
		Assert.Equal(new[] { (State.Stats, true), (State.Deaths, true), (State.DeathDetails, true), (State.Deaths, false), (State.Settings, true),
			(State.None, false), (State.Stats, true), (State.None, false) }, steps);
	}

	[Fact]
	public void AMissingTranslationFallsBackToEnglishMarkedWithItsLanguage()
	{
		using var game = new Session(Session.NewSaves());
		var label = new RosettaPebble("mainmenu_newgame");
		// German has no text for this key, so the English text is shown marked with "[de] ".
		LocalisationUtil.SetLanguageIndex((int)SupportedLanguages.de);
		Assert.Equal("[de] New Game", label.GetValue());
		// With the language forced by the override, the English fallback is not used.
		label.SetLanguageOverride((int)SupportedLanguages.de);
		Assert.Equal("", label.GetValue());
		label.SetLanguageOverride((int)SupportedLanguages.fr);
		Assert.Equal("Nouvelle partie", label.GetValue());

		// Out-of-range indexes are clamped: 99 gives the last language and -1 gives the first.
		LocalisationUtil.SetLanguageIndex(99);
		Assert.Equal(LocalisationUtil.LanguageCount - 1, LocalisationUtil.CurrentLanguageIndex);
		LocalisationUtil.SetLanguageIndex(-1);
		Assert.Equal(0, LocalisationUtil.CurrentLanguageIndex);
	}
}
