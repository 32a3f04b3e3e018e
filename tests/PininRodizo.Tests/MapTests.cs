using System.Collections.Generic;
using System.Linq;
using PininRodizo.Bases;
using PininRodizo.Units;
using Xunit;

namespace PininRodizo.Tests
{
    /// <summary>
    /// A game on the shipped Island map, played through the first player's pad.
    /// </summary>
    public class MapTests : GameTest
    {
        /// <summary>
        /// The empty frame after StartIsland lets the game run once in its playing state before any
        /// test presses a button.
        /// </summary>
        public MapTests()
        {
            StartIsland(2);
            Game.Tick("");
        }

        /// <summary>
        /// Each call fills a new list, so the result holds only what GetUnitsAt gives for that one
        /// tile.
        /// </summary>
        static List<PRBaseUnit> UnitsAt(int x, int y)
        {
            List<PRBaseUnit> units = new List<PRBaseUnit>();
            Map.GetUnitsAt(x, y, ref units);
            return units;
        }

        [Fact]
        public void IslandHasTheTerrainUnitsAndBasesItsFilesGive()
        {
            Assert.Equal(12, Map.Width);
            Assert.Equal(8, Map.Height);
            // Tiles are indexed [x, y]; for example, the base tile at (1, 1) is where GetBaseAt(1,
            // 1) finds the first player's factory.
            Assert.Equal(TerrainType.PLAIN, Map.Tile[0, 0]);
            Assert.Equal(TerrainType.HILL, Map.Tile[5, 1]);
            Assert.Equal(TerrainType.WATER, Map.Tile[5, 5]);
            Assert.Equal(TerrainType.BASE, Map.Tile[1, 1]);

            Assert.Equal(4, UnitsAt(1, 2).Count(u => u is Ninja && u.Owner == Player(0)));
            Assert.IsType<Zombie>(UnitsAt(3, 1).Single());
            Assert.Same(Player(1), UnitsAt(3, 1)[0].Owner);

            PRBaseBase factory = Map.GetBaseAt(1, 1);
            Assert.IsType<Factory>(factory);
            Assert.Same(Player(0), factory.Owner);
            // A neutral base starts with no owner and not ready, so no one can build there before
            // capturing it.
            PRBaseBase neutral = Map.GetBaseAt(5, 3);
            Assert.Equal(BaseType.NEUTRAL, neutral.Type);
            Assert.Null(neutral.Owner);
            Assert.False(neutral.Ready);
        }

        [Fact]
        public void PlayerDataPastThePlayerCountIsIgnored()
        {
            // With two players, every unit belongs to player 0 or 1. The tile at (2, 6) stays
            // empty and the base at (1, 6) has no owner, so the map's data for later players is
            // not applied.
            Assert.All(Map.AllUnits, u => Assert.True(u.Owner.Index < 2));
            Assert.Empty(UnitsAt(2, 6));
            Assert.Null(Map.GetBaseAt(1, 6).Owner);
        }

        [Fact]
        public void ANameThatIsNoFileGivesARandomMap()
        {
            // The name "Random" is no file, so ResetGame builds a 16-by-10 map. For three players
            // the test expects ten bases, each on a BASE tile, and five units per player.
            Sim.NumberOfPlayers = 3;
            PRStateMasta.Get().ResetGame("Random");
            Assert.Equal(16, Map.Width);
            Assert.Equal(10, Map.Height);
            Assert.Equal(10, Map.AllBases.Count);
            Assert.All(Map.AllBases, b => Assert.Equal(TerrainType.BASE, Map.Tile[b.X, b.Y]));
            for (int p = 0; p < 3; p++)
                Assert.Equal(5, Map.AllUnits.Count(u => u.Owner == Player(p)));
        }

        [Fact]
        public void AOnUnitsOfOneTypeStartsMovement()
        {
            PressAt(1, 2);
            Assert.Equal(PlayerState.MOVEMENT, Player(0).CurrentPlayerState);
            Assert.Equal(4, Player(0).SelectedUnits.Count);
            // The extra frame draws the movement state; a string beginning "Move 4" is expected,
            // matching the four selected ninjas.
            Game.Tick("");
            Assert.Contains(PininRodizoGame.Device.DrawCalls, c => c.StartsWith("String \"Move 4\""));
        }

        [Fact]
        public void MixedTypesOpenUnitSelectAndLeftOrRightSplitsThem()
        {
            // The added pirate makes the tile hold two unit types, so A opens UnitSelectMenu
            // instead of starting movement. A on the menu's starting item selects the pirate
            // alone.
            Add(new Pirate(), 0, 1, 2);
            PressAt(1, 2);
            Assert.Equal("UnitSelectMenu", Sim.RadialMenu.Name);
            Press("A");
            Assert.IsType<Pirate>(Player(0).SelectedUnits.Single());
            Assert.Equal(PlayerState.MOVEMENT, Player(0).CurrentPlayerState);

            // B goes back to browsing. Opening the menu again, Down then A selects the other
            // entry, which holds the four ninjas.
            Press("B");
            Assert.Equal(PlayerState.BROWSING_MAP, Player(0).CurrentPlayerState);
            PressAt(1, 2);
            Press("Down", "A");
            Assert.Equal(4, Player(0).SelectedUnits.Count(u => u is Ninja));
        }

