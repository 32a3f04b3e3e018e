/*
 * A lazily created singleton that routes each frame's Update and Draw by CurrentState. PLAYING
 * forwards to the simulator and renderer, while the menu states drive CurrentMenu. HandleMenu runs
 * the action and data pairs of a selected item in order: it switches menus, sets the player count,
 * stores values in DataCollector, or starts a game. LoadContent must run before Update or Draw,
 * because it is what sets CurrentMenu.
 */
using System;
using System.Text;
using System.Timers;
using TalmeLix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PininRodizo
{
    class PRStateMasta
    {
        #region Singleton Pattern
        private static PRStateMasta Self = null;

        /// <summary>
        /// The instance is created on the first call and the same one is returned afterwards.
        /// </summary>
        public static PRStateMasta Get()
        {
            if (Self == null)
                Self = new PRStateMasta();
            return Self;
        }
        #endregion

        #region DataMembers
        public GameState CurrentState;
        public Menu CurrentMenu;
        
        #endregion

        #region Methods
        public void LoadContent()
        {
            MenuManager mm = MenuManager.Get();
            mm.LoadContent(PininRodizoGame.ContentMan, PininRodizoGame.Device,
                            "Menu//Courier12Font", "Menu//WhiteMenu2");
            // All four menu files are loaded before MainMenu is looked up, so GetMenu can find any
            // of them by name.
            mm.LoadMenus("Content//Menu//MainMenu.xml");
            mm.LoadMenus("Content//Menu//MapMenu.xml");
            mm.LoadMenus("Content//Menu//MapSelectMenu.xml");
            mm.LoadMenus("Content//Menu//HowToPlayMenu.xml");
            
            this.CurrentMenu = mm.GetMenu("MainMenu");
        }

        /// <summary>
        /// Any state not listed here does nothing during Update.
        /// </summary>
        public void Update()
        {
            switch (this.CurrentState)
            {

                case GameState.PLAYING:
                    PRSimulator.Get().Update();
                break;

                case GameState.MAIN_MENU:
                case GameState.PAUSED:
                case GameState.SUMMARY:
                    this.HandleMenu();
                break;
            }
        }

        public void HandleMenu()
        {
            // An item is returned only when one is chosen. Actions and Datas are read as parallel
            // lists, so Datas must have at least as many entries as Actions.
            MenuItem item = CurrentMenu.Update(PininRodizoGame.Time);
            if (item != null)
            {
                for (int i = 0; i < item.Actions.Count; i++)
                {
                    string action = item.Actions[i];
                    string data = item.Datas[i];
                    if (action == "Quit")
                    {
                        PininRodizoGame.Self.Exit();
                    }
                    else if (action == "StartGame")
                    {
                        // Uses the map name last stored by SetMap. Any actions after this one on
                        // the same item still run after the game starts.
                        this.ResetGame(DataCollector.Get().GetString("CurrentMap"));
                        this.CurrentState = GameState.PLAYING;
                    }
                    else if (action == "NewMenu" || action == "SubMenu")
                    {
                        // The menu being left is stored so that Break can return to it; the new
                        // menu is Reset, but a menu returned to by Break is not.
                        Menu prev = this.CurrentMenu;
                        this.CurrentMenu = MenuManager.Get().GetMenu(data);
                        this.CurrentMenu.PreviousMenu = prev;
                        this.CurrentMenu.Reset();
                    }
                    else if (action == "SetNumPlayer")
                    {
                        // int.Parse throws on non-numeric data. The value bounds how many
                        // PlayerData blocks a map load reads and how random-map bases are shared
                        // out.
                        PRSimulator.Get().NumberOfPlayers = int.Parse(data);
                    }
                    else if (action == "SetMap")
                    {
                        DataCollector.Get().SetValue("CurrentMap", data);
                    }
                    else if (action == "Break")
                    {
                        // On a menu with no previous menu, Break does nothing.
                        if (CurrentMenu.PreviousMenu != null)
                            CurrentMenu = CurrentMenu.PreviousMenu;
                    }
                    else if (action == "SetInt")
                    {
                        // data has the form "name:value", split at the first colon; for example
                        // "Speed:3" stores Speed = 3. Data without a colon makes Substring throw.
                        int colonIndex = data.IndexOf(':');
                        string valueName = data.Substring(0, colonIndex);
                        int valueInt = Convert.ToInt32(data.Substring(colonIndex + 1));
                        DataCollector.Get().SetValue(valueName, valueInt);
                    }
                    else if (action == "SetBool")
                    {
                        int colonIndex = data.IndexOf(':');
                        string valueName = data.Substring(0, colonIndex);
                        // Convert.ToBoolean accepts "True" or "False" in any letter case.
                        bool valueBool = Convert.ToBoolean(data.Substring(colonIndex + 1));
                        DataCollector.Get().SetValue(valueName, valueBool);
                    }
                    else if (action == "SetString")
                    {
                        int colonIndex = data.IndexOf(':');
                        string valueName = data.Substring(0, colonIndex);
                        // Only the first colon splits, so the stored string may itself contain
                        // colons.
                        string valueString = data.Substring(colonIndex + 1);
                        DataCollector.Get().SetValue(valueName, valueString);
                    }
                    else if (action == "SetFloat")
                    {
                        int colonIndex = data.IndexOf(':');
                        string valueName = data.Substring(0, colonIndex);
                        // Convert.ToSingle parses with the current culture's number format.
                        float valueFloat = Convert.ToSingle(data.Substring(colonIndex + 1));
                        DataCollector.Get().SetValue(valueName, valueFloat);
                    }
                    else if (action == "PlayMusic")
                        SoundManager.Get().PlayMusic(data);
                    

                }
            }
            
        }

        /// <summary>
        /// The new map becomes CurrentMap before Load because its lookups read CurrentMap.
        /// Simulator setup runs before Load, which reads the simulator's players. The renderer and
        /// simulator load only after the map holds its tiles, units and bases.
        /// </summary>
        public void ResetGame(string mapName)
        {
            PRMap.CurrentMap = new PRMap();
            PRSimulator.Get().SetupGame();
            PRMap.CurrentMap.Load(mapName);
            PRRenderer.Get().LoadMap();
            PRSimulator.Get().LoadMap();
        }

        /// <summary>
        /// Switches straight to MainMenu without calling Reset or changing its PreviousMenu.
        /// </summary>
        public void ReturnToMainMenu()
        {
            this.CurrentMenu = MenuManager.Get().GetMenu("MainMenu");
            this.CurrentState = GameState.MAIN_MENU;
        }

        /// <summary>
        /// MAIN_MENU, PAUSED and SUMMARY all draw the title and then the current menu.
        /// </summary>
        public void Draw()
        {
            switch (this.CurrentState)
            {
                case GameState.PLAYING:
                    PRRenderer.Get().Draw();
                break;

                case GameState.MAIN_MENU:
                case GameState.PAUSED:
                    PRRenderer.Get().DrawTitle();
                    this.CurrentMenu.Draw(PininRodizoGame.Time);
                break;

                case GameState.SUMMARY:
                    PRRenderer.Get().DrawTitle();
                    this.CurrentMenu.Draw(PininRodizoGame.Time);
                break;
            }
        }
        #endregion
    }
}
