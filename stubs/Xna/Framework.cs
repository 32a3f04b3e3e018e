// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework), which can't be had on this
// machine: only the types and members that the game calls. Game.Run reads one frame of pad input
// a line from standard input and prints what a real device would draw and play.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four,
    }

    /// <summary>
    /// Packed as 0xAARRGGBB, as XNA 3.1 packs it.
    /// </summary>
    public struct Color
    {
        public uint PackedValue;

        public Color(byte r, byte g, byte b)
        {
            PackedValue = 0xFF000000u | (uint)(r << 16 | g << 8 | b);
        }

        public Color(Color rgb, float alpha)
        {
            PackedValue = (rgb.PackedValue & 0x00FFFFFFu) | (uint)(byte)(alpha * 255) << 24;
        }

        public byte R { get { return (byte)(PackedValue >> 16); } }
        public byte G { get { return (byte)(PackedValue >> 8); } }
        public byte B { get { return (byte)PackedValue; } }
        public byte A { get { return (byte)(PackedValue >> 24); } }

        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Gray { get { return new Color(128, 128, 128); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color DarkBlue { get { return new Color(0, 0, 139); } }

        public override string ToString()
        {
            return string.Format("{{R:{0} G:{1} B:{2} A:{3}}}", R, G, B, A);
        }
    }

    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Vector2 Zero { get { return new Vector2(); } }

        public override string ToString()
        {
            return string.Format("{{X:{0} Y:{1}}}", X, Y);
        }
    }

    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public static Vector4 operator /(Vector4 value, float divider)
        {
            return new Vector4(value.X / divider, value.Y / divider, value.Z / divider, value.W / divider);
        }

        public override string ToString()
        {
            return string.Format("{{X:{0:0.###} Y:{1:0.###} Z:{2:0.###} W:{3:0.###}}}", X, Y, Z, W);
        }
    }

    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int Left { get { return X; } }
        public int Right { get { return X + Width; } }
        public int Top { get { return Y; } }
        public int Bottom { get { return Y + Height; } }

        public override string ToString()
        {
            return string.Format("{{X:{0} Y:{1} Width:{2} Height:{3}}}", X, Y, Width, Height);
        }
    }

    public class GameTime
    {
        public TimeSpan TotalGameTime { get; internal set; }
    }

    public class GraphicsDeviceManager
    {
        public int PreferredBackBufferWidth = 800;
        public int PreferredBackBufferHeight = 600;
        public GraphicsDevice GraphicsDevice { get; private set; }

        public GraphicsDeviceManager(Game game)
        {
            game.GraphicsManager = this;
        }

        internal void CreateDevice()
        {
            GraphicsDevice = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight);
        }
    }

    /// <summary>
    /// Runs at XNA's fixed step of 1/60 s: each line of input is one frame, Update then Draw.
    /// After Draw the frame's draw calls are printed when they differ from the last ones printed.
    /// </summary>
    public class Game : IDisposable
    {
        internal GraphicsDeviceManager GraphicsManager;
        private bool Exiting;
        private int Frame;
        private List<string> LastPrinted = new List<string>();

        public ContentManager Content { get; private set; }

        public GraphicsDevice GraphicsDevice
        {
            get { return GraphicsManager.GraphicsDevice; }
        }

        public Game()
        {
            Content = new ContentManager(null);
        }

        public void Run()
        {
            Run(Console.In);
        }

        /// <summary>
        /// Stand-in: runs on the given input instead of standard input.
        /// </summary>
        public void Run(TextReader input)
        {
            GraphicsManager.CreateDevice();
            Content.Device = GraphicsDevice;
            Initialize();
            string line;
            while (!Exiting && (line = input.ReadLine()) != null)
                Tick(line);
        }

        /// <summary>
        /// Stand-in: one frame with the pads holding the buttons that the line names.
        /// </summary>
        public void Tick(string pads)
        {
            GamePad.SetState(pads);
            GameTime time = new GameTime();
            time.TotalGameTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond * ++Frame / 60);
            GraphicsDevice.DrawCalls.Clear();
            Update(time);
            Draw(time);
            if (!GraphicsDevice.DrawCalls.SequenceEqual(LastPrinted))
            {
                Console.WriteLine("Frame " + Frame);
                foreach (string call in GraphicsDevice.DrawCalls)
                    Console.WriteLine("  " + call);
                LastPrinted = new List<string>(GraphicsDevice.DrawCalls);
            }
        }

        public void Exit()
        {
            Exiting = true;
        }

        protected virtual void Initialize()
        {
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        /// <summary>
        /// Empty in this stub; XNA's Game.Update also updates the game's enabled components, which
        /// this stub does not have.
        /// </summary>
        protected virtual void Update(GameTime gameTime)
        {
        }

        protected virtual void Draw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Releases nothing in this stub, while XNA's Game.Dispose disposes the graphics device and
        /// other resources the game holds.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
