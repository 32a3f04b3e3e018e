/*
 * Runs a popup menu over the framed panel: items sit on a grid of selection coordinates, the
 * gamepad moves a cursor over that grid, and Update returns the item chosen on a confirm press,
 * DefaultItem on a cancel press, or null. Negative sentinels in positions and selection
 * coordinates ask for automatic placement or centring, resolved by AddItem as items arrive and by
 * AutoSize once they are all in. The expected order is Initialize, AddItem for each item,
 * AutoSize, then Update and Draw each frame. While SubMenu is set, Update forwards to it and Draw
 * dims this menu and draws the sub-menu over it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
namespace TalmeLix
{
    /// <summary>
    /// This is a class for popup menus in the game
    /// </summary>
    public class Menu : GUIFrame
    {
        /// <summary>
        /// Sentinels for menu and item coordinates: AUTO asks for an automatic size or stacked
        /// position, CENTER for centring.
        /// </summary>
        public enum EPos
        {
            AUTO = -1,
            CENTER = -2,
        };

        /// <summary>
        /// Sentinels for selection coordinates: NONE makes the item ignore the cursor on that axis,
        /// AUTO takes the next free row in AddItem or NONE for the column.
        /// </summary>
        public enum ESel
        {
            NONE = -1,
            AUTO = -2,
        };

        public static bool AutoDescription = true;

        protected Utilities.PadState PrevState;

        protected int CursorPosX;
        protected int CursorPosY;
        protected int CursorMaxX;
        /// <summary>
        /// Highest selectable row; starting at -1 gives the first automatically numbered item row
        /// 0.
        /// </summary>
        protected int CursorMaxY = -1;

        protected List<MenuItem> Items;
        /// <summary>
        /// Returned by Update on B or Back; its action is "Break" until DefaultAction replaces it.
        /// </summary>
        private MenuItem DefaultItem;

        public Menu PreviousMenu;
        public Menu SubMenu;

        protected Rectangle DescriptionRect;

        private bool MenuCenterX;
        private bool MenuCenterY;
        private bool MenuAutoSizeX;
        private bool MenuAutoSizeY;

        /// <summary>
        /// Sets the default action of the menu.  For Back it would be set to "Break"
        /// </summary>
        public string DefaultAction
        {
            set
            {
                DefaultItem = new MenuItem("", value, "");
            }
        }

        public Menu()
        {
            Items = new List<MenuItem>();

            DefaultItem = new MenuItem("", "Break", "");
        }

        public override void Initialize(SpriteBatch sprites, Texture2D tex, SpriteFont font, Rectangle rect)
		{
			base.Initialize(sprites, tex, font, rect);

            DescriptionRect = new Rectangle(250, rect.Bottom, 300, 200);

            // The sentinels are left in MenuRect, so AutoSize must run to turn them into real
            // coordinates.
            if (rect.X == (int)EPos.CENTER) MenuCenterX = true;
            if (rect.Y == (int)EPos.CENTER) MenuCenterY = true;
            if (rect.Width == (int)EPos.AUTO) MenuAutoSizeX = true;
            if (rect.Height == (int)EPos.AUTO) MenuAutoSizeY = true;
		}

        public virtual void AutoSize()
        {
            //determine the bounding box for all the items
            int minX = 100, maxX = 0, minY = 100, maxY = 0;

            //first find the bounding box
            for (int i = 0; i < Items.Count; i++)
            {
                // Seeds of 100 and 0 cap the box's left and top at 100 and floor its right and
                // bottom at 0, whatever the items' extents.
                Rectangle rect = Items[i].GetSize(Font);

                if (rect.Left < minX) minX = rect.Left;
                if (rect.Right > maxX) maxX = rect.Right;
                if (rect.Top < minY) minY = rect.Top;
                if (rect.Bottom > maxY) maxY = rect.Bottom;
            }

            int prefWidth, prefHeight;
            // Centring uses MenuManager's preferred viewport: a 1280-wide viewport and a 400-wide
            // menu give MenuRect.X = 440.
            MenuManager.Get().GetPreferredViewport(out prefWidth, out prefHeight);

            //size the menu accordingly
            if (MenuAutoSizeX) MenuRect.Width = maxX - minX + (int)LineOffset.X * 2;
            // Auto sizes add one border per side to the items' box: items spanning 16..176 with a
            // 16-pixel border give a width of 192.
            if (MenuAutoSizeY) MenuRect.Height = maxY - minY + (int)LineOffset.Y * 2;
            if (MenuCenterX) MenuRect.X = (prefWidth - MenuRect.Width) / 2;
            if (MenuCenterY) MenuRect.Y = (prefHeight - MenuRect.Height) / 2;


            //now size the entries
            for (int i = 0; i < Items.Count; i++)
            {
                MenuItem item = Items[i];
                // Centred items are placed relative to the menu, since Draw adds MenuRect's
                // position to item coordinates; this pass must follow the resizing above.
                if (item.X == (int)EPos.CENTER)
                {
                    Rectangle rect = item.GetSize(Font);
                    item.X = (MenuRect.Width - rect.Width) / 2;
                }
                if (item.Y == (int)EPos.CENTER)
                {
                    Rectangle rect = item.GetSize(Font);
                    item.Y = (MenuRect.Height - rect.Height) / 2;
                }
            }

            //this is the position of the description rectangle if it gets displayed
            DescriptionRect = new Rectangle(MenuRect.X + MenuRect.Width / 2 - 150, MenuRect.Bottom, 300, 100);
        }

        public override void Reset()
        {
            PrevState.Reset();
            PrevState.CursorSpeed = 0.1f;
            CursorPosX = 0;
            CursorPosY = 0;
        }

        public void AddItem(MenuItem item)
        {
            // Coordinates become relative to the frame's inside edge by adding the border, so
            // AddItem must follow Initialize; CENTER is left for AutoSize.
            if (item.X != (int)EPos.CENTER)
            {
                if (item.X == (int)EPos.AUTO)
                    item.X = 0;
                item.X += (int)LineOffset.X;
            }

            if (item.Y != (int)EPos.CENTER)
            {
                // Stacking uses the count before this item is added: with a 16-pixel border and
                // 20-pixel lines, the third auto item gets Y = 16 + 20*2 = 56.
                if (item.Y == (int)EPos.AUTO)
                    item.Y = (int)(LineOffset.Y + LineSize.Y * Items.Count);
                else
                {
                    item.Y += (int)LineOffset.Y;
                }
            }

            if (item.SelectX == (int)ESel.AUTO)
            {
                item.SelectX = (int)ESel.NONE;
            }

            // Auto rows are numbered in insertion order; an explicit row above the maximum raises
            // CursorMaxY below, so explicit row 5 followed by an auto item gives that item row 6.
            if (item.SelectY == (int)ESel.AUTO)
            {
                CursorMaxY++;
                item.SelectY = CursorMaxY;
            }

            if (item.SelectX > CursorMaxX) CursorMaxX = item.SelectX;
            if (item.SelectY > CursorMaxY) CursorMaxY = item.SelectY;

            Items.Add(item);
        }

        public void AutoSizeItem(MenuItem item)
        {
            item.AutoSize(LineOffset);
        }

        public void RemoveItem(MenuItem item)
        {
            // SelectY is read before removal and rows below it shift up by one, keeping rows
            // contiguous when the removed item held its own row.
            int index = item.SelectY;
            Items.Remove(item);
            foreach (MenuItem i in Items)
            {
                if (i.SelectY > index)
                    i.SelectY--;
            }
            CursorMaxY--;
            // The cursor wraps into the smaller range: with CursorMaxY going from 3 to 2, a cursor
            // on row 3 becomes 3 % 3 = 0.
            if (CursorMaxY > 0)
                CursorPosY %= CursorMaxY + 1;
            else
                CursorPosY = 0;
        }

        public MenuItem GetItem(int index)
        {
            return Items[index];
        }

        public void Clear()
        {
            Items.Clear();
            CursorPosX = 0;
            CursorPosY = 0;
            CursorMaxX = 0;
            CursorMaxY = -1;
        }

        public virtual MenuItem Update(GameTime gameTime)
        {
            // While a sub-menu is open all input goes to it and its result becomes this menu's
            // result.
            if (SubMenu == null)
            {
                //First look for directional changes
                bool up, down, left, right;
                up = down = left = right = false;
                Utilities.CheckDirections(0, out left, out right, out up, out down, ref PrevState);

                // Up and down are exclusive within one call, as are left and right; the cursor
                // stays within 0..CursorMaxY and 0..CursorMaxX, and the blip plays only when it
                // moves.
                if (down && CursorPosY < CursorMaxY)
                {
                    SoundManager.Get().PlaySound("blip1");
                    CursorPosY++;
                }
                else if (up && CursorPosY > 0)
                {
                    SoundManager.Get().PlaySound("blip1");
                    CursorPosY--;
                }

                if (right && CursorPosX < CursorMaxX)
                {
                    SoundManager.Get().PlaySound("blip1");
                    CursorPosX++;
                }
                else if (left && CursorPosX > 0)
                {
                    SoundManager.Get().PlaySound("blip1");
                    CursorPosX--;
                }

                //now look for button changes
                bool A, B, X, Y;
                A = B = X = Y = false;
                bool Start, Back, LBump, RBump;
                Start = Back = LBump = RBump = false;
                Utilities.CheckButtons(0, out A, out B, out X, out Y, ref PrevState);
                Utilities.CheckExtraButtons(0, out Start, out Back, out LBump, out RBump, ref PrevState);

                if (A || Start)
                {
                    //find the right item based on the cursors position
                    foreach (MenuItem item in Items)
                    {
                        // An item matches when each axis equals the cursor or is NONE, except
                        // items with both axes NONE, which act as labels and are never chosen.
                        if (item.SelectX == CursorPosX || item.SelectX == (int)ESel.NONE)
                            if (item.SelectY == CursorPosY || item.SelectY == (int)ESel.NONE)
                                if (item.SelectX != (int)ESel.NONE || item.SelectY != (int)ESel.NONE)
                                {
                                    // An empty Lock means available, otherwise DataCollector's
                                    // flag decides; a locked match plays the error sound and the
                                    // search goes on, so a later unlocked match at the same cursor
                                    // can still be returned.
                                    if (item.Lock == "" || DataCollector.Get().GetBool(item.Lock))
                                    {
                                        SoundManager.Get().PlaySound("doubleblip");
                                        PrevState.Reset();
                                        PrevState.CursorSpeed = 0.1f;
                                        return item;
                                    }
                                    else
                                    {
                                        SoundManager.Get().PlaySound("error2");
                                    }
                                }
                    }
                }
                else if (B || Back)
                {
                    SoundManager.Get().PlaySound("error2");
                    PrevState.Reset();
                    PrevState.CursorSpeed = 0.1f;
                    return DefaultItem;
                }
                // Null means no choice this call, including a confirm press that found no unlocked
                // match.
                return null;
            }
            else
            {
                return SubMenu.Update(gameTime);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            //Set up the basic drawing paramters
            Sprites.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

            //Using the menu picture, draw the menu
            Color mainColor = Color.White;
            Color unfocusedColor = Color.Gray;
            Color focusedColor = Color.White;
            // With a sub-menu open the frame turns grey and every item, focused or not, is drawn
            // in the same dark grey.
            if (SubMenu != null)
            {
                mainColor = Color.Gray;
                unfocusedColor = new Color(50, 50, 50);
                focusedColor = unfocusedColor;
            }

            DrawMenuBackground(MenuRect, mainColor);

            Color selectedColor = Color.Red;

            //Loop through all the menu items drawing them as neccessary
            for (int i = 0; i < Items.Count; i++)
            {
                //figure out what color the text should be
                MenuItem item = Items[i];

                // Focus uses the same axis test as selection in Update, so NONE/NONE labels count
                // as focused and take the focused colour.
                if (item.SelectX == CursorPosX || item.SelectX == (int)ESel.NONE)
                    if (item.SelectY == CursorPosY || item.SelectY == (int)ESel.NONE)
                    {
                        selectedColor = focusedColor;
                        // A description shows only when an axis equals the cursor exactly, so
                        // labels never show one; each qualifying item draws its own box at
                        // DescriptionRect.
                        if ((item.SelectX == CursorPosX || item.SelectY == CursorPosY) && item.Description != "" && AutoDescription)
                        {
                            DrawMenuBackground(DescriptionRect, mainColor);

                            Vector2 pos = LineOffset;
                            pos.X += DescriptionRect.Left;
                            pos.Y += DescriptionRect.Top;
                            pos.X = (int)(pos.X);
                            pos.Y = (int)(pos.Y);
                            Sprites.DrawString(Font, item.Description, pos, focusedColor);
                        }
                    }
                    else
                        selectedColor = unfocusedColor;
                else
                    selectedColor = unfocusedColor;
                
                //Set the Destination Rectangle for Sprites.Draw
                DestPos.X = MenuRect.X + item.X;
                DestPos.Y = MenuRect.Y + item.Y;

                item.Draw(Sprites, Font, DestPos, selectedColor);
            }

            Sprites.End();

            //Draw the submenu if it exists
            if (SubMenu != null)
            {
                // Drawn after End so the sub-menu runs its own Begin/End and lands over this menu,
                // and it may draw its own sub-menu in turn.
                SubMenu.Draw(gameTime);
            }
        }

        public string GetDescription()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                // Unlike Draw, the row must equal the cursor exactly, so items with SelectY NONE
                // never supply the description; the first match in insertion order wins and ""
                // means none.
                if (Items[i].SelectX == CursorPosX || Items[i].SelectX == (int)ESel.NONE)
                    if (Items[i].SelectY == CursorPosY)
                    {
                        return Items[i].Description;
                    }
            }
            return "";
        }
    }
}
