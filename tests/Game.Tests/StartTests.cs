// The start's jobs: the game built as host/Program.cs builds it, played by typed lines.
using System;
using System.IO;
using System.Linq;
using Fentafen.Reigns.Jalnenor;
using Host;
using ReignsCore.DoD;
using Scaffold;
using UnityEngine;
using Xunit;

/// <summary>
/// Session drives one game through a Terminal whose printed text goes into m_Out. The constructor
/// sets the host globals and builds the scene. Type, Answer, Die and ContinueThrough send typed
/// lines, and Dispose takes the host back down so the next Session can start.
/// </summary>
public sealed class Session : IDisposable
{
	readonly StringWriter m_Out = new StringWriter();
	/// <summary>
	/// Kept so Dispose can put the process console back after the test.
	/// </summary>
	readonly TextWriter m_Console = Console.Out;
	readonly Terminal m_Terminal;

	/// <summary>
	/// Tests that share one saves directory across two Sessions see each other's saved reign. A
	/// null build falls back to Scene.Build.
	/// </summary>
	public Session(string saves, Action build = null)
	{
		// Redirected before anything is built, so the whole start-up output reaches m_Out and
		// Output.
		Console.SetOut(m_Out);
		HeadlessHost.PersistentDataPath = saves;
		HeadlessHost.QuitRequested = false;
		// A fixed seed makes the random draws, and so the cards shown, repeat from run to run.
		UnityEngine.Random.InitState(7);
		HeadlessHost.SendApplicationFocus(true);
		// The scenes of earlier tests stay subscribed to language changes (the game never leaves its scene): each scene
		// starts in English with only itself listening.
		typeof(LocalisationUtil).GetField("LanguageChanged", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		LocalisationUtil.SetLanguageIndex(0);
		m_Terminal = new Terminal(m_Out);
		(build ?? Scene.Build)();
		// Lets the freshly built scene run until it is steady, so tests start at the title screen.
		m_Terminal.Settle();
	}

	/// <summary>
	/// A new directory per call, so a test never finds a save that another test left behind.
	/// </summary>
	public static string NewSaves() => Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	public IGameModel Game => Services.Get<IGameModel>();

	public AppStates State => ((AppManager)Services.Get<IAppManager>()).CurrentState;

	public string Output => m_Out.ToString();

	/// <summary>Types the line and returns what the game printed for it.</summary>
	public string Type(string line)
	{
		// The writer only grows, so text past this length is exactly what this one line printed.
		int start = m_Out.GetStringBuilder().Length;
		m_Terminal.Type(line);
		return m_Out.ToString().Substring(start);
	}

	/// <summary>Answers the current card on that side, as a player presses twice (again if the idle card swayed).</summary>
	public string Answer(string side)
	{
		var node = Game.CurrentNodeIndex;
		var state = State;
		var shown = "";
		// Pressing stops once the card or the app state changes, usually after two presses. The
		// limit of four allows for an idle sway that resets the press. If nothing changes, the
		// text is returned without failing, and the caller's assertions catch it.
		for (int i = 0; i < 4 && Game.CurrentNodeIndex == node && State == state; i++)
		{
			shown += Type(side);
		}
		return shown;
	}

	/// <summary>Brings the reign to the human header's death card (the angry mob) and answers it; returns what the answers showed.</summary>
	public string Die()
	{
		Type("header set human -50");
		// The first answer reaches the death card and the second answers it, as the bound test
		// below checks step by step.
		return Answer("right") + Answer("right");
	}

	/// <summary>Waits for the continue prompt and continues, until the app leaves the state.</summary>
	public void ContinueThrough(AppStates state)
	{
		// At most 30 wait-and-continue rounds. A state that never ends therefore stops the loop,
		// and the caller's state assertion reports it.
		for (int i = 0; i < 30 && State == state; i++)
		{
			Type("wait 1");
			Type("continue");
		}
	}

	public void Dispose()
	{
		// Quitting comes first because the quit is what writes the save that a later Session on
		// the same directory continues. Scene.Unload and one more frame then clear the scene
		// before the console is restored.
		m_Terminal.Quit();
		Scene.Unload();
		HeadlessHost.RunFrame(0.1f);
		Console.SetOut(m_Console);
	}
}

public class StartTests
{
	/// <summary>
	/// The order fixes the positions in every HeaderValues array and in the Array.IndexOf lookup
	/// below.
	/// </summary>
	static readonly HeaderType[] Headers = { HeaderType.human, HeaderType.nonhuman, HeaderType.sorcerer, HeaderType.monster };

	static int[] HeaderValues(Session game) => Headers.Select(h => game.Game.CurrentContext.GetHeaderValue(h)).ToArray();

	static NodeData Nodes => Services.Get<NodeManager>().nodeData;

	[Fact]
	public void TheSplashGivesWayToTheTitleWhichOffersNewGame()
	{
		using var game = new Session(Session.NewSaves());
		Assert.Equal(AppStates.Title, game.State);
		Assert.Contains("m_NewGameButton", game.Output);
		Assert.DoesNotContain("m_ContinueButton", game.Output);
	}

