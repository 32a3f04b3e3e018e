/*
 * Checks the rules the five unit types follow and the turn bookkeeping of the simulation. The
 * constructor's StartIsland(3) call sets up each test. The tests read and change Map.AllUnits,
 * Map.AllBases, the players and Sim directly. They can do so freely because xUnit builds a new
 * instance of the class, and so a fresh island, for every test.
 */
using System.Collections.Generic;
using PininRodizo.Units;
using Xunit;

namespace PininRodizo.Tests
{
    /// <summary>
    /// The unit rules and the turn order that play on the map rests on.
    /// </summary>
    public class RuleTests : GameTest
    {
        public RuleTests()
        {
            StartIsland(3);
        }

        /// <summary>
        /// The order Pirate, Ninja, Robot, Dinosaur, Zombie is the cycle the first two tests index
        /// by position, and stepping one place past Zombie wraps back to Pirate. The units are new
        /// and not placed on the map.
        /// </summary>
        static PRBaseUnit[] AllTypes()
        {
            return new PRBaseUnit[] { new Pirate(), new Ninja(), new Robot(), new Dinosaur(), new Zombie() };
        }

        [Fact]
        public void EachTypeAttacksTheNextTwoAndWontStackWithTheTwoAfterThose()
        {
            PRBaseUnit[] units = AllTypes();
            for (int i = 0; i < units.Length; i++)
            {
                for (int j = 0; j < units.Length; j++)
                {
                    // This counts the steps forward from type i to type j around the five-type
                    // cycle. For example, with i = 3 (Dinosaur) and j = 0 (Pirate), (0 - 3 + 5) %
                    // 5 = 2, so the dinosaur may attack the pirate but may not stack with it.
                    int ahead = (j - i + units.Length) % units.Length;
                    // CanStackWith takes its list by ref, so each pair gets its own one-element
                    // list.
                    List<PRBaseUnit> there = new List<PRBaseUnit> { units[j] };
                    Assert.Equal(ahead == 1 || ahead == 2, units[i].CanAttack(units[j].Type));
                    // Stacking is refused only at 2 and 3 steps ahead. A type therefore stacks
                    // with its own kind, with the type one step ahead that it can also attack, and
                    // with the type four steps ahead.
                    Assert.Equal(ahead != 2 && ahead != 3, units[i].CanStackWith(ref there));
                }
            }
        }

        [Fact]
        public void TerrainRulesKeepEachTypeOffItsTiles()
        {
            TerrainType[] tiles = { TerrainType.PLAIN, TerrainType.HILL, TerrainType.WATER, TerrainType.BASE };
            // Rows follow the AllTypes order and columns follow the tiles order. For example, row
            // 0 lets a Pirate onto plain, water and base tiles but not onto hills.
            bool[][] allowed =
            {
                new[] { true, false, true, true },
                new[] { true, true, false, true },
                new[] { true, false, false, true },
                new[] { true, false, false, true },
                new[] { true, true, false, true },
            };
            PRBaseUnit[] units = AllTypes();
            for (int i = 0; i < units.Length; i++)
                for (int t = 0; t < tiles.Length; t++)
                    Assert.Equal(allowed[i][t], units[i].CanMoveOnType(tiles[t]));
            Assert.False(new PRBaseUnit().CanMoveOnType(TerrainType.WATER));
        }

        [Fact]
        public void APlainUnitMovesAndAttacksNothing()
        {
            // The last two arguments are the tile x and y, as the later Attack and Single checks
            // on (3, 1) show.
            PRBaseUnit plain = Add(new PRBaseUnit(), 0, 3, 2);
            List<PRBaseUnit> there = new List<PRBaseUnit>(AllTypes());
            // A unit of the base class is expected to stack with a list holding one unit of every
            // type.
            Assert.True(plain.CanStackWith(ref there));
            plain.Move(3, 3);
            Assert.True(plain.HasMoved);
            Assert.False(plain.Attack(3, 1));
            // Single proves that the failed attack left exactly one unit on (3, 1).
            Assert.Single(Map.AllUnits, u => u.X == 3 && u.Y == 1);
        }

