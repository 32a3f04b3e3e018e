using System.IO;
using PininRodizo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PininRodizo.Tests
{
    /// <summary>
    /// Each test starts the game anew on the main menu and drives it through the pads, as the
    /// stand-in's input does. The game's singletons are shared, so tests run one at a time.
    /// </summary>
    public abstract class GameTest
    {
        internal PininRodizoGame Game;

        protected GameTest()
        {
            Game = new PininRodizoGame();
            Game.Run(new StringReader(""));
            PRStateMasta.Get().CurrentState = GameState.MAIN_MENU;
            // The menus start as if every button were held, so a first frame releases them.
            Game.Tick("");
        }

        /// <summary>
        /// Each frame is followed by one with nothing held.
        /// </summary>
        internal void Press(params string[] frames)
        {
            foreach (string frame in frames)
            {
                Game.Tick(frame);
                Game.Tick("");
            }
        }

        internal static PRSimulator Sim
        {
            get { return PRSimulator.Get(); }
        }

        internal static PRMap Map
        {
            get { return PRMap.CurrentMap; }
        }

        internal static PRPlayer Player(int index)
        {
            return Sim.AllPlayers[index];
        }

        internal static void StartIsland(int players)
        {
            Sim.NumberOfPlayers = players;
            PRStateMasta.Get().ResetGame("Content/Maps/Island.xml");
            PRStateMasta.Get().CurrentState = GameState.PLAYING;
        }

        internal static T Add<T>(T unit, int owner, int x, int y) where T : PRBaseUnit
        {
            unit.Owner = Player(owner);
            unit.X = x;
            unit.Y = y;
            Map.AllUnits.Add(unit);
            return unit;
        }

        /// <summary>
        /// Puts the active player's cursor on a tile and presses A there.
        /// </summary>
        internal void PressAt(int x, int y)
        {
            PRPlayer p = Player(Sim.ActivePlayer);
            p.CursorX = x;
            p.CursorY = y;
            Press("A");
        }
    }
}
