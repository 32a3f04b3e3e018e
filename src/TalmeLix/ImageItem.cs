/*
 * Lets a menu show a texture: the item reports the texture's size at its own X, Y for layout and
 * draws the texture untinted.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeLix
{
    /// <summary>
    /// A picture in a menu, sized to its texture. It can't be chosen.
    /// </summary>
    public class ImageItem : MenuItem
    {
        private Texture2D Texture;

        /// <summary>
        /// The asset name stands in Text, while Actions and Datas each hold one empty string.
        /// </summary>
        public ImageItem(Texture2D texture, string assetName, int x, int y)
            : base(assetName, "", "", "", "", x, y, (int)Menu.ESel.NONE, (int)Menu.ESel.NONE)
        {
            Texture = texture;
        }

        public override Rectangle GetSize(SpriteFont font)
        {
            return new Rectangle(X, Y, Texture.Width, Texture.Height);
        }

        public override void Draw(SpriteBatch sprites, SpriteFont font, Vector2 position, Color color)
        {
            // The colour argument is ignored, so the picture looks the same whatever colour the
            // menu passes.
            sprites.Draw(Texture, position, Color.White);
        }
    }
}
