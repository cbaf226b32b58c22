// The narrative core (003): node selection, outcomes on the context, sheet rows and their lookup, and saving a context.
using System.Linq;
using System.Reflection;
using ReignsCore.DoD;
using Scaffold;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The assembly attribute above stops xUnit running test classes in parallel; tests across these
/// classes share static state such as Services and LocalisationUtil.LocalisationManager.
/// </summary>
public class ReignsCoreTests
{
	/// <summary>
	/// Gives every node an empty condition group first, so unlisted nodes have no conditions rather
	/// than none set; then marks each listed id valid with its weight and conditions.
	/// </summary>
	static NodeData Nodes(params (int id, int weight, Condition[] conditions)[] nodes)
	{
		var data = ScriptableObject.CreateInstance<NodeData>();
		for (int i = 0; i < ReignsConstants.nodeCount; i++)
		{
			data.conditions[i] = new DataGroup<Condition>(new Condition[0]);
		}
		foreach (var (id, weight, conditions) in nodes)
		{
			data.valid[id] = true;
			data.weight[id] = weight;
			data.conditions[id] = new DataGroup<Condition>(conditions);
		}
		return data;
	}

	/// <summary>
	/// Creates a game object carrying a NodeManager and assigns the node data directly.
	/// </summary>
	static NodeManager Manager(NodeData data)
	{
		var manager = new GameObject("NodeManager").AddComponent<NodeManager>();
		manager.nodeData = data;
		return manager;
	}

	/// <summary>
	/// The element names the header and threshold value; condOp below makes the condition hold
	/// while the header is under that value.
	/// </summary>
	static Condition HeaderBelow(HeaderType header, int value) => new Condition
	{
		conditionElement = new DataElement(DataElementType.header, (int)header, value, ElementOp.none),
		condOp = CondOp.below,
	};

	[Fact]
	public void SelectDrawsOnlyNodesThatAreValidUnlockedWithWeightAndMatchingConditions()
	{
		// Node 2 has weight 0, node 4 needs human below 10, and node 5 is locked by locks[5] = 2;
		// with human at 50 only node 3 can be drawn.
		var manager = Manager(Nodes((2, 0, new Condition[0]), (3, 10, new Condition[0]), (4, 10, new[] { HeaderBelow(HeaderType.human, 10) }), (5, 10, new Condition[0])));
		var context = new Context();
		context.SetHeaderValue(HeaderType.human, 50);
		var locks = new int[ReignsConstants.nodeCount];
		locks[5] = 2;

		for (int i = 0; i < 20; i++)
		{
			Assert.Equal(3, manager.Select(context, locks).selectedNode);
		}

		// Dropping human to 5 opens node 4, so 200 draws must see nodes 3 and 4 and nothing else.
		context.SetHeaderValue(HeaderType.human, 5);
		var seen = new System.Collections.Generic.HashSet<int>();
		for (int i = 0; i < 200; i++)
		{
			seen.Add(manager.Select(context, locks).selectedNode);
		}
		Assert.Equal(new[] { 3, 4 }, seen.OrderBy(n => n));
	}

	[Fact]
	public void SelectTakesAForcedNodeFirstAndReportsWhenNothingIsLeft()
	{
		// On a fresh Context the monster condition holds, and node 7 with weight -1 must win over
		// node 3 every time.
		var manager = Manager(Nodes((3, 10, new Condition[0]), (7, -1, new[] { HeaderBelow(HeaderType.monster, 1) })));
		var context = new Context();
		var locks = new int[ReignsConstants.nodeCount];
		Assert.Equal(7, manager.Select(context, locks).selectedNode);

		SelectionResult reported = null;
		manager.OnNoNodes += result => reported = result;
		// With both nodes locked nothing is left: the result is -1, OnNoNodes receives that same
		// result object, and noConditionalMatches is set.
		locks[3] = 1;
		locks[7] = 1;
		var empty = manager.Select(context, locks);
		Assert.Equal(-1, empty.selectedNode);
		Assert.Same(empty, reported);
		Assert.True(empty.noConditionalMatches);
	}

