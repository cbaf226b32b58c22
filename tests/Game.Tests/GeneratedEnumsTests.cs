// Saves, sheets and data elements store the generated enums as numbers; these tests pin the numbers the code relies on.
using System;
using ReignsCore.DoD;
using Xunit;

public class GeneratedEnumsTests
{
	// Members the callers needed were appended after the generated ones, so every generated
	// member keeps its number. The last generated member of each enum pins the whole block.
	[Fact]
	public void GeneratedMembersKeepTheirNumbers()
	{
		Assert.Equal(47, (int)DeathType.end_unicorn);
		Assert.Equal(133, (int)BearerType.anyone);
		Assert.Equal(52, (int)ObjectiveType.deed_mortal);
		Assert.Equal(4, (int)TimeType.totaldays);
		Assert.Equal(97, (int)SongPuzzleStepType.tourney_fail);
		Assert.Equal(537, (int)CustomType.zoltan_intro_complete);
		Assert.Equal(0, (int)CompanionType.bard);
		Assert.Equal(13, (int)DataElementType.death);
		Assert.Equal(2, (int)ElementOp.add);
	}

	// Numbers that game code writes as literals.
	[Fact]
	public void NumbersUsedAsLiteralsInTheCode()
	{
		Assert.Equal(31, (int)BearerType.end);                                  // death bearer
		Assert.Equal(274, (int)CustomType.interrogate_card);                    // AccuseView
		Assert.Equal(88, (int)SongPuzzleStepType.tourney_question1);            // SongPuzzleViewModel
		Assert.Equal(90, (int)SongPuzzleStepType.tourney_question2_hidden);
		Assert.Equal(95, (int)SongPuzzleStepType.tourney_success_good);
		Assert.Equal(96, (int)SongPuzzleStepType.tourney_success_hidden);
		// HeaderCommand prints a header as its number minus 2.
		Assert.Equal(new[] { 2, 3, 4, 5 },
			new[] { (int)HeaderType.human, (int)HeaderType.nonhuman, (int)HeaderType.sorcerer, (int)HeaderType.monster });
	}

	// Context sizes its per-enum arrays by the enum's member count, so every member, appended
	// ones included, indexes in range.
	[Fact]
	public void ContextArraysCoverEveryMember()
	{
		var context = new Context();
		Assert.Equal(Enum.GetNames(typeof(BearerType)).Length, context.bearer.Length);
		Assert.Equal(Enum.GetNames(typeof(DeathType)).Length, context.death.Length);
		Assert.Equal(Enum.GetNames(typeof(CompanionType)).Length, context.companions.Length);
		context.SetCustomVarValue(CustomType.wilderness_easy_answercount, 3);
		Assert.Equal(3, context.GetCustomVarValue(CustomType.wilderness_easy_answercount));
	}
}
