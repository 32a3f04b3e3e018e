using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeLix
{
    /// <summary>
    /// One line of a menu. Actions and Datas are paired by index: the constructor's action and
    /// data come first.
    /// </summary>
    public class MenuItem
    {
        public string Text;
        public string Description;
        /// <summary>
        /// Name of the DataCollector flag that must be true to choose the item; empty for none.
        /// </summary>
        public string Lock;

        /// <summary>
        /// Position inside the menu, or one of the Menu.EPos sentinels.
        /// </summary>
        public int X;
        public int Y;
        /// <summary>
        /// Cursor cell that chooses the item, or one of the Menu.ESel sentinels.
        /// </summary>
        public int SelectX;
        public int SelectY;

        public List<string> Actions = new List<string>();
        public List<string> Datas = new List<string>();

        public MenuItem(string text, string action, string data)
            : this(text, action, data, "", "", (int)Menu.EPos.AUTO, (int)Menu.EPos.AUTO,
                   (int)Menu.ESel.AUTO, (int)Menu.ESel.AUTO)
        {
        }

        public MenuItem(string text, string action, string data, string description, string itemLock,
                        int x, int y, int selectX, int selectY)
        {
            Text = text;
            Description = description;
            Lock = itemLock;
            X = x;
            Y = y;
            SelectX = selectX;
            SelectY = selectY;
            Actions.Add(action);
            Datas.Add(data);
        }

        /// <summary>
        /// The item's rectangle at X, Y, sized to its text.
        /// </summary>
        public virtual Rectangle GetSize(SpriteFont font)
        {
            Vector2 size = font.MeasureString(Text);
            return new Rectangle(X, Y, (int)size.X, (int)size.Y);
        }

        public virtual void Draw(SpriteBatch sprites, SpriteFont font, Vector2 position, Color color)
        {
            sprites.DrawString(font, Text, position, color);
        }

        /// <summary>
        /// Puts the item back at the menu's inner left edge, so that the menu's AutoSize fits the
        /// frame to the item's current text.
        /// </summary>
        public void AutoSize(Vector2 lineOffset)
        {
            X = (int)lineOffset.X;
        }
    }
}
