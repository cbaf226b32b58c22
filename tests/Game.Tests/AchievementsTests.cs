// Achievements, banners, the first reign's tutorial and the confirmation dialog, played from the start.
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using Scaffold.Achievements;
using UnityEngine;
using Xunit;

public class AchievementsTests
{
	/// <summary>
	/// Reads a general localisation entry in the current language, so the assertions follow
	/// whatever language the session has set rather than fixed English text.
	/// </summary>
	static string Loc(string key) => LocalisationUtil.LocalisationManager.GetGeneralLoc(key).GetValue();

	/// <summary>
	/// Loads the achievement asset by its resource id and asks the achievements manager registered
	/// in Services whether it is complete.
	/// </summary>
	static bool Complete(string id) =>
		Services.Get<IAchievementsManager>().IsComplete(Resources.Load<Achievement>(id));

	// Brings the current reign to its death card and answers it; returns what was shown.
	static string Die(Session game) => game.Die() + game.Type("wait 3");

	// From the between-reigns screens to the next reign's first card.
	static void NextReign(Session game)
	{
		game.ContinueThrough(AppStates.InterReign);
		game.Type("wait 5");
		game.Type("click m_AcceptButton");
		game.Type("wait 3");
	}

	[Fact]
	public void AFirstDeathShowsItsNewDeathBanner()
	{
		using var game = new Session(Session.NewSaves());
		game.Type("click m_NewGameButton");
		// Pushes the human header to -50 so the next answer lands on a death card; the shown
		// banner is then checked against that death.
		game.Type("header set human -50");
		var shown = game.Answer("right");

		// Finds the death by the position of the current node in DeathData.nodeIndex and takes
		// that death's localised title.
		var death = LocalisationUtil.LocalisationManager.GetDeathLoc(System.Array.IndexOf(game.Game.DeathData.nodeIndex, game.Game.CurrentNodeIndex));
		Assert.Contains("m_AchievementNameTMP] " + death.GetTitle(), shown);
		Assert.Contains("m_AchievementTypeTMP] " + Loc("banner_new_death"), shown);
		// The count starts at 1 because this is the first death met in the new saves.
		Assert.Contains("m_AchievementCountTMP] 1/", shown);
	}

	[Fact]
	public void AReignShorterThanFiveDaysAfterTheFirstCompletesItsAchievementAndTheServiceKeepsIt()
	{
		var saves = Session.NewSaves();
		using (var game = new Session(saves))
		{
			game.Type("click m_NewGameButton");
			Die(game);
			Assert.False(Complete("SurviveLessThan5Days")); // the first game over does not count
			NextReign(game);
			Assert.Equal(AppStates.Narrative, game.State);

			var shown = Die(game);
			Assert.Contains("m_PebbleName] " + Loc("achievement_short_reign"), shown);
			Assert.True(Complete("SurviveLessThan5Days"));
		}

		// A second session on the same saves checks that the completed achievement was kept.
		using (var game = new Session(saves))
		{
			Assert.True(Complete("SurviveLessThan5Days"));
		}
	}

	[Fact]
	public void TheFirstReignsTutorialBannerWaitsForContinue()
	{
		using var game = new Session(Session.NewSaves());
		var shown = game.Type("click m_NewGameButton");
		// The tutorial text's [[ and ]] markers are expected to appear as bold tags.
		Assert.Contains("m_TutorialTextTMP] " + Loc("onboarding_reignsvalues_popup").Replace("[[", "<b>").Replace("]]", "</b>"), shown);

		// The banner stays active through the wait; only the continue command dismisses it.
		game.Type("wait 10");
		Assert.True(Services.Get<BannerManager>().TutorialActive);
		Assert.True(Services.Get<NarrativeInputsTutorial>().gameObject.activeSelf); // the card sways after 7 idle seconds
		game.Type("continue");
		game.Type("wait 2");
		Assert.False(Services.Get<BannerManager>().TutorialActive);

		// Answering the card is expected to hide the sway hint.
		game.Type("left");
		Assert.False(Services.Get<NarrativeInputsTutorial>().gameObject.activeSelf);
	}

	[Fact]
	public void QuitOnTheTitleAsksCancelKeepsTheGameAndConfirmQuits()
	{
		using var game = new Session(Session.NewSaves());
		var shown = game.Type("click m_QuitButton");
		Assert.Contains("m_Label] " + Loc("mainmenu_confirm_quit"), shown);
		Assert.Contains("m_CancelButton, ConfirmationItem: mainmenu_quit", shown);

		// Cancel must close the dialog, request no quit and leave the app on Title.
		game.Type("click m_CancelButton");
		Assert.False(Services.Get<ConfirmationDialogViewModel>().IsOpen);
		Assert.False(HeadlessHost.QuitRequested);
		Assert.Equal(AppStates.Title, game.State);

		game.Type("click m_QuitButton");
		// The confirm button is addressed by its item's localisation key.
		game.Type("click ConfirmationItem: mainmenu_quit");
		Assert.True(HeadlessHost.QuitRequested);
	}

	[Fact]
	public void ThePlatformAchievementsButtonStaysHiddenOffMobile()
	{
		using var game = new Session(Session.NewSaves());
		Assert.DoesNotContain("m_AchievementsButton", game.Output);
		// Also checks every object's active state, so a button that exists but is inactive still
		// passes.
		Assert.DoesNotContain(HeadlessHost.AllGameObjects, go => go != null && go.name == "m_AchievementsButton" && go.activeInHierarchy);
	}

	[Fact]
	public void AchievementsCompleteFromThePlayEventsTheirConditionsWaitFor()
	{
		using var game = new Session(Session.NewSaves());
		game.Type("click m_NewGameButton");

		// A bearer change checks the bearers met.
		game.Type("bearers met all");
		Assert.False(Complete("AllBearersMet"));
		game.Answer("right");
		Assert.True(Complete("AllBearersMet"));

		// A reign's end checks the deaths met, the level and the reign's length.
		game.Type("deaths met all");
		// Level 19 completes Level19 but not LevelMax, and a single death is far from the
		// 100-death and 100-day goals.
		game.Type("custom level 19");
		Die(game);
		Assert.True(Complete("AllDeathsMet"));
		Assert.True(Complete("Level19"));
		Assert.False(Complete("LevelMax"));
		Assert.False(Complete("SurviveMoreThan100Days"));
		Assert.False(Complete("Die100Times"));
	}
}
