// Save slots: the load game picker, deleting a slot, high scores kept across starts, and the game state's save rules.
using System;
using System.Linq;
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using Xunit;

/// <summary>
/// Each test drives a Session through console commands and then checks the save and score managers
/// it registers with Services; sessions made from the same saves folder see each other's files.
/// </summary>
public class SavesTests
{
	/// <summary>
	/// Looked up on each access rather than stored, so it reads the manager registered at the time
	/// of the call.
	/// </summary>
	static SavesManager Saves => Services.Get<SavesManager>();

	static HighScoreManager Scores => Services.Get<HighScoreManager>();

	static string Loc(string key) => LocalisationUtil.LocalisationManager.GetGeneralLoc(key).GetValue();

	// A start that plays one card in slot 0 and quits; returns the saves folder and the card it quit on.
	static (string saves, int node) SavedGame()
	{
		var saves = Session.NewSaves();
		using var game = new Session(saves);
		game.Type("click m_NewGameButton");
		game.Answer("right");
		// The node index is read before the using declaration disposes the session on return.
		return (saves, game.Game.CurrentNodeIndex);
	}

	// A new game whose first reign ends at once.
	static Session GameAfterADeath(string saves)
	{
		// Not wrapped in using: the caller owns the session and must dispose it.
		var game = new Session(saves);
		game.Type("click m_NewGameButton");
		game.Die();
		return game;
	}

	[Fact]
	public void LoadGameListsTheSlotsAndLoadsTheChosenOne()
	{
		var (saves, node) = SavedGame();
		using var game = new Session(saves);
		// With slot 0 filled, the title shows no new-game button.
		Assert.DoesNotContain("m_NewGameButton", game.Output);
		Saves.GetSlotInfo(0, out var info);
		var shown = game.Type("click m_LoadGameButton");
		// The label shows the level after the stored one: a stored Level of 0 is shown as
		// GetLevelName(1).
		Assert.Contains("SlotButton: 0/m_DetailsPanel/m_LevelLabel] " + game.Game.GetLevelName(info.Metadata.Level + 1), shown);
		Assert.Contains("SlotButton: 0/m_DetailsPanel/m_HighScoreLabel] " + info.Metadata.Reputation, shown);
		Assert.Contains("SlotButton: 0/m_DetailsPanel/m_TimestampLabel] " + info.Timestamp, shown);
		// Slot 1 was never used, so it shows the empty panel instead of details.
		Assert.Contains("SlotButton: 1/m_EmptyPanel] " + Loc("saveslots_empty"), shown);
		game.Type("click SlotButton: 0");
		Assert.Equal((AppStates.Narrative, 0, node), (game.State, Saves.SlotID, game.Game.CurrentNodeIndex));
	}

	[Fact]
	public void DeletingASlotAsksFirstTheListShowsItGoneAndItTakesANewGame()
	{
		using var game = new Session(SavedGame().saves);
		game.Type("click m_LoadGameButton");
		Assert.Contains(Loc("saveslots_confirm_delete"), game.Type("click DeleteButton: 0"));
		game.Type("click m_CancelButton");
		// Cancelling the confirmation leaves the save in place.
		Assert.True(Saves.HasAnySaves);

		game.Type("click DeleteButton: 0");
		// Confirming redraws the list, and slot 0 now shows the empty panel.
		Assert.Contains("SlotButton: 0/m_EmptyPanel] " + Loc("saveslots_empty"), game.Type("click ConfirmationItem: action_delete"));
		Assert.False(Saves.HasAnySaves);
		// The emptied slot starts a fresh game in it.
		game.Type("click SlotButton: 0");
		Assert.Equal((AppStates.Narrative, 0), (game.State, Saves.SlotID));
		// A fresh reign's path holds only its first card.
		Assert.Single(game.Game.CurrentGame.ActiveReign.NodePath);
	}

