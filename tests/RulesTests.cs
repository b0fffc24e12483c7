using System.Collections.Generic;
using Xunit;

// Rules that need no running scene, on the game's own classes.
public class RulesTests
{
	class Step : Command
	{
		readonly List<string> log; readonly string name;
		public Step(List<string> log, string name, Command next = null) { this.log = log; this.name = name; this.next = next; }
		public override Command execute() { log.Add(name); return next; }
	}

	static void RunAll(CommandsList list)
	{
		for (int i = 0; i < 100 && list.execute() != null; i++) { }
	}

	[Fact]
	public void CommandQueueRunsEachChainBeforeTheNextEntryAndInjectsAfterTheHead()
	{
		var log = new List<string>();
		var list = new CommandsList();
		list.Add(new Step(log, "a1", new Step(log, "a2")));
		list.Add(new Step(log, "b"));
		list.Inject(new Step(log, "injected"));
		RunAll(list);
		Assert.Equal(new[] { "a1", "injected", "a2", "b" }, log);
		Assert.True(list.Empty);
	}

	static DiceSidesSet Set(bool and, params GenericDiceSide[] sides)
	{
		var set = new DiceSidesSet { and = and };
		set.diceSet.AddRange(sides);
		return set;
	}

	[Fact]
	public void DiceMatchingCountsShortMatchAndAbove()
	{
		// Two swords wanted, one rolled: one short.
		Assert.False(DiceSidesSet.matchDiceSides(Set(true, new SwordDiceSide(), new SwordDiceSide()), Set(true, new SwordDiceSide(), new ShieldDiceSide())));
		Assert.Equal(1, DiceSidesSet.resultShort);
		// A composite face gives its parts: a double sword meets two swords, and a third sword is above.
		Assert.True(DiceSidesSet.matchDiceSides(Set(true, new SwordDiceSide(), new SwordDiceSide()), Set(true, new DoubleSwordDiceSide(), new SwordDiceSide())));
		Assert.Equal(3, DiceSidesSet.resultMatch);
		Assert.Equal(1, DiceSidesSet.resultAbove);
		// A composite face that meets a requirement is used with its parts: a double shield and a shield meet a double shield and a shield, none above.
		Assert.True(DiceSidesSet.matchDiceSides(Set(true, new DoubleShieldDiceSide(), new ShieldDiceSide()), Set(true, new DoubleShieldDiceSide(), new ShieldDiceSide())));
		Assert.Equal(0, DiceSidesSet.resultAbove);
		// An OR set is met by any one of its faces.
		Assert.True(DiceSidesSet.matchDiceSides(Set(false, new SignDiceSide(), new DodgeDiceSide()), Set(true, new DodgeDiceSide())));
	}

	[Fact]
	public void DiceRollConditionEvaluatesAndReports()
	{
		bool? reported = null;
		var condition = new DiceRollCondition(Set(true, new ShieldDiceSide())) { onEvaluate = r => reported = r };
		Assert.False(condition.evaluate(Set(true, new SwordDiceSide())));
		Assert.Equal(false, reported);
		Assert.Equal(1, condition.resultShort);
	}

	[Fact]
	public void ResourceTableGivesOnePartPerKeyInFixedOrder()
	{
		var set = ResourceSet.create(new System.Collections.Hashtable { { "Gold", 3 }, { "MagicLead", 1 }, { "VictoryPoints", 0 } });
		Assert.Equal(new[] { "MagicLeadResource", "GoldResource", "VictoryPointsResource" }, set.Resources.ConvertAll(r => r.GetType().Name));
		Assert.Equal(new[] { 1, 3, 0 }, set.Resources.ConvertAll(r => r.Amount));
		Assert.Throws<System.InvalidCastException>(() => ResourceSet.getAmount("3"));
	}
}