        [Fact]
        public void MovementGridStopsAtEnemiesRangeAndStacking()
        {
            // The asserted tiles cover one reachable near tile, one at the edge of reach, one just
            // past it, the enemy zombie's tile and the tile beside it, and the dinosaur's tile. By
            // the cycle above, a Ninja (index 1) may not share a tile with a Dinosaur (index 3),
            // which is 2 steps ahead.
            Add(new Zombie(), 1, 1, 3);
            Add(new Dinosaur(), 0, 0, 2);
            PRBaseUnit ninja = Map.AllUnits.Find(u => u is Ninja);
            bool[,] grid = new bool[Map.Width, Map.Height];
            ninja.BuildMovementGrid(ref grid);

            Assert.True(grid[1, 2]);
            Assert.True(grid[4, 2]);
            Assert.False(grid[5, 2]);
            Assert.False(grid[1, 3]);
            Assert.False(grid[1, 4]);
            Assert.False(grid[0, 2]);
            Assert.True(grid[0, 3]);
        }

        [Fact]
        public void APirateThatStaysPutFiresItsCannonTwoTilesFar()
        {
            PRBaseUnit pirate = Map.AllUnits.Find(u => u is Pirate);
            bool[,] grid = new bool[Map.Width, Map.Height];
            pirate.Move(2, 1);
            pirate.BuildAttackGrid(ref grid);
            Assert.True(grid[2, 1]);
            Assert.True(grid[4, 1]);
            Assert.True(grid[3, 2]);
            Assert.False(grid[4, 2]);

            // After a further move, the tile two below the new position, (2, 2), is expected to be
            // out of reach.
            pirate.Move(2, 0);
            pirate.BuildAttackGrid(ref grid);
            Assert.False(grid[2, 2]);
        }

        [Fact]
        public void AnOverdrivenRobotCantAttackUntilItsNextTurn()
        {
            PRBaseUnit robot = Map.AllUnits.Find(u => u is Robot && u.Owner == Player(0));
            // The first move covers 3 tiles and the second covers 4 more (3 back and 1 down). Only
            // after the second does the robot lose its attack, and Reset gives it back.
            robot.Move(robot.X + 3, robot.Y);
            Assert.True(robot.CanAttack(UnitType.ZOMBIE));
            robot.Move(robot.X - 3, robot.Y + 1);
            Assert.False(robot.CanAttack(UnitType.ZOMBIE));
            robot.Reset();
            Assert.True(robot.CanAttack(UnitType.ZOMBIE));
        }

        [Fact]
        public void ADinosaurStrikesTwice()
        {
            PRBaseUnit dino = Add(new Dinosaur(), 0, 6, 2);
            // Both zombies share (7, 2), yet one Attack is expected to clear the tile. With the
            // tile empty, a second Attack on it returns false.
            Add(new Zombie(), 1, 7, 2);
            Add(new Zombie(), 1, 7, 2);
            Assert.True(dino.Attack(7, 2));
            Assert.False(Map.AllUnits.Exists(u => u.X == 7 && u.Y == 2));
            Assert.False(dino.Attack(7, 2));
        }

        [Fact]
        public void PlayersWithNoUnitsOrBasesLose()
        {
            // Losing every unit is not enough to knock a player out. The player must also have no
            // bases left before FindLosers clears Active.
            Map.AllUnits.RemoveAll(u => u.Owner == Player(1));
            Sim.FindLosers();
            Assert.True(Player(1).Active);
            Map.AllBases.RemoveAll(b => b.Owner == Player(1));
            Sim.FindLosers();
            Assert.False(Player(1).Active);
            Assert.True(Player(0).Active);
        }

        [Fact]
        public void EndTurnSkipsPlayersWhoAreOut()
        {
            Player(1).Active = false;
            // Starting from player 0, the first EndTurn skips the inactive player 1 and lands on
            // 2. The next one wraps back to 0, and the game stays in the playing state.
            Sim.EndTurn();
            Assert.Equal(2, Sim.ActivePlayer);
            Sim.EndTurn();
            Assert.Equal(0, Sim.ActivePlayer);
            Assert.Equal(GameState.PLAYING, PRStateMasta.Get().CurrentState);
        }

        [Fact]
        public void SplitListByTypeKeepsTheFirstTwoTypes()
        {
            List<PRBaseUnit> units = new List<PRBaseUnit> { new Robot(), new Ninja(), new Pirate(), new Ninja() };
            List<PRBaseUnit> first = new List<PRBaseUnit>();
            List<PRBaseUnit> second = new List<PRBaseUnit>();
            // The pirate is expected alone in the first list and both ninjas in the second, so the
            // robot ends up in neither.
            PRMap.SplitListByType(units, first, second);
            Assert.All(first, u => Assert.IsType<Pirate>(u));
            Assert.Single(first);
            Assert.All(second, u => Assert.IsType<Ninja>(u));
            Assert.Equal(2, second.Count);
        }
    }
}
