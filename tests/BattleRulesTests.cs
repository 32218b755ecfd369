using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

/// <summary>
/// The rules the battle jobs rest on, in-process: damage, skill ranges and areas, walking paths
/// and the Java data reader. The game keeps state in statics, so these run one at a time.
/// </summary>
[Collection("InProcess")]
public class BattleRulesTests
{
	/// <summary>
	/// A registry with what unit creation and the damage rules read: the campaign list (units read
	/// their level cap from the running campaign, here "Tut"), the buff list and the character engine.
	/// </summary>
	static SystemRegistry Registry()
	{
		SystemRegistry reg = new SystemRegistry();
		reg.cfg = new GameConfiguration();
		reg.game = new GameService(reg, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
			null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
		reg.cmps = new Campaigns(reg);
		reg.sm = new ManagerScenario(reg);
		typeof(ManagerScenario).GetField("campaignId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(reg.sm, "Tut");
		reg.buffList = new BuffList(reg);
		reg.ce = new EngineCharacter(reg);
		return reg;
	}

	/// <summary>A unit of a class from the scenario data, without sprites or equipment.</summary>
	static Char Unit(SystemRegistry reg, byte classId, int level, int faction)
	{
		return CharFactory.Create(reg, false, classId, level, "Unit" + classId, string.Empty, 1, 1, faction, false, 0, false, false, 0);
	}

	static void Defences(Char c, int phy, int mag, int bow)
	{
		c.SetDefPhy(phy);
		c.SetDefMag(mag);
		c.SetDefBow(bow);
	}

	// Base damage under 15 has no dice spread, so the amounts are exact.
	[Theory]
	[InlineData(Item.ATK_TYPE_PHY, 5)]		// D-Phy 50%
	[InlineData(Item.ATK_TYPE_MAG, 6)]		// D-Mag 40%
	[InlineData(Item.ATK_TYPE_BOW, 7)]		// D-Bow 35%: 3.5 is cut to 3 in the attacker's favour
	[InlineData(Item.ATK_TYPE_PIERCE, 7)]	// mixed damage meets the lowest defence
	public void EachAttackTypeMeetsItsOwnDefence(int attackType, int hpLoss)
	{
		SystemRegistry reg = Registry();
		Char attacker = Unit(reg, 35, 2, Faction.ALLY);
		Char defender = Unit(reg, 37, 2, Faction.ENEMY);
		Defences(defender, 50, 40, 35);
		Damage dmg = reg.ce.CalculateEffectiveDamage(attacker, defender, 10, attackType, false);
		Assert.Equal(hpLoss, dmg.amount);
		Assert.False(dmg.flagCritical);
	}

	[Fact]
	public void ACriticalHitCountsBeforeTheDefence()
	{
		SystemRegistry reg = Registry();
		Char attacker = Unit(reg, 35, 2, Faction.ALLY);
		Char defender = Unit(reg, 37, 2, Faction.ENEMY);
		Defences(defender, 50, 50, 50);
		attacker.SetCritChance(100);
		Damage dmg = reg.ce.CalculateEffectiveDamage(attacker, defender, 10, Item.ATK_TYPE_PHY, true);
		// 10 at 140% is 14, half of it gets through
		Assert.Equal(7, dmg.amount);
		Assert.True(dmg.flagCritical);
	}

	// An enemy's blow on an ally is softened on the easy settings and grows by 4% per level the
	// enemy is above the ally; an ally's blow on an enemy is never softened.
	[Theory]
	[InlineData(GameOptions.DIFFICULTY_1, 0, Faction.ENEMY, 8)]		// 14 at 60%
	[InlineData(GameOptions.DIFFICULTY_2, 0, Faction.ENEMY, 11)]	// 14 at 80%
	[InlineData(GameOptions.DIFFICULTY_3, 0, Faction.ENEMY, 14)]
	[InlineData(GameOptions.DIFFICULTY_3, 2, Faction.ENEMY, 15)]	// 14 at 108%
	[InlineData(GameOptions.DIFFICULTY_1, 2, Faction.ENEMY, 9)]		// 14 at 68%
	[InlineData(GameOptions.DIFFICULTY_1, 2, Faction.ALLY, 14)]
	public void DifficultyAndLevelsScaleBlowsOnAllies(int difficulty, int levelsAbove, int attackerFaction, int hpLoss)
	{
		int saved = GameOptions.difficulty;
		try {
			GameOptions.difficulty = difficulty;
			SystemRegistry reg = Registry();
			Char attacker = Unit(reg, 37, 2 + levelsAbove, attackerFaction);
			Char defender = Unit(reg, 35, 2, attackerFaction == Faction.ENEMY ? Faction.ALLY : Faction.ENEMY);
			Defences(defender, 0, 0, 0);
			Assert.Equal(hpLoss, reg.ce.CalculateEffectiveDamage(attacker, defender, 14, Item.ATK_TYPE_PHY, false).amount);
		}
		finally {
			GameOptions.difficulty = saved;
		}
	}

	// The tutorial's skills: Power Stab (9) hits an adjacent foe, Fire Bolt (25) reaches 3 tiles,
	// Aimed Shot (36) 2 to 4 tiles but not an adjacent one, Firestorm (7) up to 5 tiles.
	[Theory]
	[InlineData(9, 1, 0, true)]
	[InlineData(9, 1, 1, false)]
	[InlineData(25, 2, 1, true)]
	[InlineData(25, 2, 2, false)]
	[InlineData(25, 0, 0, false)]
	[InlineData(36, 1, 0, false)]
	[InlineData(36, 0, 4, true)]
	[InlineData(36, 3, 2, false)]
	[InlineData(7, 5, 0, true)]
	[InlineData(7, 3, 3, false)]
	public void SkillsReachTheirRange(int spmId, int dx, int dy, bool inRange)
	{
		SPM spm = SPMFactory.Create(Registry(), spmId);
		Assert.Equal(inRange, ActRng.IsInRange(new Coord(4, 4), new Coord(4 + dx, 4 + dy), spm.GetRangeType(null)));
	}

	[Fact]
	public void FirestormBurnsTheTargetAndItsFourNeighboursFireBoltOnlyTheTarget()
	{
		SystemRegistry reg = Registry();
		CoordList storm = AoE.GetAreaEffectCoords(new Coord(5, 4), SPMFactory.Create(reg, 7).GetAoEType(null));
		Assert.Equal(new[] { "4,4", "5,3", "5,4", "5,5", "6,4" }, Names(storm));
		CoordList bolt = AoE.GetAreaEffectCoords(new Coord(5, 4), SPMFactory.Create(reg, 25).GetAoEType(null));
		Assert.Equal(new[] { "5,4" }, Names(bolt));
	}

	static string[] Names(CoordList list)
	{
		string[] names = new string[list.GetSize()];
		for (int i = 0; i < names.Length; i++)
			names[i] = list.Get(i).GetX() + "," + list.Get(i).GetY();
		Array.Sort(names, StringComparer.Ordinal);
		return names;
	}

	/// <summary>A 5x3 field with a wall at (3,1) and (3,2): from (1,2) to (5,2) the way leads round
	/// through row 3 in 6 steps.</summary>
	static CoordList FieldWithWall()
	{
		CoordList walkable = new CoordList();
		for (int x = 1; x <= 5; x++)
			for (int y = 1; y <= 3; y++)
				if (!(x == 3 && y < 3))
					walkable.Add(new Coord(x, y));
		return walkable;
	}

	[Fact]
	public void AWalkGoesRoundTheWallOnAShortestPath()
	{
		CoordList path = FieldWithWall().GetWalkingPath(new Coord(1, 2), new Coord(5, 2), CoordList.NO_STEP_LIMIT);
		Assert.NotNull(path);
		Assert.Equal(6, path.GetSize());
		Coord previous = new Coord(1, 2);
		for (int i = 0; i < path.GetSize(); i++) {
			Assert.Equal(1, previous.GetDistance(path.Get(i)));
			Assert.False(path.Get(i).GetX() == 3 && path.Get(i).GetY() < 3, "through the wall");
			previous = path.Get(i);
		}
		Assert.True(path.GetLast().Equals(5, 2));
	}

	[Theory]
	[InlineData(5, false)]
	[InlineData(6, true)]
	public void AWalkLongerThanTheStepLimitIsNoWalk(int maxSteps, bool found)
	{
		Assert.Equal(found, FieldWithWall().GetWalkingPath(new Coord(1, 2), new Coord(5, 2), maxSteps) != null);
	}

	[Fact]
	public void AWalkToATileOffTheFieldIsNoWalk()
	{
		Assert.Null(FieldWithWall().GetWalkingPath(new Coord(1, 2), new Coord(3, 1), CoordList.NO_STEP_LIMIT));
	}

	static BinaryReader Bytes(string hex)
	{
		return new BinaryReader(new MemoryStream(Convert.FromHexString(hex.Replace(" ", string.Empty))));
	}

	[Fact]
	public void TheJavaReaderReadsIntsAndModifiedUtf8()
	{
		BinaryReader br = Bytes("FFFFFFFE 00000102 0006 41 C080 E282AC 0000");
		Assert.Equal(-2, Platform.ReadJavaInt(br));
		Assert.Equal(258, Platform.ReadJavaInt(br));
		Assert.Equal("A\0\u20AC", Platform.ReadJavaString(br));
		Assert.Equal(string.Empty, Platform.ReadJavaString(br));
	}

	[Theory]
	[InlineData(true, "00 00 01", typeof(EndOfStreamException))]			// an int cut short
	[InlineData(false, "00", typeof(EndOfStreamException))]				// a length cut short
	[InlineData(false, "0005 41 42", typeof(EndOfStreamException))]		// fewer bytes than the length says
	[InlineData(false, "0001 80", typeof(FormatException))]				// a continuation byte as first byte
	[InlineData(false, "0002 C3 41", typeof(FormatException))]			// a two-byte character without its continuation
	[InlineData(false, "0002 E2 82", typeof(FormatException))]			// a three-byte character cut by the length
	[InlineData(false, "0001 F0", typeof(FormatException))]				// a four-byte lead, not in modified UTF-8
	public void TheJavaReaderRefusesBadData(bool readInt, string hex, Type error)
	{
		BinaryReader br = Bytes(hex);
		Exception e = Record.Exception(() => {
			if (readInt)
				Platform.ReadJavaInt(br);
			else
				Platform.ReadJavaString(br);
		});
		Assert.IsType(error, e);
	}
}

/// <summary>Choices of the enemy AI, seen through the game: its first turn in battle 1.</summary>
public class EnemyAIRulesTests
{
	[Fact]
	public void BanditsInReachCloseInAndStrikeOneWithItsSkill()
	{
		using (GameProcess game = new GameProcess()) {
			game.StartFirstBattle();
			int aldric = Battle.HP(game, 2, 4), mira = Battle.HP(game, 2, 5);
			Battle.EndTurn(game);
			Assert.True(Battle.HP(game, 2, 4) < aldric && Battle.HP(game, 2, 5) < mira, "not both allies were struck\n" + Battle.Dump(game));
			int mpSpent = 0;
			foreach (int[] bandit in Battle.Tiles(game, "ch_warrior")) {
				Assert.True(Battle.Distance(bandit, new int[] { 2, 4 }) == 1 || Battle.Distance(bandit, new int[] { 2, 5 }) == 1, "a bandit stays out of reach\n" + Battle.Dump(game));
				game.TapTile(bandit[0], bandit[1]);
				GameProcess.Item mp = game.Find("text \"MP ");
				string[] values = mp.What.Substring(9).TrimEnd('"').Split('/');
				mpSpent += int.Parse(values[1]) - int.Parse(values[0]);
			}
			Assert.True(mpSpent > 0, "no bandit used its skill\n" + Battle.Dump(game));
		}
	}
}