        [Fact]
        public void OwnBaseWithUnitsOffersItsBuildMenu()
        {
            // A robot standing on the player's own factory makes the tile a unit choice as well.
            // The menu's third entry (two Downs) leads on to the factory's build menu.
            Add(new Robot(), 0, 1, 1);
            PressAt(1, 1);
            Assert.Equal("UnitSelectMenu", Sim.RadialMenu.Name);
            Press("Down", "Down", "A");
            Assert.Equal("Train Ninja", Sim.RadialMenu.GetItem(0).Text);
        }

        [Fact]
        public void AOnAnEmptyTileOpensTheTurnMenu()
        {
            PressAt(0, 0);
            Assert.Equal("TurnMenu", Sim.RadialMenu.Name);
            Assert.Equal(PlayerState.SUBMENU, Player(0).CurrentPlayerState);
        }

        [Fact]
        public void UnitsMoveInsideTheirGridAndBPutsThemBack()
        {
            PressAt(1, 2);
            // The cursor is kept inside the grid the stack can reach, so five Rights from x 1 end
            // at x 4. A then moves all four ninjas there, marks them moved and enters ATTACKING.
            Press("Right", "Right", "Right", "Right", "Right", "A");
            Assert.All(UnitsAt(4, 2), u => Assert.True(u.HasMoved));
            Assert.Equal(4, UnitsAt(4, 2).Count);
            Assert.Equal(PlayerState.ATTACKING, Player(0).CurrentPlayerState);

            // B in ATTACKING undoes the move: the ninjas are back at (1, 2), unmoved, and the
            // player is choosing a move again.
            Press("B");
            Assert.Equal(4, UnitsAt(1, 2).Count(u => !u.HasMoved));
            Assert.Equal(PlayerState.MOVEMENT, Player(0).CurrentPlayerState);
        }

        [Fact]
        public void AnAttackKillsAUnitTheRulesAllow()
        {
            PRBaseUnit robot = Add(new Robot(), 1, 1, 3);
            PressAt(1, 2);
            // A without moving keeps the stack at (1, 2). The cursor is expected to jump to the
            // enemy robot just below, at (1, 3), so the next A attacks it. The robot is removed
            // and all four ninjas survive.
            Press("A");
            Assert.Equal(3, Player(0).CursorY);
            Press("A");
            Assert.DoesNotContain(robot, Map.AllUnits);
            Assert.Equal(4, UnitsAt(1, 2).Count);
        }

        [Fact]
        public void AnAttackerDiesOnATileThatBeatsIt()
        {
            // A second-player ninja is placed next to the first player's lone pirate at (2, 1), on
            // the tile the zombie already holds. The pirate's attack kills the ninja, but the
            // pirate dies too, the zombie stays, and play returns to browsing.
            PRBaseUnit ninja = Add(new Ninja(), 1, 3, 1);
            PRBaseUnit pirate = UnitsAt(2, 1).Single();
            PressAt(2, 1);
            Press("A", "A");
            Assert.DoesNotContain(ninja, Map.AllUnits);
            Assert.DoesNotContain(pirate, Map.AllUnits);
            Assert.IsType<Zombie>(UnitsAt(3, 1).Single());
            Assert.Equal(PlayerState.BROWSING_MAP, Player(0).CurrentPlayerState);
        }

        [Fact]
        public void WaitingOnABaseCapturesItThroughBaseTypeMenu()
        {
            // A zombie of the first player is placed one tile left of the neutral base at (5, 3).
            // Moving it right onto the base makes the next frame offer a "Capture" string.
            // Choosing that opens BaseTypeMenu, whose starting item turns the base into an
            // Orphanage owned by the player and not ready.
            Add(new Zombie(), 0, 4, 3);
            PressAt(4, 3);
            Press("Right", "A");
            Game.Tick("");
            Assert.Contains(PininRodizoGame.Device.DrawCalls, c => c.StartsWith("String \"Capture\""));
            Press("A");
            Assert.Equal("BaseTypeMenu", Sim.RadialMenu.Name);

            Press("A");
            PRBaseBase captured = Map.GetBaseAt(5, 3);
            Assert.IsType<Orphanage>(captured);
            Assert.Same(Player(0), captured.Owner);
            Assert.False(captured.Ready);
            Assert.Equal(PlayerState.BROWSING_MAP, Player(0).CurrentPlayerState);
        }

        [Fact]
        public void AReadyBaseBuildsAUnit()
        {
            // With no units on it, A on the ready factory opens its build menu directly. A there
            // trains a ninja that is not ready, the factory loses its readiness, and no radial
            // menu is left open.
            PressAt(1, 1);
            Press("A");
            PRBaseUnit built = UnitsAt(1, 1).Single();
            Assert.IsType<Ninja>(built);
            Assert.False(built.Ready);
            Assert.False(Map.GetBaseAt(1, 1).Ready);
            Assert.Null(Sim.RadialMenu);
        }

