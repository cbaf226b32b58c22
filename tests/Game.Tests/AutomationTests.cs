// The automated play-tester's start: its run and its report.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fentafen.Reigns.Jalnenor;
using Host;
using ReignsCore.DoD;
using Scaffold;
using Xunit;

public class AutomationTests
{
	static readonly HeaderType[] Headers = { HeaderType.human, HeaderType.nonhuman, HeaderType.sorcerer, HeaderType.monster };

	// Runs the start's self-playing scene until its work is done, then lets what it left moving come to rest.
	static void RunToTheEnd(Session session)
	{
		for (int i = 0; i < 300 && Scene.Busy(); i++)
		{
			session.Type("wait 1");
		}
		Assert.False(Scene.Busy());
		session.Type("wait 10");
	}

	[Fact]
	public void AnAutomatedRunPlaysItsReignsTakesTheDirectedAnswersAndReportsEveryCardWithItsHeaders()
	{
		var saves = Session.NewSaves();
		Directory.CreateDirectory(saves);
		var directives = Path.Combine(saves, "directives.txt");
		File.WriteAllText(directives, "2+\n3-\n");
		var shown = new HashSet<string>();

		using (var run = new Session(saves, () =>
		{
			Scene.BuildAutomatedTest(new[] { directives });
			var model = Services.Get<IGameModel>();
			model.OnNodeIndexChanged += node => shown.Add(node + "," + string.Join(",", Headers.Select(h => model.CurrentContext.GetHeaderValue(h))));
		}))
		{
			RunToTheEnd(run);
		}

		var report = Directory.GetDirectories(Path.Combine(saves, "Tests")).Single();
		var names = new[] { "Steps", "DeathSteps", "Stats", "Nodes", "Bearers", "Deeds", "Combats", "CustomVars" };
		Assert.Equal(names.Select(n => $"Game_1_Test_session_complete_{n}.csv").OrderBy(n => n), Directory.GetFiles(report).Select(Path.GetFileName).OrderBy(n => n));

		var steps = File.ReadAllLines(Path.Combine(report, "Game_1_Test_session_complete_Steps.csv")).Skip(1).Select(l => l.Split(',')).ToList();
		var cards = steps.Where(s => s[0] == "Node").ToList();
		// Three reigns, each ended by the death card answered last.
		var deaths = steps.Select((s, i) => (s, i)).Where(x => x.s[0] == "Death").ToList();
		Assert.Equal(3, deaths.Count);
		Assert.Equal(3, steps.Count(s => s[0] == "InterReign"));
		Assert.All(deaths, d => Assert.Equal(("Node", "end"), (steps[d.i - 1][0], steps[d.i - 1][2])));
		// Every card answered shows the headers the card was shown with, and the directed cards their directed side.
		Assert.All(cards, c => Assert.Contains(string.Join(",", c.Skip(1).Take(1).Concat(c.Skip(7).Take(4))), shown));
		Assert.All(cards.Where(c => c[1] == "2"), c => Assert.Equal("L", c[6]));
		Assert.All(cards.Where(c => c[1] == "3"), c => Assert.Equal("R", c[6]));
		var seen = File.ReadAllLines(Path.Combine(report, "Game_1_Test_session_complete_Nodes.csv")).Skip(1).Sum(l => int.Parse(l.Split(',')[2]));
		Assert.Equal(cards.Count, seen);
		// The summary's reign lengths are the days each reign lasted.
		var days = steps.Where(s => s[0] == "InterReign").Select(s => int.Parse(s[20])).ToList();
		var stats = File.ReadAllLines(Path.Combine(report, "Game_1_Test_session_complete_Stats.csv"));
		Assert.Contains($",Shortest Reign Length:,{days.Min()}", stats);
		Assert.Contains($",Longest Reign Length:,{days.Max()}", stats);
	}

	[Fact]
	public void ASecondGameRebootsToTheTitleAndIsPlayedAndReportedToo()
	{
		var saves = Session.NewSaves();
		using (var run = new Session(saves, () =>
		{
			Scene.BuildAutomatedTest(new string[0]);
			var automation = UnityEngine.HeadlessHost.AllGameObjects.Select(g => g.GetComponent<Fentafen.Reigns.Jalnenor.Automation.AutomatedTesting>()).First(a => a != null);
			typeof(Fentafen.Reigns.Jalnenor.Automation.AutomatedTesting).GetField("m_NumGamesToPlay", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(automation, 2);
			Scene.Busy = () => !Directory.Exists(Path.Combine(saves, "Tests")) || Directory.GetFiles(Path.Combine(saves, "Tests"), "Game_2_*_CustomVars.csv", SearchOption.AllDirectories).Length == 0;
		}))
		{
			RunToTheEnd(run);
		}

		// The second game's report holds the cards it played.
		var second = Directory.GetFiles(Path.Combine(saves, "Tests"), "Game_2_*_Steps.csv", SearchOption.AllDirectories).Single();
		Assert.Contains(File.ReadAllLines(second), l => l.StartsWith("Node,"));
	}

	// The inspector's settings: a day limit plays on until the total days reach it, whatever the death count, and a bias of 1
	// always answers yes.
	[Fact]
	public void ADayLimitPlaysOnUntilTheDaysReachItAndABiasOfOneAnswersYes()
	{
		var saves = Session.NewSaves();
		int days = 0;
		using (var run = new Session(saves, () =>
		{
			Scene.BuildAutomatedTest(new string[0]);
			var automation = UnityEngine.HeadlessHost.AllGameObjects.Select(g => g.GetComponent<Fentafen.Reigns.Jalnenor.Automation.AutomatedTesting>()).First(a => a != null);
			foreach (var (field, value) in new (string, object)[] { ("m_UntilDeathCount", 0), ("m_UntilTotalDays", 30), ("m_DecisionBias", 1f) })
			{
				automation.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(automation, value);
			}
			var model = Services.Get<IGameModel>();
			model.OnNodeIndexChanged += node => days = Math.Max(days, model.CurrentContext.GetTimeValue(TimeType.totaldays));
		}))
		{
			RunToTheEnd(run);
		}

		Assert.True(days >= 30);
		var steps = File.ReadAllLines(Directory.GetFiles(Path.Combine(saves, "Tests"), "*_Steps.csv", SearchOption.AllDirectories).Single());
		var cards = steps.Select(l => l.Split(',')).Where(s => s[0] == "Node").ToList();
		Assert.NotEmpty(cards);
		Assert.All(cards, c => Assert.Equal("L", c[6]));
	}

	[Fact]
	public void TheScreenshotSandboxCapturesEachNodeOnEitherSideInEachLanguage()
	{
		var saves = Session.NewSaves();
		using (var run = new Session(saves, Scene.BuildScreenshotSandbox))
		{
			run.Type("wait 20");
			// Each capture has its card's question on screen.
			Assert.Contains("m_QuestionLabel] " + LocalisationUtil.LocalisationManager.GetNodeLoc(2).GetQuestion(), run.Output);
		}

		var shots = Directory.GetFiles(Path.Combine(saves, "Screenshots", "LocQA")).Select(Path.GetFileName).ToList();
		// The walk starts with the first language and node 2, one capture for each side of the card.
		Assert.Contains(shots, s => s.EndsWith("_0002_L_.png"));
		Assert.Contains(shots, s => s.EndsWith("_0002_R_.png"));
		var png = File.ReadAllBytes(Path.Combine(saves, "Screenshots", "LocQA", shots[0]));
		Assert.Equal((UnityEngine.Screen.width, UnityEngine.Screen.height), ((png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19], (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]));
	}
}
