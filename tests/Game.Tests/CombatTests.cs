// The combat minigame's jobs: a story card's answer starts a fight, the fight is played and ends, the narrative goes on.
using System.Linq;
using Fentafen.Reigns.Jalnenor;
using Fentafen.Reigns.Jalnenor.Combat;
using Scaffold;
using Xunit;
using Host;
using UnityEngine;

public class CombatTests
{
	// Node 20 offers a fight: right wrestles the godling (Easy: the hero cannot lose it), left the troll (Hard: its claws come in
	// zigzags that a hero who never turns cannot slip through).
	const int FightCard = 20, WinCard = 21, LossCard = 22;

	static MinigameManager Combat => Services.Get<MinigameManager>();

	// Lets the fight play out (sixty waits of a second at most) and returns what it showed.
	static string FightOut(Session game)
	{
		var shown = "";
		for (int i = 0; i < 60 && Combat.State == MinigameManager.CombatStates.Running; i++)
		{
			shown += game.Type("wait 1");
		}
		return shown;
	}

	static Session AtTheFightCard()
	{
		var game = new Session(Session.NewSaves());
		game.Type("click m_NewGameButton");
		game.Type($"node goto {FightCard}");
		return game;
	}

	[Fact]
	public void AFightWonGoesOnAtTheWinCardAndCountsInTheVictories()
	{
		using var game = AtTheFightCard();
		game.Answer("right");
		Assert.Equal(AppStates.Combat, game.State);
		Assert.Equal(BearerType.godling, Combat.Settings.Id);

		game.Type("left");
		Assert.False(Combat.Jalnenor.IsFacingRight);
		game.Type("right");
		Assert.True(Combat.Jalnenor.IsFacingRight);

		Assert.Contains("m_VictoryLabel] Victory", FightOut(game));
		Assert.Equal(0, Combat.Monster.CurrentHealth);
		Assert.True(Combat.Jalnenor.CurrentHealth > 0);

		game.Type("continue");
		Assert.Equal(AppStates.Narrative, game.State);
		Assert.Equal(WinCard, game.Game.CurrentNodeIndex);
		Assert.True(Services.Get<CompendiumViewModel>().IsCombatWon(BearerType.godling));
	}

	[Fact]
	public void AFightLostGoesOnAtTheLossCard()
	{
		using var game = AtTheFightCard();
		game.Answer("left");
		Assert.Equal(BearerType.troll, Combat.Settings.Id);

		Assert.Contains("m_DefeatLabel] Defeat", FightOut(game));
		Assert.Equal(0, Combat.Jalnenor.CurrentHealth);
		Assert.True(Combat.Monster.CurrentHealth > 0);

		game.Type("continue");
		Assert.Equal(AppStates.Narrative, game.State);
		Assert.Equal(LossCard, game.Game.CurrentNodeIndex);
		Assert.False(Services.Get<CompendiumViewModel>().IsCombatWon(BearerType.troll));
	}

	[Fact]
	public void CombatSkipWinsTheFightAtOnceWithoutCountingIt()
	{
		using var game = AtTheFightCard();
		Assert.Contains("combat_skip = true", game.Type("combat_skip true"));
		int days = game.Game.CurrentContext.GetTimeValue(TimeType.days);
		var shown = game.Answer("left");

		Assert.Equal(AppStates.Narrative, game.State);
		Assert.Equal(WinCard, game.Game.CurrentNodeIndex);
		Assert.Equal(0, game.Game.CurrentGame.CombatTotalWins);
		// The win card is shown, and the day counts on, as after a fight that was played.
		Assert.Contains("m_QuestionLabel] " + LocalisationUtil.LocalisationManager.GetNodeLoc(WinCard).GetQuestion(), shown);
		Assert.Equal(days + 1, game.Game.CurrentContext.GetTimeValue(TimeType.days));
	}

	[Fact]
	public void TheConsoleListsTheFightsAndStartsOneAtTheSpeedSet()
	{
		using var game = new Session(Session.NewSaves());
		var list = game.Type("combat list");
		Assert.All(new[] { "godling", "troll", "FinalBattle" }, id => Assert.Contains(id, list));
		Assert.Contains("Unknown monsterID", game.Type("combat nobody"));
		Assert.Contains("No combat exists", game.Type("combat cow"));
		Assert.Contains("combat_speed = 0.75", game.Type("combat_speed 0.5"));

		Assert.Contains("Starting combat with troll", game.Type("combat troll"));
		Assert.Equal(MinigameManager.CombatStates.Running, Combat.State);
		Assert.Equal(60f / 120 / 0.75f, Combat.TickInterval, 3);
	}

