/*
 * Runs a turn-based match. SetupGame builds the player list, Update passes input to the player
 * whose turn it is, and EndTurn moves to the next active player, prunes losers, and then either
 * ends the game or prepares the new turn. A player loses when FindLosers finds that they own no
 * base and no unit on PRMap.CurrentMap, so it runs after attacks and at each turn change. EndGame
 * passes the result to the summary menu through the shared state machine. Callers reach one shared
 * instance through Get, and LoadMap must run once a map is current.
 */
using System;
using System.Collections.Generic;
using PininRodizo.Units;
using PininRodizo;
using TalmeLix;

namespace PininRodizo
{
    class PRSimulator
    {
        /// <summary>
        /// Instance returned by Get; it stays null until the first call.
        /// </summary>
        static PRSimulator Self;

        public static int MaxNumberOfPlayers = 4;

        public List<PRPlayer> AllPlayers = new List<PRPlayer>();
        /// <summary>
        /// Count of players that SetupGame creates; FindLosers sizes its flags by it, so it must
        /// equal AllPlayers.Count.
        /// </summary>
        public int NumberOfPlayers = 2;

        // state variables for menus
        public Menu RadialMenu;

        /// <summary>
        /// Index into AllPlayers of the player whose turn it is; CaptureBases also compares it with
        /// unit owners' Index.
        /// </summary>
        public int ActivePlayer;

        /// <summary>
        /// One flag per map cell, sized by LoadMap from the current map's width and height.
        /// </summary>
        public bool[,] MapOverlayGrid;

        public Random RandomGen;

        /// <summary>
        /// Index into SongList; EndTurn advances it before playing, so the first turn change plays
        /// SongList[1].
        /// </summary>
        public int CurrentSong;
        public string[] SongList;

        // singleton class
        public static PRSimulator Get()
        {
            // The instance is created on the first call, and later calls return the same object.
            if (Self == null)
                Self = new PRSimulator();

            return Self;
        }
        
        // initialize vars and the song list
        public PRSimulator()
        {
            RandomGen = new Random();
            SongList = new string[2];
            SongList[0] = "Opus1";
            SongList[1] = "Opus10";
        }

        public void SetupGame()
        {
            // Clearing first drops the players of a previous game. Each Index equals its list
            // position, which FindLosers uses to index both its flags and AllPlayers.
            AllPlayers.Clear();
            ActivePlayer = 0;
            for (int i = 0; i < NumberOfPlayers; i++)
            {
                PRPlayer p = new PRPlayer();
                p.Index = i;
                AllPlayers.Add(p);
            }
        }

        // update player and state machine/sub-state
        public void Update()
        {
            // Back on the first gamepad leaves the match whatever player is active.
            if (Microsoft.Xna.Framework.Input.GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.One).Buttons.Back == Microsoft.Xna.Framework.Input.ButtonState.Pressed)
                PRStateMasta.Get().ReturnToMainMenu();

            // Avoids indexing the list before SetupGame has filled it.
            if (AllPlayers.Count > 0)
                AllPlayers[ActivePlayer].Update();
        }

        public void Attack(ref List<PRBaseUnit> attackingUnits, int x, int y)
        {
            // Only the first unit in the list performs the attack; losers are rechecked at once so
            // a player who lost their last unit or base is marked inactive.
            attackingUnits[0].Attack(x, y);
            
            FindLosers();
        }

        public void LoadMap()
        {
            MapOverlayGrid = new bool[PRMap.CurrentMap.Width, PRMap.CurrentMap.Height];
        }

        // if a player has no units or bases remaining, they lose
        public void FindLosers()
        {
            PRMap map = PRMap.CurrentMap;
            // New bool arrays start false, so the loop below restates the default; a player stays
            // in only if some base or unit marks them.
            bool[] stillPlaying = new bool[NumberOfPlayers];
            
            for (int i = 0; i < NumberOfPlayers; i++)
                stillPlaying[i] = false;

            for (int i = 0; i < map.AllBases.Count; i++)
            {
                // Bases with no owner mark nobody.
                if (map.AllBases[i].Owner != null)
                    stillPlaying[map.AllBases[i].Owner.Index] = true;
            }

            for (int i = 0; i < map.AllUnits.Count; i++)
            {
                stillPlaying[map.AllUnits[i].Owner.Index] = true;
            }

            for (int i = 0; i < NumberOfPlayers; i++)
            {
                if (!stillPlaying[i])
                {
                    // Active is only ever cleared here; no player is brought back.
                    PRSimulator.Get().AllPlayers[i].Active = false;
                }
            }
        }