	[Fact]
	public void TheCurrentBearerIsDrawnAgainOnlyWhenNoOtherBearersNodeIsLeft()
	{
		var data = Nodes((3, 10, new Condition[0]), (5, 10, new Condition[0]));
		data.bearerType[3] = BearerType.knight;
		data.bearerType[5] = BearerType.troll;
		var manager = Manager(data);
		var context = new Context();
		var locks = new int[ReignsConstants.nodeCount];
		for (int i = 0; i < 20; i++)
		{
			// With knight as the current bearer, the troll's node 5 is always drawn over the
			// knight's node 3.
			Assert.Equal(5, manager.Select(context, locks, BearerType.knight).selectedNode);
		}

		locks[5] = 1;
		// Once node 5 is locked, the knight's node 3 is drawn again.
		Assert.Equal(3, manager.Select(context, locks, BearerType.knight).selectedNode);
	}

	[Fact]
	public void OutcomesSetOrAddAndOnlyKeptValuesCrossIntoTheNextReign()
	{
		var context = new Context();
		// Human is set to 40, then adds -15 to give 25; ElementOp.none on monster acts as a set to
		// 30.
		context.ApplyValue(new DataElement(DataElementType.header, (int)HeaderType.human, 40, ElementOp.set));
		context.ApplyValue(new DataElement(DataElementType.header, (int)HeaderType.human, -15, ElementOp.add));
		context.ApplyValue(new DataElement(DataElementType.header, (int)HeaderType.monster, 30, ElementOp.none));
		context.ApplyValue(new DataElement(DataElementType.custom, (int)CustomType.level, 3, ElementOp.add, toKeep: true));
		context.ApplyValue(new DataElement(DataElementType.link, 9, 2, ElementOp.none));
		Assert.Equal(25, context.GetHeaderValue(HeaderType.human));
		Assert.Equal(30, context.GetHeaderValue(HeaderType.monster));

		// Adding -40 to 25 gives -15, and Cleanup must bring it back to 0.
		context.ApplyValue(new DataElement(DataElementType.header, (int)HeaderType.human, -40, ElementOp.add));
		context.Cleanup();
		Assert.Equal(0, context.GetHeaderValue(HeaderType.human));

		// Only the level, applied with toKeep, crosses over: monster reads 0 and the link list is
		// empty.
		var next = context.CopyWithKeepElementsOnly();
		Assert.Equal(0, next.GetHeaderValue(HeaderType.monster));
		Assert.Equal(3, next.GetCustomVarValue(CustomType.level));
		Assert.Empty(next.linkTarget);
	}

	/// <summary>
	/// Builds a row of type T from its cells and the matching column names.
	/// </summary>
	static T Row<T>(string[] cells, string[] columns) where T : ISheetParseable, new()
	{
		var row = new T();
		row.Parse(cells, columns);
		return row;
	}

	/// <summary>
	/// Reflection fills private fields; a wrong name makes GetField return null, so SetValue throws
	/// NullReferenceException.
	/// </summary>
	static void SetField(object target, string name, object value) =>
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

	static LocalisationManager Localisation(LocalisationData data)
	{
		// The object stays inactive while the component is added and m_Data is set, then is
		// activated, so the component's activation sees its data; the test then expects it to be
		// the registered manager.
		var go = new GameObject("Localisation");
		go.SetActive(false);
		var manager = go.AddComponent<LocalisationManager>();
		SetField(manager, "m_Data", data);
		go.SetActive(true);
		return manager;
	}