	// ---- the rules the fight rests on ----

	[Theory]
	[InlineData("right")]
	[InlineData("left")]
	public void EachCardThatReachesTheHeroHurtsOneSide(string side)
	{
		using var game = AtTheFightCard();
		game.Answer(side);
		var (monster, hero) = (Combat.Monster.CurrentHealth, Combat.Jalnenor.CurrentHealth);
		var first = (0, 0);
		// Read at each beat, so the first landing is seen alone.
		Combat.Ticked += () => first = first != (0, 0) ? first : (monster - Combat.Monster.CurrentHealth, hero - Combat.Jalnenor.CurrentHealth);
		game.Type("wait 15");

		Assert.Contains(first, new[] { (1, 0), (0, 1) });
	}

	// A monster card on the last row lands at the next beat, once the hero has taken his step the way he faces: it hurts him
	// only if he steps into its column.
	[Theory]
	[InlineData(true, 1)]
	[InlineData(false, 0)]
	public void AClawHurtsTheHeroOnlyIfHeStepsIntoItsColumn(bool intoIt, int damage)
	{
		using var game = new Session(Session.NewSaves());
		game.Type("combat fishperson");
		bool Landing(int column) => Combat.View.GetColumn((column + 5) % 5).Cells.Last().Card is MonsterCard;
		int beats = -1, health = 0, taken = -1;
		Combat.Ticked += () =>
		{
			int hero = Combat.View.JalnenorColumn.Index;
			if (beats < 0 && Landing(hero + 1) != Landing(hero - 1))
			{
				Combat.Jalnenor.IsFacingRight = Landing(hero + 1) == intoIt;
				(beats, health) = (0, Combat.Jalnenor.CurrentHealth);
			}
			else if (beats >= 0 && ++beats == 2)
			{
				taken = health - Combat.Jalnenor.CurrentHealth;
			}
		};
		game.Type("wait 20");
		Assert.Equal(damage, taken);
	}

	[Fact]
	public void OnlyAFirstWinAgainstAnEnemyEarnsTheNextUpgrade()
	{
		using var game = AtTheFightCard();
		var upgrades = Services.Get<MinigameUpgradeManager>();
		Assert.Equal(-1, upgrades.GetUpgradeLevel(UpgradeTypes.Finisher));
		game.Answer("right");
		Assert.Contains("m_Description] New move: the finisher", FightOut(game));
		game.Type("continue");

		game.Type("combat godling");
		Assert.Equal(0, upgrades.GetUpgradeLevel(UpgradeTypes.Finisher));
		FightOut(game);
		Assert.Equal((MinigameManager.CombatStates.End, 0), (Combat.State, Combat.Monster.CurrentHealth));
		Assert.False(Services.Get<CombatEndView>().GetComponentInChildren<RosettaPebbleComponent>(true).gameObject.activeSelf);
		Assert.Equal(1, upgrades.GetNumUniqueWins());
	}

	[Fact]
	public void ARotfiendBurstsAsItDiesAndTheBurstHurtsTheHero()
	{
		using var game = new Session(Session.NewSaves());
		game.Type("combat rotfiend");
		int hero = Combat.Jalnenor.CurrentHealth;
		Services.Get<MinigameCardsEventManager>().MonsterLosingHealth(Combat.Monster.CurrentHealth);
		Assert.Equal((0, hero - 1), (Combat.Monster.CurrentHealth, Combat.Jalnenor.CurrentHealth));
	}

	[Fact]
	public void TheFinalBattleIsTheTutorialUntilAFightHasBeenPlayed()
	{
		using var game = AtTheFightCard();
		game.Type("combat FinalBattle");
		Assert.Equal(MinigameDifficulty.Tutorial, Combat.Settings.Difficulty);
		game.Type("wait 15");
		game.Type("continue");

		game.Type("combat FinalBattle");
		Assert.Equal(MinigameDifficulty.Medium, Combat.Settings.Difficulty);
	}

	[Fact]
	public void TheCombatSandboxPlaysOneFightToItsEndAndQuitsOnContinue()
	{
		using var game = new Session(Session.NewSaves(), Scene.BuildCombatSandbox);
		for (int i = 0; i < 30 && Scene.Busy(); i++)
		{
			game.Type("wait 1");
		}

		Assert.Contains("m_VictoryLabel] Victory", game.Output);
		game.Type("continue");
		Assert.True(HeadlessHost.QuitRequested);
	}
}
