// The narrative header's jobs: its four gauges and their tooltip, played from the start.
using System.Linq;
using Fentafen.Reigns.Jalnenor;
using Xunit;

public class NarrativeHeaderTests
{
	[Fact]
	public void TheGaugesShowTheHeadersTheLeansAndTheTooltipThatLeftAndRightMove()
	{
		using var game = new Session(Session.NewSaves());
		game.Type("click m_NewGameButton");
		game.Answer("right");
		Assert.Equal(1, game.Game.CurrentContext.GetCustomVarValue(CustomType.show_header_monster));

		// The merchant shows the Humans' numbers: a lean shows the change on that gauge, the answer the new values.
		game.Type("node goto 2");
		game.Type("deedeffect add 24");
		int numbersShown = 0;
		foreach (var view in UnityEngine.HeadlessHost.AllGameObjects.Select(g => g.GetComponent<HeaderValueView>()).Where(v => v != null))
		{
			view.OnNumericalValueShown += () => numbersShown++;
		}
		Assert.Contains("Header: human/m_NumericalRect/m_DecisionValue] 15", game.Type("right"));
		Assert.Equal(1, numbersShown);
		var answered = game.Answer("right");
		foreach (var header in new[] { HeaderType.human, HeaderType.monster })
		{
			Assert.Contains($"Header: {header}/m_HeaderValue] {game.Game.CurrentContext.GetHeaderValue(header)}", answered);
		}

		Assert.Contains("m_TooltipText] Sorcerers", game.Type("click Header: sorcerer"));
		Assert.Contains("m_TooltipText] Monsters", game.Type("right"));
		Assert.Contains("m_TooltipText] Sorcerers", game.Type("left"));
	}
}