	[Fact]
	public void SheetRowsAreParsedAndLookedUpByTheirIds()
	{
		// "1,024" must parse as 1024, and "=>" splits a response cell into the response and its
		// narration.
		var node = Row<NodeLoc>(new[] { "1,024", "The well is dry.", "Dig=>You dig.=>dropped", "Leave it", "Le puits est sec." },
			new[] { "id", "question", "yes_response", "no_response", "fr_question" });
		Assert.Equal(1024, node.ID);
		Assert.Equal("Dig", node.GetRightResponse(0));
		Assert.Equal("You dig.", node.GetRightNarration(0));
		Assert.Equal("Leave it", node.GetLeftResponse(0));
		Assert.False(node.HasNarration(true));
		// The fr_question column supplies the question for the French language index.
		Assert.Equal("Le puits est sec.", node.GetQuestion((int)SupportedLanguages.fr));

		var death = Row<DeathLoc>(new[] { "end_plague", "Plague", "", "Died of plague" }, new[] { "name", "title", "description", "summary" });
		var deed = Row<ObjectiveLoc>(new[] { "deed_mortal", "Mortal", "Live short" }, new[] { "name", "title", "objective" });
		var step = Row<SongPuzzleLoc>(new[] { "tourney_question1", "Who sings?" }, new[] { "id", "question" });
		var bearer = Row<BearerLoc>(new[] { "end", "Death" }, new[] { "bearer", "title" });
		Assert.Equal(DeathType.end_plague, death.DeathID);
		Assert.Null(death.GetDescription(0));
		Assert.Equal(ObjectiveType.deed_mortal, deed.DeedID);
		Assert.Equal((int)SongPuzzleStepType.tourney_question1, step.ID);
		Assert.Equal(BearerType.end, bearer.BearerID);

		var data = ScriptableObject.CreateInstance<LocalisationData>();
		var deaths = new DeathLoc[ReignsConstants.deathsCount];
		deaths[(int)DeathType.end_plague] = death;
		var bearers = new BearerLoc[ReignsConstants.bearerCount];
		bearers[(int)BearerType.end] = bearer;
		SetField(data, "m_DeathLoc", deaths);
		SetField(data, "m_BearerLoc", bearers);
		// Only index 2 holds a node row, so GetNodeLoc(3), past the array's end, must give null
		// rather than throw.
		SetField(data, "m_NodeLoc", new[] { null, null, node });
		SetField(data, "m_GeneralLoc", new[] { new GeneralLoc("yes", new[] { "Yes", "", "Ja" }) });
		var manager = Localisation(data);

		Assert.Same(manager, LocalisationUtil.LocalisationManager);
		Assert.Equal("Died of plague", manager.GetDeathLoc((int)DeathType.end_plague).GetSummary(0));
		Assert.Equal("Death", manager.GetBearerLoc((int)BearerType.end).GetTitle(0));
		Assert.Equal("The well is dry.", manager.GetNodeLoc(2).GetQuestion(0));
		Assert.Null(manager.GetNodeLoc(3));
		// Language 1's cell is empty and GetValue(1) is expected to give the first language's
		// text, while index 2 gives its own.
		Assert.Equal("Yes", manager.GetGeneralLoc("yes").GetValue(1));
		Assert.Equal("Ja", manager.GetGeneralLoc("yes").GetValue(2));
		Assert.Null(manager.GetGeneralLoc("no"));
		Object.DestroyImmediate(manager.gameObject);
	}

	[Fact]
	public void AContextSurvivesItsJsonText()
	{
		var context = new Context();
		context.SetHeaderValue(HeaderType.sorcerer, 65);
		context.ApplyValue(new DataElement(DataElementType.custom, (int)CustomType.level, 2, ElementOp.set, toKeep: true));
		context.ApplyValue(new DataElement(DataElementType.link, 12, 3, ElementOp.none));
		context.SetBearerMet(BearerType.end);
		context.tints[0] = 4;

		// Round-trips the context through JSON text; Deserialise returns true when the data loads.
		var text = Serialisation.ToJson(context.Serialise());
		var loaded = new Context();
		Assert.True(loaded.Deserialise(Serialisation.FromJson<JsonData>(text)));

		Assert.Equal(65, loaded.GetHeaderValue(HeaderType.sorcerer));
		Assert.Equal(2, loaded.GetCustomVarValue(CustomType.level));
		Assert.True(loaded.GetCustomVar(CustomType.level).toKeep);
		// The link's target and its ticks come back as parallel arrays, 12 paired with 3.
		Assert.Equal(new[] { 12 }, loaded.linkTarget);
		Assert.Equal(new[] { 3 }, loaded.linkTicks);
		Assert.True(loaded.IsBearerMet(BearerType.end));
		Assert.Equal(4, loaded.tints[0]);
	}
}
