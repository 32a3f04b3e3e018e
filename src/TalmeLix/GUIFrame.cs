/*
 * Draws a framed text panel: a texture is cut into a 3x3 grid whose corners are drawn at native
 * size, whose edges are stretched along the sides and whose centre fills the interior, and
 * newline-separated text is then written inside that border. Initialize must run first, since it
 * stores the sprite batch, texture and font and derives the border size and line spacing that Draw
 * and subclasses read. Draw owns the Begin/End pair around background and text, while
 * DrawMenuBackground only issues draw calls, so its callers must already have begun the batch.
 * DestPos and SourceRect are scratch fields shared by every drawing step.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
namespace TalmeLix
{
    /// <summary>
    /// This is a class for basic frame
    /// </summary>
    public class GUIFrame
    {       
        public string Name;

        /// <summary>
        /// Drawn by Draw one line per '\n'-separated segment; a segment starting with DarkString is
        /// drawn gray with that prefix removed. It must be non-null when Draw runs, because it is
        /// split without a check.
        /// </summary>
        public string DisplayText;

        protected string LongestString = "This is longest string allowed";

        protected SpriteBatch Sprites;
        protected Texture2D MenuTex;
        protected SpriteFont Font;

        protected Rectangle SourceRect;
        protected Rectangle DestRect;

        public Rectangle MenuRect;

        protected Vector2 DestPos;
        /// <summary>
        /// Border thickness, one third of the texture's width and height, which is also the size of
        /// the corner cells DrawMenuBackground draws.
        /// </summary>
        protected Vector2 LineOffset;
        protected Vector2 LineSize;

        protected string DarkString = "<Dark>";

        /// <summary>
        /// How to separate the string, default to new line only
        /// </summary>
        private char[] Splitters = { '\n' };

        public Rectangle Rect
        {
            get { return MenuRect; }
            set { MenuRect = value; }
        }

        public int LineHeight
        {
            get { return (int)LineSize.Y; }
        }

        public int BorderWidth
        {
            get { return (int)LineOffset.X; }
        }

        public int BorderHeight
        {
            get { return (int)LineOffset.Y; }
        }

        public GUIFrame()
        {
        }

        public virtual void Initialize(SpriteBatch sprites, Texture2D tex, SpriteFont font, Rectangle rect)
        {
            Sprites = sprites;
            MenuTex = tex;
            Font = font;

            MenuRect = rect;

            // Example: a 48x48 texture gives a 16x16 border, so text and items start 16 pixels in
            // from the frame's edges.
            LineOffset.X = MenuTex.Width / 3f;
            LineOffset.Y = MenuTex.Height / 3f;

            LineSize = font.MeasureString(LongestString);

            Reset();
        }

        public virtual void Reset()
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
            // Immediate sorting draws each call in the order issued, so the background drawn first
            // stays beneath the text.
            Sprites.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

            DrawMenuBackground(MenuRect, Color.White);

            string[] parse = DisplayText.Split(Splitters);

            // Set only after DrawMenuBackground, which overwrites DestPos while placing corners;
            // setting it earlier would leave the text at the bottom-right corner's X.
            DestPos.X = (int)(MenuRect.X + LineOffset.X);

            for (int i = 0; i < parse.GetLength(0); i++)
            {
                Color color = Color.DarkBlue;

                string x = parse[i];
                if (x.StartsWith(DarkString))
                {
                    x = x.Substring(DarkString.Length);
                    color = Color.Gray;
                }

                DestPos.Y = (int)(MenuRect.Y + LineOffset.Y) + (LineSize.Y * i);

                Sprites.DrawString(Font, x, DestPos, color);
            }

            Sprites.End();
        }

        /// <summary>
        /// Draw the menu based on the Menu texture
        /// </summary>
        /// <param name="rect"></param> Not including borders
        /// <param name="color"></param>
        protected void DrawMenuBackground(Rectangle rect, Color color)
        {
            //draw corners
            SourceRect.Width = MenuTex.Width / 3;
            // Corners are drawn inside rect, so rect is the frame's outer bound and the interior
            // is rect shrunk by one cell per side. Example: a 48x48 texture and a 200x100 rect at
            // (10,20) put the top-right corner at (194,20) and stretch the middle cell over
            // (26,36,168,68).
            SourceRect.Height = MenuTex.Height / 3;

            //Top Left
            SourceRect.X = 0;
            SourceRect.Y = 0;
            DestPos.X = rect.X;
            DestPos.Y = rect.Y;
            Sprites.Draw(MenuTex, DestPos, SourceRect, color);

            //Top Right
            SourceRect.X = MenuTex.Width * 2 / 3;
            SourceRect.Y = 0;
            DestPos.X = rect.Right - SourceRect.Width;
            DestPos.Y = rect.Y;
            Sprites.Draw(MenuTex, DestPos, SourceRect, color);

            //Bottom Left
            SourceRect.X = 0;
            SourceRect.Y = MenuTex.Height * 2 / 3;
            DestPos.X = rect.X;
            DestPos.Y = rect.Bottom - SourceRect.Height;
            Sprites.Draw(MenuTex, DestPos, SourceRect, color);

            //Bottom Right
            SourceRect.X = MenuTex.Width * 2 / 3;
            SourceRect.Y = MenuTex.Height * 2 / 3;
            DestPos.X = rect.Right - SourceRect.Width;
            DestPos.Y = rect.Bottom - SourceRect.Height;
            Sprites.Draw(MenuTex, DestPos, SourceRect, color);

            //draw top
            SourceRect.X = MenuTex.Width / 3;
            SourceRect.Y = 0;
            DestRect.X = rect.X + SourceRect.Width;
            DestRect.Y = rect.Y;
            // Edges use a destination rectangle rather than a position so the one-cell source
            // stretches across the gap between corners; rect should be at least two cells wide and
            // high for this width to stay positive.
            DestRect.Width = rect.Width - 2 * SourceRect.Width;
            DestRect.Height = SourceRect.Height;
            Sprites.Draw(MenuTex, DestRect, SourceRect, color);

            //draw left
            SourceRect.X = 0;
            SourceRect.Y = MenuTex.Height / 3;
            DestRect.X = rect.X;
            DestRect.Y = rect.Y + SourceRect.Height;
            DestRect.Width = SourceRect.Width;
            DestRect.Height = rect.Height - 2 * SourceRect.Height;
            Sprites.Draw(MenuTex, DestRect, SourceRect, color);

            //draw right
            SourceRect.X = MenuTex.Width * 2 / 3;
            SourceRect.Y = MenuTex.Height / 3;
            DestRect.X = rect.Right - SourceRect.Width;
            DestRect.Y = rect.Y + SourceRect.Height;
            DestRect.Width = SourceRect.Width;
            DestRect.Height = rect.Height - 2 * SourceRect.Height;
            Sprites.Draw(MenuTex, DestRect, SourceRect, color);

            //draw bottom
            SourceRect.X = MenuTex.Width / 3;
            SourceRect.Y = MenuTex.Height * 2 / 3;
            DestRect.X = rect.X + SourceRect.Width;
            DestRect.Y = rect.Bottom - SourceRect.Height;
            DestRect.Width = rect.Width - 2 * SourceRect.Width;
            DestRect.Height = SourceRect.Height;
            Sprites.Draw(MenuTex, DestRect, SourceRect, color);

            //draw middle
            SourceRect.X = MenuTex.Width / 3;
            SourceRect.Y = MenuTex.Height / 3;
            DestRect.X = rect.X + SourceRect.Width;
            DestRect.Y = rect.Y + SourceRect.Height;
            DestRect.Width = rect.Width - 2 * SourceRect.Width;
            DestRect.Height = rect.Height - 2 * SourceRect.Height;
            Sprites.Draw(MenuTex, DestRect, SourceRect, color);
        }
    }
}
