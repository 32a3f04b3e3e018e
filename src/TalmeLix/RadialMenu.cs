/*
 * Lays menu items out on an ellipse in a fixed 512x320 area anchored at (0,0), each inside its own
 * framed box, and lets the four stick directions jump straight to items 0 to 3. The constructor
 * takes sprite batch, font and texture from MenuManager itself, so the menu works without
 * Initialize. AutoSize must run after every item is added to fill MenuRects, which Draw indexes in
 * step with Items. Update returns the highlighted item on A or Start and null otherwise.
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
    /// A menu whose items are laid out in a circle.
    /// </summary>
    public class RadialMenu : Menu
    {
        MenuItem CurrentMenuItem;

        /// <summary>
        /// Absolute frame rectangles, one per item in Items order, rebuilt by each AutoSize call.
        /// </summary>
        List<Rectangle> MenuRects;

        public RadialMenu()
		{
			Items = new List<MenuItem>();
            MenuRects = new List<Rectangle>();

            Sprites = MenuManager.Get().Sprites;
            Font = MenuManager.Get().Font;
            MenuTex = MenuManager.Get().MenuTex;

            MenuRect = new Rectangle();

            LineOffset.X = MenuTex.Width / 3f;
            LineOffset.Y = MenuTex.Height / 3f;

            LineSize = Font.MeasureString(LongestString);

            PrevState.Reset();
		}

        /// <summary>
        /// Autosize all the items in a circle pattern
        /// </summary>
        public override void AutoSize()
        {
            MenuRects.Clear();
            int menuWidth = 512;
            int menuHeight = 320;

            for (int i = 0; i < Items.Count; i++)
            {
                MenuItem item = Items[i];

                Vector2 pos = new Vector2();

                // Item i sits at angle 2π(i+1)/n with x = -sin and y = cos; as screen y grows
                // downward, four items land left, up, right and down for i = 0..3, the order
                // Update's compass keys select.
                pos.X = (float)-Math.Sin(2 * Math.PI * (i + 1) / Items.Count);
                pos.Y = (float)Math.Cos(2 * Math.PI * (i + 1) / Items.Count);

                item.X = 10;
                item.Y = 10;
                
                Rectangle rect = item.GetSize(Font);
                rect.Width += (int)(LineOffset.X * 2);
                rect.Height += (int)(LineOffset.Y * 2);

                // Each box is centred on a point a quarter of the area from its centre (256,160):
                // with four items the left box centres at x = 128, the right at 384, the top at y
                // = 80 and the bottom at 240.
                int top = (int)(pos.Y * (menuHeight / 4) + menuHeight / 2) - rect.Height / 2;
                int left = (int)(pos.X * (menuWidth / 4) + menuWidth / 2) - rect.Width / 2;

                rect.Y = top;
                rect.X = left;
                MenuRects.Add(rect);
            }
            // MenuRect covers the area the items fill, so the description goes centred below it.
            MenuRect = new Rectangle(0, 0, menuWidth, menuHeight);
            // This puts the 300x100 description box at (106, 320).
            DescriptionRect = new Rectangle(MenuRect.X + MenuRect.Width / 2 - 150, MenuRect.Bottom, 300, 100);
        }

        public override void Draw(GameTime gameTime)
        {
            //Set up the basic drawing paramters
            Sprites.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

            //Using the menu picture, draw the menu
            Color mainColor = Color.White;
            Color unfocusedColor = Color.Gray;
            Color focusedColor = Color.White;
            if (SubMenu != null)
            {
                mainColor = Color.Gray;
                unfocusedColor = new Color(50, 50, 50);
                focusedColor = unfocusedColor;
            }

            Color selectedColor = Color.Red;

            //Loop through all the menu items drawing them as neccessary
            for (int i = 0; i < Items.Count; i++)
            {
                //figure out what color the text should be
                MenuItem item = Items[i];

                if (item.SelectX == CursorPosX || item.SelectX == (int)ESel.NONE)
                    if (item.SelectY == CursorPosY || item.SelectY == (int)ESel.NONE)
                    {
                        selectedColor = focusedColor;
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

                // No frame covers the whole menu; each item gets its own box, drawn after any
                // description box from the same iteration.
                DrawMenuBackground(MenuRects[i], mainColor);

                //Set the Destination Rectangle for Sprites.Draw
                DestPos.X = MenuRects[i].X + item.X;
                DestPos.Y = MenuRects[i].Y + item.Y;

                item.Draw(Sprites, Font, DestPos, selectedColor);
            }

            Sprites.End();

            //Draw the submenu if it exists
            if (SubMenu != null)
            {
                SubMenu.Draw(gameTime);
            }
        }

        /// <summary>
        /// Does not forward to SubMenu, even though Draw dims this menu and draws one when it is
        /// set.
        /// </summary>
        public override MenuItem Update(GameTime gameTime)
        {
            //First look for directional changes
            bool up, down, left, right;
            up = down = left = right = false;
            Utilities.CheckDirections(0, out left, out right, out up, out down, ref PrevState);

            //the circle menu allows the user to move along 4 compass directions
            if (left && Items.Count > 0)
            {
                CursorPosY = 0;
            }
            else if (right && Items.Count > 2)
            {
                CursorPosY = 2;
            }
            else if (down && Items.Count > 3)
            {
                CursorPosY = 3;
            }
            else if (up && Items.Count > 1)
            {
                CursorPosY = 1;
            }
            // At least one item is required, since row 0 is indexed even without input.
            CurrentMenuItem = Items[CursorPosY];

            //then look for button changes
            bool A, B, X, Y;
            A = B = X = Y = false;
            bool Start, Back, LBump, RBump;
            Start = Back = LBump = RBump = false;
            Utilities.CheckButtons(0, out A, out B, out X, out Y, ref PrevState);
            Utilities.CheckExtraButtons(0, out Start, out Back, out LBump, out RBump, ref PrevState);

            // B and Back are read but produce nothing and the item's Lock is not checked, so the
            // only result is the highlighted item on A or Start.
            if (A || Start)
            {
                //return the menu item chosen
                SoundManager.Get().PlaySound("doubleblip");
                PrevState.Reset();
                PrevState.CursorSpeed = 0.1f;
                return CurrentMenuItem;
            }
            return null;
        }
    }
}