	[Fact]
	public void NewGameStartsAReignAndShowsItsFirstCard()
	{
		using var game = new Session(Session.NewSaves());
		var shown = game.Type("click m_NewGameButton");

		Assert.Equal(AppStates.Narrative, game.State);
		var node = game.Game.CurrentNodeIndex;
		var loc = LocalisationUtil.LocalisationManager;
		Assert.Contains("m_QuestionLabel] " + loc.GetNodeLoc(node).GetQuestion(), shown);
		Assert.Contains("m_BearerTitle] " + loc.GetBearerLoc((int)Nodes.bearerType[node]).GetTitle(), shown);
		// Every header starts a new reign at 50.
		Assert.Equal(new[] { 50, 50, 50, 50 }, HeaderValues(game));
	}

	[Fact]
	public void AnsweringAppliesThatAnswersOutcomesAndShowsTheNextCard()
	{
		using var game = new Session(Session.NewSaves());
		game.Type("click m_NewGameButton");

		foreach (var side in new[] { "right", "left" })
		{
			var node = game.Game.CurrentNodeIndex;
			var expected = HeaderValues(game);
			var outcomes = side == "right" ? Nodes.yes[node].values : Nodes.no[node].values;
			foreach (var outcome in outcomes.Where(o => o.type == DataElementType.header))
			{
				// Only header outcomes are added, with the uid read as a HeaderType. For example,
				// a yes outcome of +10 on human turns the expected 50 into 60. Values are not
				// clamped here.
				expected[Array.IndexOf(Headers, (HeaderType)outcome.uid)] += outcome.value;
			}

			var shown = game.Answer(side);

			Assert.Equal(expected, HeaderValues(game));
			Assert.NotEqual(node, game.Game.CurrentNodeIndex);
			Assert.Contains("m_QuestionLabel] " + LocalisationUtil.LocalisationManager.GetNodeLoc(game.Game.CurrentNodeIndex).GetQuestion(), shown);
		}
	}

	[Fact]
	public void AwayFromTheFirstLocationTheNextCardComesFromTheBearersThatLocationAllows()
	{
		using var game = new Session(Session.NewSaves());
		game.Type("click m_NewGameButton");
		game.Type("custom location 2");
		// A flag per bearer type, indexed by the BearerType of each following card.
		var allowed = Services.Get<NodeManager>().locationData.bearerFilter[2].bearers;

		for (int i = 0; i < 2; i++)
		{
			var node = game.Game.CurrentNodeIndex;
			game.Answer("right");
			Assert.NotEqual(node, game.Game.CurrentNodeIndex);
			Assert.True(allowed[(int)Nodes.bearerType[game.Game.CurrentNodeIndex]]);
		}
	}

	[Fact]
	public void AHeaderAtItsBoundBringsItsDeathAndTheNextReignFollowsTheBetweenReignsScreens()
	{
		using var game = new Session(Session.NewSaves());
		game.Type("click m_NewGameButton");
		game.Type("header set human -50");
		game.Answer("right");

		var death = game.Game.CurrentNodeIndex;
		// A bound header's death card is the one whose bearer is end.
		Assert.Equal(BearerType.end, Nodes.bearerType[death]);
		game.Answer("right");
		Assert.Equal(AppStates.InterReign, game.State);

		game.ContinueThrough(AppStates.InterReign);
		Assert.Equal(AppStates.StartSelection, game.State);
		game.Type("wait 5");
		Assert.Contains("m_AcceptButton", game.Output);

		// The terminal prints "nothing to click" when the button cannot be pressed, so its absence
		// shows the accept went through.
		Assert.DoesNotContain("nothing to click", game.Type("click m_AcceptButton"));
		var shown = game.Type("wait 3");
		Assert.Equal(AppStates.Narrative, game.State);
		Assert.Contains("m_QuestionLabel] " + LocalisationUtil.LocalisationManager.GetNodeLoc(game.Game.CurrentNodeIndex).GetQuestion(), shown);
		// The new reign starts the human header again at 50, not at the bound it died on.
		Assert.Equal(50, game.Game.CurrentContext.GetHeaderValue(HeaderType.human));
	}

	[Fact]
	public void QuittingDuringAReignSavesItAndContinueBringsItBack()
	{
		var saves = Session.NewSaves();
		int node;
		int[] headers;
		// Disposing this Session quits the game, which saves the reign into saves for the second
		// Session.
		using (var game = new Session(saves))
		{
			game.Type("click m_NewGameButton");
			game.Answer("right");
			node = game.Game.CurrentNodeIndex;
			headers = HeaderValues(game);
		}

		using (var game = new Session(saves))
		{
			// Unlike on a fresh directory, the title now offers Continue because a save exists.
			Assert.Contains("m_ContinueButton", game.Output);
			var shown = game.Type("click m_ContinueButton");

			Assert.Equal(AppStates.Narrative, game.State);
			Assert.Equal(node, game.Game.CurrentNodeIndex);
			Assert.Equal(headers, HeaderValues(game));
			Assert.Contains("m_QuestionLabel] " + LocalisationUtil.LocalisationManager.GetNodeLoc(node).GetQuestion(), shown);
		}
	}

	[Fact]
	public void TheConsoleReadsAndSetsTheRunningGame()
	{
		using var game = new Session(Session.NewSaves());
		game.Type("click m_NewGameButton");

		Assert.Contains(game.Game.CurrentNodeIndex.ToString(), game.Type("node status"));
		Assert.Contains("human = 50", game.Type("header get human"));
		game.Type("header set monster 80");
		Assert.Equal(80, game.Game.CurrentContext.GetHeaderValue(HeaderType.monster));
		Assert.Contains("monster = 80", game.Type("header get monster"));
	}
}
