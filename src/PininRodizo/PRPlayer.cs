/*
 * Runs one player's gamepad-driven turn as a state machine that Update steps once per frame.
 * Update reads the pad into button and direction flags, then acts on CurrentPlayerState: browsing
 * the map, moving or attacking with a selected group, or working a radial menu held on
 * PRSimulator. SelectedUnits is the shared selection, and its front unit [0] is the one being
 * driven. SetPlayerState builds the MapOverlayGrid from that unit, and MoveCursor uses the grid to
 * limit the cursor. NextSelectedUnitState takes the front unit through move, attack and capture,
 * then drops it and moves on to the next. HandleMenu carries out menu actions such as building
 * units, splitting the group, capturing bases and ending the turn.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using TalmeLix;
using PininRodizo.Bases;
using PininRodizo.Units;


namespace PininRodizo
{
	// At the moment, PRPlayer keeps track of the current state of input.

	internal class PRPlayer
	{
		/// <summary>
		/// Cleared by the Forfeit menu action just before the turn is ended.
		/// </summary>
		public bool Active = true;
		
		/// <summary>
		/// Pad index passed to Utilities.CheckButtons and CheckDirections.
		/// </summary>
		public int Index;
		public PlayerState CurrentPlayerState;
		/// <summary>
		/// Reset in the constructor and in every SetupTurn. It is passed by ref to the input
		/// checks, so they can carry pad state from one frame to the next.
		/// </summary>
		public Utilities.PadState LastPadState;
		
		public int CursorX;
		public int CursorY;
		/// <summary>
		/// Tile where the current group was picked up. B in MOVEMENT or ATTACKING puts every
		/// selected unit back here.
		/// </summary>
		public int MoveStartX;
		public int MoveStartY;
		
		public PRBaseBase SelectedBase;
		/// <summary>
		/// Index 0 is the active unit. SetPlayerState, UpdateHelpText and MoveCursorToAutoAttack
		/// all read [0], so the list must be non-empty in MOVEMENT and ATTACKING.
		/// </summary>
		public List<PRBaseUnit> SelectedUnits = new List<PRBaseUnit>();
		/// <summary>
		/// Read by the CreateBase action, which may replace the base under this unit and then
		/// clears its IsCapturing flag.
		/// </summary>
		public PRBaseUnit Capturer;

		public PRPlayer ()
		{
			LastPadState.Reset();
			LastPadState.CursorSpeed = 0.1f;
		}

		public void Update()
		{
			bool A, B, X, Y;
			bool MUP, MDOWN, MLEFT, MRIGHT;
			A = B = X = Y = false;
			MUP = MLEFT = MDOWN = MRIGHT = false;
			
			Utilities.CheckButtons(Index, out A, out B, out X, out Y, ref LastPadState);
			Utilities.CheckDirections(Index, out MLEFT, out MRIGHT, out MUP, out MDOWN, ref LastPadState);
			
			PRSimulator sim = PRSimulator.Get();
			
			switch (CurrentPlayerState)
			{
				case PlayerState.BROWSING_MAP:
					// While browsing, any open radial menu is dropped every frame.
					sim.RadialMenu = null;
					
					MoveCursor(MLEFT, MRIGHT, MUP, MDOWN);
					
					// Picks the next step from what stands under the cursor. Own base and units
					// open UnitSelectMenu, a base alone opens its build menu, and units alone open
					// UnitSelectMenu only if they are of more than one type. An empty tile opens
					// TurnMenu.
					if (A)
					{
						// Get our units
						PRMap.CurrentMap.GetUnitsAt(CursorX, CursorY, ref SelectedUnits, this, true, false, false);
						// Orders the selection with PRMap.CompareByTypeThenReady, which decides
						// which unit is at the front.
						SelectedUnits.Sort(PRMap.CompareByTypeThenReady);
						
						// Get our base
						SelectedBase = PRMap.CurrentMap.GetBaseAt(CursorX, CursorY, this, true);
						
						if (SelectedBase != null
							&& SelectedUnits.Count > 0)
						{
							sim.RadialMenu = MenuManager.Get().GetMenu("UnitSelectMenu");
							RecenterMenu(sim.RadialMenu);
							CurrentPlayerState = PlayerState.SUBMENU;
						}
						else if (SelectedBase != null)
						{
							sim.RadialMenu = SelectedBase.GetBuildMenu();
							RecenterMenu(sim.RadialMenu);
							CurrentPlayerState = PlayerState.SUBMENU;
						}
						else if (SelectedUnits.Count > 0)
						{
							// For example, Robot, Robot, Dino gives 2 types and opens the split
							// menu. Three Robots give 1 type and go straight to MOVEMENT.
							int Count = NumberOfUnitTypes(ref SelectedUnits);	
							if (Count > 1)
							{
								sim.RadialMenu = MenuManager.Get().GetMenu("UnitSelectMenu");
								CurrentPlayerState = PlayerState.SUBMENU;
							}
							else
							{
								SetPlayerState(PlayerState.MOVEMENT);
							}
						}
						else
						{
							sim.RadialMenu = MenuManager.Get().GetMenu("TurnMenu");
							RecenterMenu(sim.RadialMenu);
							CurrentPlayerState = PlayerState.SUBMENU;
						}
						
						// The start tile is recorded whenever units were picked, including the
						// menu paths, so a later B can restore it.
						if (SelectedUnits.Count > 0)
						{
							MoveStartX = CursorX;
							MoveStartY = CursorY;
						}
					}
					break;
					
				case PlayerState.MOVEMENT:
					sim.RadialMenu = null;
					
					// Move the cursor inside our movement range
					MoveCursor(MLEFT, MRIGHT, MUP, MDOWN);
					
					if (A)
					{
						// Move the units to that spot
						for (int i = 0; i < SelectedUnits.Count; i++)
							SelectedUnits[i].Move(CursorX, CursorY);
						
						// Move cursor to a target in our attack range
						MoveCursorToAutoAttack();
						
						// Move to the next unit (or back to browsing the map)
						NextSelectedUnitState();
					}
					else if (B)
					{
						// Reset Position
						for (int i = 0; i < SelectedUnits.Count; i++)
						{
							// Positions go back to the start tile before the selection is cleared,
							// so a cancelled move leaves no trace on the map.
							SelectedUnits[i].X = MoveStartX;
							SelectedUnits[i].Y = MoveStartY;
							SelectedUnits[i].Reset();
						}
						
						// Clear the units
						SelectedUnits.Clear();
						
						// Re-enter map browsing
						CurrentPlayerState = PlayerState.BROWSING_MAP;
						// The overlay is hidden because its grid belonged to the group that was
						// just cleared.
						PRRenderer.Get().canDrawMapOverlay = false;
					}
					break;
				
				case PlayerState.ATTACKING:
					sim.RadialMenu = null;
					
					// Move the cursor inside our attack range
					MoveCursor(MLEFT, MRIGHT, MUP, MDOWN);
					
					if (A)
					{
						// Attack!
						List<PRBaseUnit> DefendingUnits = new List<PRBaseUnit>();
						// SelectedUnits is passed by ref and may be changed by the attack, so its
						// Count is checked again afterwards.
						sim.Attack(ref SelectedUnits, CursorX, CursorY);
						// The target tile is queried after the attack. If it is now empty and
						// attackers remain, the attack counts as won, and the cursor goes back to
						// the front unit to look for the next adjacent target.
						PRMap.CurrentMap.GetUnitsAt(CursorX, CursorY, ref DefendingUnits);
						if (SelectedUnits.Count > 0
							&& DefendingUnits.Count == 0) // won
						{
							CursorX = SelectedUnits[0].X;
							CursorY = SelectedUnits[0].Y;
							MoveCursorToAutoAttack();
						}
						
						// Move to the next unit (or back to browsing the map)
						NextSelectedUnitState();
					}
					else if (B)
					{
						// Reset our position
						for (int i = 0; i < SelectedUnits.Count; i++)
						{
							SelectedUnits[i].X = MoveStartX;
							SelectedUnits[i].Y = MoveStartY;
							SelectedUnits[i].Reset();
						}
							
						// The cursor returns to the start tile before SetPlayerState rebuilds the
						// movement grid from the reset front unit.
						CursorX = MoveStartX;
						CursorY = MoveStartY;
						
						// Move back to our movement state
						SetPlayerState(PlayerState.MOVEMENT);
					}
					break;
				
				case PlayerState.SUBMENU:
					// HandleMenu may change the state or the menu this frame, and B is still
					// checked afterwards in the same frame.
					HandleMenu();
					
					if (B)
					{
						Menu radMenu = sim.RadialMenu;
						// B goes back one menu if there is one. Otherwise it closes the menu and
						// lets DetermineState choose where the selection stands.
						if (radMenu.PreviousMenu != null)
							sim.RadialMenu = radMenu.PreviousMenu;
						else
						{
							sim.RadialMenu = null;
							DetermineState();
						}
						
						SoundManager.Get().PlaySound("blip1");
					}
					break;
				
				default:
					// Any other state falls back to browsing with the overlay hidden.
					CurrentPlayerState = PlayerState.BROWSING_MAP;
					PRRenderer.Get().canDrawMapOverlay = false;
					break;
			}
			
			// Runs after the state has been handled, so the help text matches this frame's final
			// state.
			UpdateHelpText();
		}

		private void RecenterMenu(Menu men) {
			men.MenuRect.X = 0;
			men.MenuRect.Y = 0;
		}
		
		/// <summary>
		/// Counts distinct UnitType values. For example, Robot, Robot, Dino gives 2.
		/// </summary>
		private int NumberOfUnitTypes(ref List<PRBaseUnit> units)
		{
			List<UnitType> types = new List<UnitType>();
			
			for (int i = 0; i < units.Count; i++)
			{
				if (!types.Contains(units[i].Type))
					types.Add(units[i].Type);
			}
				
			return types.Count;
		}
		
		private void MoveCursor(bool left, bool right, bool up, bool down)
		{
			int NewCursorX = CursorX;
			int NewCursorY = CursorY;
			
			// The candidate tile is clamped to the map. Left and up are applied after right and
			// down, so if both of a pair are held, left or up wins: from CursorX 4, the result is
			// 3.
			if (right) NewCursorX = Math.Min(CursorX+1, PRMap.CurrentMap.Width-1);
			if (left) NewCursorX = Math.Max(CursorX-1, 0);
			if (down) NewCursorY = Math.Min(CursorY+1, PRMap.CurrentMap.Height-1);
			if (up) NewCursorY = Math.Max(CursorY-1, 0);
			
			switch (CurrentPlayerState)
			{
				case PlayerState.ATTACKING:
				case PlayerState.MOVEMENT:
					// In MOVEMENT and ATTACKING the cursor may only land on cells marked true in
					// MapOverlayGrid.
					if (PRSimulator.Get().MapOverlayGrid[NewCursorX, NewCursorY])
					{
						CursorX = NewCursorX;
						CursorY = NewCursorY;
					}
					else
					{
						// When the stepped-to cell is not allowed, the whole grid is scanned for
						// the nearest allowed cell by Manhattan distance that lies in a pressed
						// direction. With the cursor at (3,3), right held and (4,3) blocked, (6,3)
						// at distance 3 beats (5,5) at distance 4. The 999 start value means the
						// cursor stays put if nothing qualifies. Ties keep the first cell found in
						// x-then-y order.
						int LowestDiff = 999;
						
						#region SURROUND
						for (int x = 0; x < PRMap.CurrentMap.Width; x++)
						{
							for (int y = 0; y < PRMap.CurrentMap.Height; y++)
							{
								if (PRSimulator.Get().MapOverlayGrid[x, y])
								{
									int DiffX = (CursorX)-x;
									int DiffY = (CursorY)-y;
									int TotalDiff = Math.Abs(DiffX) + Math.Abs(DiffY);
									
									if ((DiffX < 0 && right && TotalDiff < LowestDiff)
										|| (DiffX > 0 && left && TotalDiff < LowestDiff)
										|| (DiffY < 0 && down && TotalDiff < LowestDiff)
										|| (DiffY > 0 && up && TotalDiff < LowestDiff))
									{
										LowestDiff = TotalDiff;
										NewCursorX = x;
										NewCursorY = y;
									}
								}
							}
						}
						
						if (LowestDiff < 999)
						{
							CursorX = NewCursorX;
							CursorY = NewCursorY;
						}
						#endregion
					}
					break;
				// Outside the range states the cursor moves freely within the map.
				default:
					CursorX = NewCursorX;
					CursorY = NewCursorY;
					break;
			}
		}

		/// <summary>
		/// Starts this player's turn. It readies every base and resets every unit whose Owner is
		/// this player, resets TurnMenu and returns to browsing.
		/// </summary>
		public void SetupTurn()
		{
			LastPadState.Reset();
			
			// Ready all our bases
			PRBaseBase Base = null;
			for (int i = 0; i < PRMap.CurrentMap.AllBases.Count; i++)
			{
				Base = PRMap.CurrentMap.AllBases[i];
				if (Base.Owner == this)
					Base.Ready = true;
			}
			
			// Reset all our units
			PRBaseUnit Unit = null;
			for (int i = 0; i < PRMap.CurrentMap.AllUnits.Count; i++)
			{
				Unit = PRMap.CurrentMap.AllUnits[i];
				if (Unit.Owner == this)
					Unit.Reset();
			}
			
			// Reset the turn menu
			Menu TurnMenu = MenuManager.Get().GetMenu("TurnMenu");
			TurnMenu.Reset();
			
			CurrentPlayerState = PlayerState.BROWSING_MAP;
		}
		
		/// <summary>
		/// Returns the first base in AllBases order that this player owns and is still ready. It
		/// returns that same base on each call until that base's Ready flag is cleared.
		/// </summary>
		public PRBaseBase GetNextActiveBase()
		{
			PRBaseBase Base = null;
			for (int i = 0; i < PRMap.CurrentMap.AllBases.Count; i++)
			{
				Base = PRMap.CurrentMap.AllBases[i];
				if (Base.Owner == this
					&& Base.Ready)
				{
					return Base;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Returns the first owned ready unit in AllUnits order, or null if there is none. It
		/// behaves like GetNextActiveBase.
		/// </summary>
		public PRBaseUnit GetNextActiveUnit()
		{
			PRBaseUnit Unit = null;
			for (int i = 0; i < PRMap.CurrentMap.AllUnits.Count; i++)
			{
				Unit = PRMap.CurrentMap.AllUnits[i];
				if (Unit.Owner == this 
					&& Unit.Ready)
				{
					return Unit;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Moves the front unit to its next pending step: MOVEMENT, then ATTACKING, then the
		/// BaseTypeMenu if it is capturing. Once all are done, the unit is marked not ready,
		/// removed from the selection, and the call recurses to the next unit. An empty list ends
		/// in browsing.
		/// </summary>
		private void NextSelectedUnitState()
		{	
			// Remove the last maybe, then move to the next selected
			if (SelectedUnits.Count < 1)
			{
				SetPlayerState(PlayerState.BROWSING_MAP);				
				return;
			}
			
			PRBaseUnit currUnit = SelectedUnits[0];
			if (!currUnit.HasMoved)
			{
				SetPlayerState(PlayerState.MOVEMENT);
				return;
			}
			else if (!currUnit.HasAttacked)
			{
				SetPlayerState(PlayerState.ATTACKING);
				return;
			}
			else if (currUnit.IsCapturing)
			{	
				Menu lastMenu = PRSimulator.Get().RadialMenu;
				PRSimulator.Get().RadialMenu = MenuManager.Get().GetMenu("BaseTypeMenu");
				// Linking the previous menu lets B or Cancel step back to the menu that was open
				// before.
				PRSimulator.Get().RadialMenu.PreviousMenu = lastMenu;
				RecenterMenu(PRSimulator.Get().RadialMenu);
				SetPlayerState(PlayerState.SUBMENU);
				return;
			}
			
			currUnit.Ready = false;
			SelectedUnits.RemoveAt(0);
			NextSelectedUnitState();
		}

		/// <summary>
		/// Makes the same checks as NextSelectedUnitState but never finishes or removes a unit. If
		/// the front unit has moved and attacked and is not capturing, the state is left unchanged.
		/// </summary>
		public void DetermineState()
		{
			if (SelectedUnits.Count > 0)
			{
				if (!SelectedUnits[0].HasMoved)
				{
					SetPlayerState(PlayerState.MOVEMENT);
					return;
				}
				else if (!SelectedUnits[0].HasAttacked)
				{
					SetPlayerState(PlayerState.ATTACKING);
					return;
				}
				else if (SelectedUnits[0].IsCapturing)
				{
					Menu lastMenu = PRSimulator.Get().RadialMenu;
					PRSimulator.Get().RadialMenu = MenuManager.Get().GetMenu("BaseTypeMenu");
					PRSimulator.Get().RadialMenu.PreviousMenu = lastMenu;
					SetPlayerState(PlayerState.SUBMENU);
					return;
				}
			}
			else
			{
				SetPlayerState(PlayerState.BROWSING_MAP);
			}
		}

		/// <summary>
		/// For MOVEMENT and ATTACKING, this rebuilds MapOverlayGrid from SelectedUnits[0] and shows
		/// the overlay, so the selection must not be empty. SUBMENU leaves both the grid and the
		/// overlay flag as they were.
		/// </summary>
		public void SetPlayerState(PlayerState nextState)
		{
			switch (nextState)
			{
				case PlayerState.MOVEMENT:
					SelectedUnits[0].BuildMovementGrid(ref PRSimulator.Get().MapOverlayGrid);
					PRRenderer.Get().canDrawMapOverlay = true;
					break;
				
				case PlayerState.ATTACKING:
					SelectedUnits[0].BuildAttackGrid(ref PRSimulator.Get().MapOverlayGrid);
					PRRenderer.Get().canDrawMapOverlay = true;
					break;
				
				case PlayerState.BROWSING_MAP:
					PRRenderer.Get().canDrawMapOverlay = false;
					break;
			}
			
			CurrentPlayerState = nextState;
		}

		/// <summary>
		/// Clears the help text while browsing or in a menu. While moving or attacking, it hands
		/// the cursor tile and the group size to the front unit.
		/// </summary>
		public void UpdateHelpText()
		{
			if (CurrentPlayerState == PlayerState.BROWSING_MAP)
			{
				PRRenderer.Get().HelpText = "";
				return;
			}
			else if (CurrentPlayerState == PlayerState.MOVEMENT)
			{
				SelectedUnits[0].UpdateMoveHelpText(CursorX, CursorY, SelectedUnits.Count);
			}
			else if (CurrentPlayerState == PlayerState.ATTACKING)
			{
				SelectedUnits[0].UpdateAttackHelpText(CursorX, CursorY, SelectedUnits.Count);
			}
			else if (CurrentPlayerState == PlayerState.SUBMENU)
			{
				PRRenderer.Get().HelpText = "";
				return;
			}
		}
		
		/// <summary>
		/// Checks up, left, right and down in that order, and puts the cursor on the first tile
		/// with an enemy the front unit can attack. If there is none, the cursor goes back to the
		/// front unit.
		/// </summary>
		public void MoveCursorToAutoAttack()
		{
			List<PRBaseUnit> Neighbors = new List<PRBaseUnit>();
			if (AreAttackableEnemiesHere(CursorX, CursorY-1, ref Neighbors))
				CursorY -= 1;
			else if (AreAttackableEnemiesHere(CursorX-1, CursorY, ref Neighbors))
				CursorX -= 1;
			else if (AreAttackableEnemiesHere(CursorX+1, CursorY, ref Neighbors))
				CursorX += 1;
			else if (AreAttackableEnemiesHere(CursorX, CursorY+1, ref Neighbors))
				CursorY += 1;
			else
			{
				CursorX = SelectedUnits[0].X;
				CursorY = SelectedUnits[0].Y;
			}
		}
		
		private bool AreAttackableEnemiesHere(int x, int y, ref List<PRBaseUnit> neighbors)
		{
			// Off-map positions are clamped to the edge. For example, x = -1 becomes 0, so at the
			// map edge the clamped tile is checked instead.
			x = Math.Max(0, Math.Min(PRMap.CurrentMap.Width-1, x));
			y = Math.Max(0, Math.Min(PRMap.CurrentMap.Height-1, y));
			
			PRMap.CurrentMap.GetUnitsAt(x, y, ref neighbors);
			if (neighbors.Count > 0)
			{
				// Only the first unit's owner is checked to decide whether the tile is hostile.
				if (neighbors[0].Owner != this) // there are enemies here...
				{					
					// Both types start as COUNT and are filled by PRMap.GetFirstTwoTypes. The tile
					// counts as attackable if the front unit can attack either type.
					UnitType first = UnitType.COUNT;
					UnitType second = UnitType.COUNT;
					PRMap.GetFirstTwoTypes(ref neighbors, ref first, ref second);
					
					if (SelectedUnits[0].CanAttack(first)
						|| SelectedUnits[0].CanAttack(second))
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		public void HandleMenu()
		{
			PRSimulator sim = PRSimulator.Get();
			Menu currMenu = sim.RadialMenu;
			PRMap map = PRMap.CurrentMap;
			
			// Allow the menu to update (pass in our game time)
			MenuItem selected = currMenu.Update(PininRodizoGame.Time);
			
			// Check if we selected an item this frame
			// If we did, carry out its actions
			if (selected != null)
			{
				// Each entry in Actions is paired with the entry at the same index in Datas.
				for (int i = 0; i < selected.Actions.Count; i++)
				{
					string action = selected.Actions[i];
					if (action == "Select")
					{
						if (selected.Datas[i] == "Left" || selected.Datas[i] == "Right")
						{
							List<PRBaseUnit> newSelectedUnitsLeft, newSelectedUnitsRight;
							newSelectedUnitsLeft = new List<PRBaseUnit>();
							newSelectedUnitsRight = new List<PRBaseUnit>();
							
							// Splits the selection in two with PRMap.SplitListByType and keeps the
							// chosen side. If that side is empty, the player goes back to
							// browsing.
							PRMap.SplitListByType(SelectedUnits, newSelectedUnitsLeft, newSelectedUnitsRight);
							
							if (selected.Datas[i] == "Left")
								SelectedUnits = newSelectedUnitsLeft;
							else
								SelectedUnits = newSelectedUnitsRight;
							
							if (SelectedUnits.Count > 0)
							{
								SetPlayerState(PlayerState.MOVEMENT);
							}
							else
							{
								CurrentPlayerState = PlayerState.BROWSING_MAP;
							}
						}
						else if (selected.Datas[i] == "Base")
						{
							if (SelectedBase == null)
								return;
							
							Menu BaseMenu = SelectedBase.GetBuildMenu();
							// The build menu links back to the current menu, so Cancel or B
							// returns to the selection menu.
							BaseMenu.PreviousMenu = currMenu;
							sim.RadialMenu = BaseMenu;
							RecenterMenu(sim.RadialMenu);
						}
					}
					else if (action == "Cancel")
					{
						if (currMenu.PreviousMenu != null)
							sim.RadialMenu = currMenu.PreviousMenu;
						else
						{
							sim.RadialMenu = null;
							CurrentPlayerState = PlayerState.BROWSING_MAP;
						}
					}
					else if (action == "CreateUnit")
					{		
						// Datas names the unit class, and an unrecognised name creates a plain
						// PRBaseUnit. The unit is placed on SelectedBase only if it can stack with
						// the units already there. On success it is not ready this turn and the
						// base is made unready. In every case the selection is cleared and the
						// menu closes.
						string unitclass = selected.Datas[i];
						PRBaseUnit Creation;
						
						#region Unit Type to Class
						if (unitclass == "Pirate") {
							Creation = new Pirate(); }
						else if (unitclass == "Ninja") {
							Creation = new Ninja(); }
						else if (unitclass == "Robot") {
							Creation = new Robot(); }
						else if (unitclass == "Dino") {
							Creation = new Dinosaur(); }
						else if (unitclass == "Zombie") {
							Creation = new Zombie(); }
						else {
							Creation = new PRBaseUnit(); }
						#endregion
						
						// Check for stacking
						List<PRBaseUnit> UnitsOnBase = new List<PRBaseUnit>();
						PRMap.CurrentMap.GetUnitsAt(SelectedBase.X, SelectedBase.Y, ref UnitsOnBase);
						
						if (Creation.CanStackWith(ref UnitsOnBase))
						{
							// Set its position/data
							Creation.X = SelectedBase.X;
							Creation.Y = SelectedBase.Y;
							Creation.Owner = this;
							Creation.Ready = false;
						
							// Add it
							PRMap.CurrentMap.AllUnits.Add(Creation);
						
							// And finally make the base unready
							SelectedBase.Ready = false;
							SelectedBase = null;
							SelectedUnits.Clear();
							CurrentPlayerState = PlayerState.BROWSING_MAP;
							sim.RadialMenu = null;
						}
						else
						{
							SoundManager.Get().PlaySound("error2");
							SelectedBase = null;
							SelectedUnits.Clear();
							CurrentPlayerState = PlayerState.BROWSING_MAP;
							sim.RadialMenu = null;
						}
					}
					else if (action == "NextUnit")
					{
						// Get the next unready unit, move cursor to that
						PRBaseUnit unit = GetNextActiveUnit();
						if (unit != null)
						{
							CursorX = unit.X;
							CursorY = unit.Y;
						}
						
						CurrentPlayerState = PlayerState.BROWSING_MAP;
					}
					else if (action == "NextBase")
					{
						// Get the next unready base, move cursor to that
						PRBaseBase Base = GetNextActiveBase();
						if (Base != null)
						{
							CursorX = Base.X;
							CursorY = Base.Y;
						}
						
						CurrentPlayerState = PlayerState.BROWSING_MAP;
					}
					else if (action == "EndTurn")
					{
						sim.EndTurn();
					}
					else if (action == "Forfeit")
					{
						Active = false;
						
						sim.EndTurn();
					}
					else if (action == "CreateBase")
					{
						// Replaces a base only when the capturer stands on a base owned by another
						// player. The new base has the type named in Datas, the capturer's owner,
						// the same tile and Ready false. Because it is removed and then added, it
						// moves to the end of AllBases, which changes the order used by
						// GetNextActiveBase.
						if(Capturer != null)
						{
							PRBaseBase captureTarget = map.GetBaseAt(Capturer.X, Capturer.Y);
							if(captureTarget != null && captureTarget.Owner != Capturer.Owner)
							{
								PRBaseBase newBase = null;
								
								#region Base Type to Class
								if (selected.Datas[i] == "Pinin") {
									newBase = new Orphanage();
								}
								
								if (selected.Datas[i] == "Ninro") {
									newBase = new Factory();
								}
								
								if (selected.Datas[i] == "Rodi") {
									newBase = new Laboratory();
								}
								
								if (selected.Datas[i] == "Dizo") {
									newBase = new IndianBurial();
								}
								
								if (selected.Datas[i] == "Zopi") {
									newBase = new WaterPark();
								}
								#endregion
								
								newBase.X = captureTarget.X;
								newBase.Y = captureTarget.Y;
								newBase.Owner = Capturer.Owner;
								newBase.Ready = false;
								
								map.AllBases.Remove(captureTarget);
								map.AllBases.Add(newBase);
							}
							// IsCapturing is cleared before NextSelectedUnitState runs, so the
							// front unit is finished and removed instead of reopening
							// BaseTypeMenu.
							Capturer.IsCapturing = false;
						}
						
						NextSelectedUnitState();
					}
				}
			}
		}
	}
}