        // switch to next player and load their reset state
        public void EndTurn()
        {
            // The outgoing player's turn state is reset before the switch.
            AllPlayers[ActivePlayer].SetupTurn();

            ActivePlayer = (ActivePlayer + 1) % AllPlayers.Count;
            // Scans from the next seat, wrapping around, for the first active player. With 3
            // players, player 0 ending and player 1 inactive, it tries 1 then 2 and picks 2. If
            // none is active, ActivePlayer stays on the next seat.
            for (int i = 0; i < AllPlayers.Count; i++)
            {
                int tryPlayer = (ActivePlayer + i) % AllPlayers.Count;
                if (AllPlayers[tryPlayer].Active)
                {
                    ActivePlayer = tryPlayer;
                    break;
                }
            }

            // Losers are recomputed after the switch, and fewer than two active players ends the
            // game instead of starting the new turn.
            FindLosers();
            int countActive = 0;
            for (int i = 0; i < AllPlayers.Count; i++)
            {
                if (AllPlayers[i].Active)
                    countActive++;
            }

            if (countActive < 2)
                EndGame();
            else
                AllPlayers[ActivePlayer].SetupTurn();

            // Cycles through SongList, so with two entries the music alternates every turn.
            CurrentSong = (CurrentSong + 1) % SongList.Length;
            SoundManager.Get().PlayMusic(SongList[CurrentSong]);
        }

        public void EndGame()
        {
            // The first active player is reported, and the index is zero-based, so the first seat
            // shows as "Player 0 Wins". If no player is active the text still names player 0.
            int winnerIndex = 0;
            for (int i = 0; i < AllPlayers.Count; i++)
            {
                if (AllPlayers[i].Active)
                {
                    winnerIndex = i;
                    break;
                }
            }

            // tell player who won
            PRStateMasta.Get().CurrentMenu = MenuManager.Get().GetMenu("SummaryMenu");

            // Relies on a menu named "SummaryMenu" with at least one item; its first item gets the
            // winner text.
            MenuItem item = PRStateMasta.Get().CurrentMenu.GetItem(0);
            item.Text = string.Format("Player {0} Wins", winnerIndex);
            
            // make the menu look nice
            PRStateMasta.Get().CurrentMenu.AutoSizeItem(item);
            PRStateMasta.Get().CurrentMenu.AutoSize();
            
            PRStateMasta.Get().CurrentState = GameState.SUMMARY;
        }

        public void TryToCaptureBase(PRBaseUnit capturer)
        {
            PRBaseBase bbase = PRMap.CurrentMap.GetBaseAt(capturer.X, capturer.Y);

            // A base with no owner differs from the capturer's owner, so standing on it also sets
            // IsCapturing.
            if (bbase == null || bbase.Owner == capturer.Owner)
            {
                capturer.IsCapturing = false;
            }
            else
            {
                capturer.IsCapturing = true;
            }

            // set the capturer
            capturer.Owner.Capturer = capturer;
        }

        /// <summary>
        /// Transfers bases that already belong to another player when a unit of the active player
        /// stands on them; bases with no owner are left alone here. The base becomes not Ready, and
        /// break stops at the first matching unit.
        /// </summary>
        public void CaptureBases()
        {
            for (int i = 0; i < PRMap.CurrentMap.AllBases.Count; i++)
            {
                PRBaseBase b = PRMap.CurrentMap.AllBases[i];
                if (b.Owner != null)
                {
                    for (int k = 0; k < PRMap.CurrentMap.AllUnits.Count; k++)
                    {
                        PRBaseUnit unit = PRMap.CurrentMap.AllUnits[k];

                        if (unit.X == b.X && unit.Y == b.Y && unit.Owner != b.Owner
                            && unit.Owner.Index == ActivePlayer)
                        {
                            b.Owner = unit.Owner;
                            b.Ready = false;
                            break;
                        }
                    }
                }
            }
        }
    }
}