	[Fact]
	public void AFinishedReignsScoreEntersTheHighScoresKeptAcrossStarts()
	{
		var saves = Session.NewSaves();
		HighScoreManager.ScoreInfo score;
		using (var game = GameAfterADeath(saves))
		{
			score = Assert.Single(Scores.HighScores);
			Assert.Equal(game.Game.CurrentContext.GetCustomVarValue(CustomType.reputation), score.Reputation);
		}

		// A second session on the same folder, so its single score can only come from what the
		// first one wrote.
		using (new Session(saves))
		{
			Assert.Equal(score, Assert.Single(Scores.HighScores));
		}
	}

	[Fact]
	public void AReignsWholeStateRoundTripsThroughItsSlotFile()
	{
		var saves = Session.NewSaves();
		string before;
		using (var game = GameAfterADeath(saves))
		{
			game.ContinueThrough(AppStates.InterReign);
			game.Type("wait 5");
			game.Type("click m_AcceptButton");
			game.Type("wait 3");
			// Going on to a second reign fills the legacies, deaths, active deeds and deed states
			// that the next assert checks, so an empty state can't round-trip by chance.
			game.Answer("left"); // a second reign, with its deed, one card in
			var state = game.Game.CurrentGame;
			Assert.True(state.ReignLegacies.Any(l => l.IsPopulated) && state.DeathsMet.Any(m => m) && state.ActiveDeedEffects.Any(a => a) && state.ObjectivesState.Any(o => o > 0));
			// Captured as JSON before disposal, so the two states are compared as text.
			before = Serialisation.ToJson(state.Serialise());
		}

		using (new Session(saves))
		{
			Saves.OpenSlot(0);
			Saves.LoadGameState(out var loaded, out var appState);
			Assert.Equal(AppStates.Narrative, appState);
			Assert.Equal(before, Serialisation.ToJson(loaded.Serialise()));
		}
	}

	[Fact]
	public void AnEmptySlotOrASlotWithoutItsFileLoadsNothingSoTheGameStartsFresh()
	{
		using var game = new Session(Session.NewSaves());
		// Slot 2 was never created, so it can't be opened, and loading and saving then fail with a
		// null state.
		Assert.False(Saves.OpenSlot(2));
		Assert.False(Saves.LoadGameState(out var none, out _) || none != null);
		Assert.False(Saves.SaveGameState(new GameState(), AppStates.Narrative));
		Assert.True(Saves.CreateSlot(2) && Saves.OpenSlot(2));
		// A created slot with no game file still loads nothing, yet reports Narrative as the state
		// to start in.
		Assert.False(Saves.LoadGameState(out none, out var appState) || none != null);
		Assert.Equal(AppStates.Narrative, appState);
	}

	// A fresh game state's save with one key renamed away.
	static JsonData SaveWithout(string key) =>
		Serialisation.FromJson<JsonData>(Serialisation.ToJson(new GameState().Serialise()).Replace($"\"{key}\"", "\"Other\""));

	/// <summary>
	/// Legacies are appended, not replaced: one already in the loaded state plus one saved gives 2;
	/// the one-element NodeLocks array is resized to 1277, keeping its first value.
	/// </summary>
	[Fact]
	public void DeserialiseAppendsLegaciesResizesShortArraysAndCountsMissingKeys()
	{
		var saved = new GameState();
		_ = saved.CurrentLegacy;
		saved.DeathsMet[1] = true;
		var data = saved.Serialise();
		data.WriteIntArray("NodeLocks", new[] { 4 });
		var loaded = new GameState();
		_ = loaded.CurrentLegacy;
		Assert.False(loaded.Deserialise(data)); // the generated names keys are not written
		Assert.Equal(2, loaded.ReignLegacies.Count);
		Assert.True(loaded.DeathsMet[1]);
		Assert.Equal((4, 1277), (loaded.NodeLocks[0], loaded.NodeLocks.Length));
	}

	[Fact]
	public void ASaveWithoutSnapshotLoadsWithoutOneButAMissingBucketFails()
	{
		var loaded = new GameState();
		// A missing ViewSnapshot key leaves Snapshot null, while a missing Bucket3 key throws
		// instead.
		loaded.Deserialise(SaveWithout("ViewSnapshot"));
		Assert.Null(loaded.Snapshot);
		Assert.Throws<ArgumentNullException>(() => new GameState().Deserialise(SaveWithout("Bucket3")));
	}
}
