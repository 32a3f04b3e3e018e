/*
 * Checks the menus as driven through the first pad: the main menu's drawing, Up, Down, A and B,
 * repeating a held button, starting a game from map selection, menu actions that store values in
 * DataCollector, quitting, and Back during play. Each test starts on the main menu set up by
 * GameTest. WriteMenus wraps extra menu XML in a Menus root in a temporary file for MenuManager to
 * load.
 */
using System.IO;
using TalmeLix;
using Xunit;

namespace PininRodizo.Tests
{
    public class MenuTests : GameTest
    {
        static string WriteMenus(string xml)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<Menus>" + xml + "</Menus>");
            return file;
        }

        [Fact]
        public void GameOpensOnTheMainMenu()
        {
            Assert.Equal("MainMenu", PRStateMasta.Get().CurrentMenu.Name);
            Game.Tick("");
            // The "2 Player Game" item is drawn in white with its top-left at (575, 310).
            Assert.Contains("String \"2 Player Game\" {X:575 Y:310} {R:255 G:255 B:255 A:255}", PininRodizoGame.Device.DrawCalls);
        }

        [Fact]
        public void UpDownAndAChooseBGoesBack()
        {
            // Down, Down, Up comes to a single Down, which chooses three players and opens
            // MapSelectMenu. B returns to the main menu.
            Press("Down", "Down", "Up", "A");
            Assert.Equal(3, Sim.NumberOfPlayers);
            Assert.Equal("MapSelectMenu", PRStateMasta.Get().CurrentMenu.Name);

            Press("B");
            Assert.Equal("MainMenu", PRStateMasta.Get().CurrentMenu.Name);

            Press("Down", "Down", "A");
            Assert.Equal("HowToPlayMenu", PRStateMasta.Get().CurrentMenu.Name);
            // A on HowToPlayMenu leads back to the main menu.
            Press("A");
            Assert.Equal("MainMenu", PRStateMasta.Get().CurrentMenu.Name);
        }

        [Fact]
        public void HeldDownMovesOnceThenRepeatsEveryTenthOfASecond()
        {
            // Four frames holding Down move the cursor only one item, so A picks three players.
            // Twelve held frames after B, Up, Up are expected to end on the four-player item.
            for (int i = 0; i < 4; i++)
                Game.Tick("Down");
            Press("A");
            Assert.Equal(3, Sim.NumberOfPlayers);

            Press("B", "Up", "Up");
            for (int i = 0; i < 12; i++)
                Game.Tick("Down");
            Press("A");
            Assert.Equal(4, Sim.NumberOfPlayers);
        }

        [Fact]
        public void MapSelectStartsAGameOnTheChosenMap()
        {
            // A, A takes the starting items of both menus: two players and Island, stored under
            // CurrentMap in DataCollector as the map's path.
            Press("A", "A");
            Assert.Equal(GameState.PLAYING, PRStateMasta.Get().CurrentState);
            Assert.Equal("Content/Maps/Island.xml", DataCollector.Get().GetString("CurrentMap"));
            Assert.Equal("Island", Map.name);
            Assert.Equal(2, Sim.AllPlayers.Count);
        }

        [Fact]
        public void SetActionsStoreValuesAndALockedItemWaitsForItsFlag()
        {
            // One A runs an item's own Action and each ActionElement under it. Each Data value is
            // a key:value pair parsed as the type the action names. The Secret item has Lock set
            // to Unlocked, so A does nothing there until that flag is true in DataCollector.
            MenuManager.Get().LoadMenus(WriteMenus(
                "<Menu Name='Options' X='Center' Y='Center' Width='Auto' Height='Auto'>" +
                "<Item Text='Set' Action='SetInt' Data='Volume:5'>" +
                "<ActionElement Action='SetBool' Data='Sound:true'/>" +
                "<ActionElement Action='SetString' Data='Name:Ann'/>" +
                "<ActionElement Action='SetFloat' Data='Speed:1.5'/></Item>" +
                "<Item Text='Secret' Action='SetInt' Data='Secret:1' Lock='Unlocked'/></Menu>"));
            PRStateMasta.Get().CurrentMenu = MenuManager.Get().GetMenu("Options");

            Press("", "A");
            DataCollector data = DataCollector.Get();
            Assert.Equal(5, data.GetInt("Volume"));
            Assert.True(data.GetBool("Sound"));
            Assert.Equal("Ann", data.GetString("Name"));
            Assert.Equal(1.5f, data.GetFloat("Speed"));

            Press("Down", "A");
            Assert.Equal(0, data.GetInt("Secret"));
            data.SetValue("Unlocked", true);
            Press("A");
            Assert.Equal(1, data.GetInt("Secret"));
        }

        [Fact]
        public void QuitEndsTheRun()
        {
            PininRodizoGame game = new PininRodizoGame();
            PRStateMasta.Get().CurrentState = GameState.MAIN_MENU;
            // Run reads one line per frame: the empty lines release Down between presses, four
            // Downs reach the quitting item, and A there ends the run, leaving the next line
            // unread.
            StringReader input = new StringReader("\nDown\n\nDown\n\nDown\n\nDown\n\nA\nnever read\n");
            game.Run(input);
            Assert.Equal("never read", input.ReadLine());
        }

        [Fact]
        public void BackOnTheFirstPadReturnsToTheMainMenuDuringPlay()
        {
            // A, A starts Island; Back on the first pad leaves play for the main menu.
            Press("A", "A");
            Press("Back");
            Assert.Equal(GameState.MAIN_MENU, PRStateMasta.Get().CurrentState);
            Assert.Equal("MainMenu", PRStateMasta.Get().CurrentMenu.Name);
        }

        [Fact]
        public void ANewGameAfterALargerOneStartsWithTheFirstPlayer()
        {
            // After a four-player game with player 3 active, Back and a new two-player game
            // through A, A must start with player 0. A frame then runs in that new game.
            StartIsland(4);
            Sim.ActivePlayer = 3;
            Press("Back", "A", "A");
            Assert.Equal(0, Sim.ActivePlayer);
            Game.Tick("");
        }
    }
}
