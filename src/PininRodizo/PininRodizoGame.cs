using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TalmeLix;

namespace PininRodizo
{
    /// <summary>
    /// The game. Its statics are what the other classes read: Self, Device, ContentMan and the
    /// current frame's Time. Update and Draw go to PRStateMasta.
    /// </summary>
    public class PininRodizoGame : Microsoft.Xna.Framework.Game
    {
        public static PininRodizoGame Self;
        public static GraphicsDevice Device;
        public static ContentManager ContentMan;
        public static GameTime Time;

        GraphicsDeviceManager Graphics;

        public PininRodizoGame()
        {
            Self = this;
            Graphics = new GraphicsDeviceManager(this);
            Graphics.PreferredBackBufferWidth = PRRenderer.ViewWidth;
            Graphics.PreferredBackBufferHeight = PRRenderer.ViewHeight;
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// DataCollector comes first, since menu actions write its tables, and PRStateMasta last,
        /// since the menus it loads use the sounds and the renderer.
        /// </summary>
        protected override void LoadContent()
        {
            Device = GraphicsDevice;
            ContentMan = Content;

            DataCollector.Get().LoadContent();
            SoundManager.Get().LoadContent(Content);
            PRRenderer.Get().LoadContent();
            PRStateMasta.Get().LoadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            Time = gameTime;
            PRStateMasta.Get().Update();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            PRStateMasta.Get().Draw();
            base.Draw(gameTime);
        }
    }
}
