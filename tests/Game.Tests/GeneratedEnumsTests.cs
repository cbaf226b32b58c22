// The generated enums index the context's arrays; members appended for the callers must index in range too.
using System;
using ReignsCore.DoD;
using Xunit;

public class GeneratedEnumsTests
{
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