        [Fact]
        public void ABuildThatCantStackIsRefused()
        {
            // The dinosaur's tile takes the unit menu's third entry to the build menu. Training a
            // ninja there is refused because it can't share the tile, so the dinosaur stays alone
            // and the factory keeps its readiness.
            Add(new Dinosaur(), 0, 1, 1);
            PressAt(1, 1);
            Press("Down", "Down", "A", "A");
            Assert.IsType<Dinosaur>(UnitsAt(1, 1).Single());
            Assert.True(Map.GetBaseAt(1, 1).Ready);
            Assert.Equal(PlayerState.BROWSING_MAP, Player(0).CurrentPlayerState);
        }

        [Fact]
        public void EndTurnReadiesTheNextPlayerAndRotatesTheMusic()
        {
            // Making the second player's base and one of its units not ready lets the test see End
            // Turn, the third TurnMenu entry, ready them again when player 1 becomes active.
            Map.GetBaseAt(10, 1).Ready = false;
            UnitsAt(9, 1)[0].Ready = false;
            string song = Sim.SongList[Sim.CurrentSong];
            PressAt(0, 0);
            Press("Down", "Down", "A");
            Assert.Equal(1, Sim.ActivePlayer);
            Assert.True(Map.GetBaseAt(10, 1).Ready);
            Assert.True(UnitsAt(9, 1)[0].Ready);
            // Ending the turn is also expected to switch to a different song.
            Assert.NotEqual(song, Sim.SongList[Sim.CurrentSong]);

            // After the turn passes, input on the second pad moves player 1's cursor, and one
            // Right brings it to x 1.
            Game.Tick("Two:Right");
            Assert.Equal(1, Player(1).CursorX);
        }

        [Fact]
        public void ForfeitEndsATwoPlayerGameWithTheOtherAsWinner()
        {
            PressAt(0, 0);
            // Forfeit is the fourth TurnMenu entry. With two players, the first player's forfeit
            // ends the game, and the summary's first line names player 1.
            Press("Down", "Down", "Down", "A");
            Assert.Equal(GameState.SUMMARY, PRStateMasta.Get().CurrentState);
            Assert.Equal("Player 1 Wins", PRStateMasta.Get().CurrentMenu.GetItem(0).Text);
        }

        [Fact]
        public void TheLastPlayerWithUnitsOrBasesWinsAtTheEndOfTheTurn()
        {
            // Removing every unit and base of player 1 leaves player 0 alone, so ending the turn
            // goes to SUMMARY. The next frame draws "Player 0 Wins" once, and its measured right
            // edge is expected to fit within the menu width less the border.
            Map.AllUnits.RemoveAll(u => u.Owner == Player(1));
            Map.AllBases.RemoveAll(b => b.Owner == Player(1));
            PressAt(0, 0);
            Press("Down", "Down", "A");
            Assert.Equal(GameState.SUMMARY, PRStateMasta.Get().CurrentState);
            Game.Tick("");
            Assert.Single(PininRodizoGame.Device.DrawCalls, c => c.StartsWith("String \"Player 0 Wins\""));
            TalmeLix.Menu summary = PRStateMasta.Get().CurrentMenu;
            TalmeLix.MenuItem line = summary.GetItem(0);
            Assert.True(line.GetSize(TalmeLix.MenuManager.Get().Font).Right <= summary.MenuRect.Width - summary.BorderWidth);
        }

        [Fact]
        public void AStackShowsItsCountPastThreeSprites()
        {
            Game.Tick("");
            List<string> calls = PininRodizoGame.Device.DrawCalls;
            // The four ninjas at (1, 2) show only three Ninja16 sprites plus a white "4" at (44,
            // 79). No stack draws a count of 1.
            Assert.Equal(3, calls.Count(c => c.StartsWith("Sprite Textures/Ninja16")));
            Assert.Contains("String \"4\" {X:44 Y:79} {R:255 G:255 B:255 A:255}", calls);
            Assert.DoesNotContain(calls, c => c.StartsWith("String \"1\""));

            // Three different units put on (0, 0) are expected as Pirate16, Ninja16 and Robot16
            // sprites at x -6, 6 and 18, 12 pixels apart, all at y 11.
            Add(new PRBaseUnit(), 0, 0, 0);
            Add(new Robot(), 0, 0, 0);
            Add(new Ninja(), 0, 0, 0);
            Game.Tick("");
            calls = PininRodizoGame.Device.DrawCalls;
            Assert.Contains(calls, c => c.StartsWith("Sprite Textures/Pirate16 {X:-6 Y:11 "));
            Assert.Contains(calls, c => c.StartsWith("Sprite Textures/Ninja16 {X:6 Y:11 "));
            Assert.Contains(calls, c => c.StartsWith("Sprite Textures/Robot16 {X:18 Y:11 "));
        }
    }
}
