/*
 * Runs the TalmeLix library against the game's content: menus loaded from XML, frame drawing,
 * radial and list menus, saved data, pad edge detection, bitmap palettes and sounds. Drawing is
 * checked through the text entries collected in PininRodizoGame.Device.DrawCalls. Input is
 * scripted through GamePad.SetState strings that name the inputs held, and each Update or Check
 * call reads the current string as one frame.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using TalmeLix;
using Xunit;

namespace PininRodizo.Tests
{
    /// <summary>
    /// The library's menus, frames, pad input and saved data, on the game's content.
    /// </summary>
    public class TalmeLixTests : GameTest
    {
        [Fact]
        public void MenuManagerReadsSizingSelectFramesAndImages()
        {
            string file = Path.GetTempFileName();
            // The XML entities put a line break and an escaped <Dark> marker into the frame text.
            // The marker is expected not to be drawn, while the text after it is drawn in a
            // different colour from the first line.
            File.WriteAllText(file, "<Menus>" +
                "<Menu Name='Test' X='Center' Y='Center' Width='Auto' Height='Auto'>" +
                "<Item Text='Alpha' Select='1,2'/><Item Text='Beta' X='Center'/>" +
                "<Image Asset='Textures\\Cursor' X='0' Y='50'/></Menu>" +
                "<Frame Name='Info' X='10' Y='20' Width='200' Height='100' Text='Light&#10;&lt;Dark&gt;Shaded'/>" +
                "</Menus>");
            MenuManager.Get().LoadMenus(file);

            Menu menu = MenuManager.Get().GetMenu("Test");
            // Centring with automatic size puts the 100 by 114 menu at (590, 303), so its middle
            // falls on (640, 360). The values 590 * 2 + 100 = 1280 and 303 * 2 + 114 = 720 follow
            // from that.
            Assert.Equal(new Rectangle(590, 303, 100, 114), menu.MenuRect);
            Assert.Equal(1, menu.GetItem(0).SelectX);
            Assert.Equal(2, menu.GetItem(0).SelectY);
            Assert.Equal(30, menu.GetItem(1).X);
            // The image at X 0, Y 50 comes back at (16, 66). Its position is shifted by 16 on both
            // axes, the same inset the frame's text gets from (10, 20) to (26, 36).
            Assert.Equal(new Rectangle(16, 66, 32, 32), menu.GetItem(2).GetSize(MenuManager.Get().Font));

            GUIFrame frame = MenuManager.Get().GetFrame("Info");
            frame.Draw(PininRodizoGame.Time);
            // The second line is drawn 20 pixels below the first, at the same X.
            Assert.Contains("String \"Light\" {X:26 Y:36} {R:0 G:0 B:139 A:255}", PininRodizoGame.Device.DrawCalls);
            Assert.Contains("String \"Shaded\" {X:26 Y:56} {R:128 G:128 B:128 A:255}", PininRodizoGame.Device.DrawCalls);
        }

        [Fact]
        public void RadialMenuLaysItemsOnACircleAndChoosesByDirection()
        {
            RadialMenu menu = new RadialMenu();
            foreach (string text in new[] { "First", "Second", "Third", "Fourth" })
                menu.AddItem(new MenuItem(text, "", text, text + " help", "", -1, -1, -2, -2));
            menu.AutoSize();
            menu.Draw(PininRodizoGame.Time);
            Vector2 first = StringAt("First"), second = StringAt("Second"), third = StringAt("Third"), fourth = StringAt("Fourth");
            // The items are expected around a centre: First to the left, Second above, Third to
            // the right and Fourth below.
            Assert.True(first.X < second.X && second.X < third.X);
            Assert.True(second.Y < first.Y && first.Y < fourth.Y);
            Assert.Equal(new Vector2(122, 336), StringAt("First help"));

            foreach (string[] pick in new[] { new[] { "Down", "Fourth" }, new[] { "Right", "Third" }, new[] { "Up", "Second" } })
            {
                // A frame with nothing held comes first so the next frame's direction and A count
                // as a fresh press. Update returns null while nothing is chosen.
                GamePad.SetState("");
                Assert.Null(menu.Update(PininRodizoGame.Time));
                GamePad.SetState(pick[0] + " A");
                Assert.Equal(pick[1], menu.Update(PininRodizoGame.Time).Text);
            }
        }

        [Fact]
        public void RemovingAnItemKeepsTheCursorOnARowThatIsLeft()
        {
            Menu menu = new Menu();
            menu.Initialize(MenuManager.Get().Sprites, MenuManager.Get().MenuTex, MenuManager.Get().Font, new Rectangle(-1, -1, -1, -1));
            foreach (string text in new[] { "First", "Second", "Third", "Fourth" })
                menu.AddItem(new MenuItem(text, "", text));
            // Empty frames between the two Down frames make each Down a separate press, so the
            // cursor moves twice from First.
            foreach (string frame in new[] { "", "Down", "", "Down", "" })
            {
                GamePad.SetState(frame);
                menu.Update(PininRodizoGame.Time);
            }
            menu.RemoveItem(menu.GetItem(3));
            GamePad.SetState("A");
            // After the fourth item is removed, the A press is expected to return Third.
            Assert.Equal("Third", menu.Update(PininRodizoGame.Time).Text);
        }

        /// <summary>
        /// The closing quote in the prefix keeps "First" from matching "First help". Splitting
        /// "String \"Light\" {X:26 Y:36} {...}" on these separators leaves "26" in parts[1] and
        /// "36" in parts[2]. If no call matches, Find returns null and Split throws.
        /// </summary>
        static Vector2 StringAt(string text)
        {
            string call = PininRodizoGame.Device.DrawCalls.Find(c => c.StartsWith("String \"" + text + "\""));
            string[] parts = call.Split(new[] { "{X:", " Y:", "}" }, StringSplitOptions.None);
            return new Vector2(float.Parse(parts[1]), float.Parse(parts[2]));
        }

        [Fact]
        public void DataCollectorDefaultsAndIncrement()
        {
            DataCollector data = DataCollector.Get();
            // Keys that were never set read as 0 and as an empty string.
            Assert.Equal(0, data.GetInt("Wins"));
            Assert.Equal("", data.GetString("Hero"));
            data.Increment("Wins");
            // After one Increment, a read with default 7 still yields 7. The next Increment builds
            // on that to give 8, and the stored 8 then beats a default of 1.
            Assert.Equal(7, data.GetInt("Wins", 7));
            data.Increment("Wins");
            Assert.Equal(8, data.GetInt("Wins"));
            Assert.Equal(8, data.GetInt("Wins", 1));
        }

        [Fact]
        public void DataCollectorSavesLoadsAndResets()
        {
            DataCollector data = DataCollector.Get();
            data.SetValue("Level", 3);
            data.SetValue("Won", true);
            data.SetValue("Hero", "Ann");
            data.SetValue("Speed", 2.5f);
            Assert.True(data.SaveData());
            // This change after saving is expected to be undone by LoadContent, which replaces the
            // values in memory with the saved ones.
            data.SetValue("Level", 9);

            data.LoadContent();
            Assert.Equal(3, data.GetInt("Level"));
            Assert.True(data.GetBool("Won"));
            Assert.Equal("Ann", data.GetString("Hero"));
            Assert.Equal(2.5f, data.GetFloat("Speed"));

            // ResetData is expected to delete Savegame.xml from the title location and bring
            // values back to their defaults.
            data.ResetData();
            Assert.False(File.Exists(Path.Combine(StorageContainer.TitleLocation, "Savegame.xml")));
            Assert.Equal(0, data.GetInt("Level"));
        }

        [Fact]
        public void PadButtonsReportTheFrameTheyGoDownAndNotAfterAReset()
        {
            Utilities.PadState state = new Utilities.PadState();
            bool a, b, x, y, left, right, up, down;
            GamePad.SetState("A B");
            Utilities.CheckButtons(0, out a, out b, out x, out y, ref state);
            Assert.True(a && b && !x && !y);
            // A is still held, but it reports only on the frame it went down.
            Utilities.CheckButtons(0, out a, out b, out x, out y, ref state);
            Assert.False(a || b);

            state.Reset();
            state.CursorSpeed = 0.1f;
            // After Reset, none of A, Down or the X marked Two: reports during 20 frames. Only
            // after one empty frame does the next A report.
            GamePad.SetState("A Down Two:X");
            for (int i = 0; i < 20; i++)
            {
                Utilities.CheckButtons(0, out a, out b, out x, out y, ref state);
                Utilities.CheckDirections(0, out left, out right, out up, out down, ref state);
                Assert.False(a || down || x);
            }
            GamePad.SetState("");
            Utilities.CheckButtons(0, out a, out b, out x, out y, ref state);
            GamePad.SetState("A");
            Utilities.CheckButtons(0, out a, out b, out x, out y, ref state);
            Assert.True(a);
        }

        [Fact]
        public void PalettizeBitmapNumbersColoursInTheOrderTheyAppear()
        {
            Texture2D bitmap = Utilities.BitmapToTex2D("Content/Maps/Island.png", PininRodizoGame.Device);
            int[,] indices = new int[bitmap.Width, bitmap.Height];
            // The palette starts with one entry and is passed by ref, and the call replaces it
            // with a four-colour array.
            Color[] palette = new Color[1];
            Utilities.PalettizeBitmap(bitmap, ref indices, ref palette);

            Assert.Equal(4, palette.Length);
            Assert.Equal(0xFF5E5348, palette[0].PackedValue);
            Assert.Equal(0xFF848484, palette[1].PackedValue);
            Assert.Equal(1, indices[1, 1]);
            Assert.Equal(0xFF395637, palette[indices[5, 1]].PackedValue);
            // Colours are numbered as they are first met, so pixel (0, 0) takes index 0 and (1, 1)
            // takes the next new colour, 1.
            Assert.Equal(0, indices[0, 0]);
        }

        [Fact]
        public void MenusAndGamesPlayTheirSounds()
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            // Sounds are checked as lines of console output. The finally block restores the
            // console even when Press throws.
            Console.SetOut(output);
            try
            {
                Press("Down", "B", "Up", "A", "A");
            }
            finally
            {
                Console.SetOut(console);
            }
            string[] played = { "Sound blip1", "Sound error2", "Sound doubleblip", "Music Opus1" };
            foreach (string sound in played)
                Assert.Contains(sound, output.ToString());
        }
    }
}
