using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalmeLix
{
    /// <summary>
    /// Pad input with press edges, and reading the map bitmap.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// What each button and direction was on the last check. A held direction is reported
        /// again every CursorSpeed seconds, counted in frames of XNA's fixed 1/60 s step.
        /// </summary>
        public struct PadState
        {
            public bool A, B, X, Y, Start, Back, LeftShoulder, RightShoulder;
            public bool Left, Right, Up, Down;
            /// <summary>
            /// How long each direction has been held since it was last reported; -1 while it is
            /// held from before a Reset, which never repeats.
            /// </summary>
            public float LeftHeld, RightHeld, UpHeld, DownHeld;
            public float CursorSpeed;

            /// <summary>
            /// Everything counts as held, so what is down now is reported only once it is
            /// released and pressed again.
            /// </summary>
            public void Reset()
            {
                A = B = X = Y = Start = Back = LeftShoulder = RightShoulder = true;
                Left = Right = Up = Down = true;
                LeftHeld = RightHeld = UpHeld = DownHeld = -1;
            }
        }

        private const float FrameTime = 1f / 60f;

        #region Pad Input
        /// <summary>
        /// True only on the check where the button goes down.
        /// </summary>
        private static bool Pressed(ButtonState now, ref bool was)
        {
            bool down = now == ButtonState.Pressed;
            bool pressed = down && !was;
            was = down;
            return pressed;
        }

        /// <summary>
        /// True on the check where the direction goes down, and again every speed seconds while
        /// it stays held.
        /// </summary>
        private static bool Repeated(ButtonState now, ref bool was, ref float held, float speed)
        {
            bool down = now == ButtonState.Pressed;
            bool pressed = down && !was;
            if (pressed)
                held = 0;
            else if (down && held >= 0)
            {
                held += FrameTime;
                if (held >= speed)
                {
                    held -= speed;
                    pressed = true;
                }
            }
            was = down;
            return pressed;
        }

        public static void CheckButtons(int index, out bool A, out bool B, out bool X, out bool Y, ref PadState state)
        {
            GamePadButtons buttons = GamePad.GetState((PlayerIndex)index).Buttons;
            A = Pressed(buttons.A, ref state.A);
            B = Pressed(buttons.B, ref state.B);
            X = Pressed(buttons.X, ref state.X);
            Y = Pressed(buttons.Y, ref state.Y);
        }

        public static void CheckExtraButtons(int index, out bool Start, out bool Back, out bool LeftShoulder,
            out bool RightShoulder, ref PadState state)
        {
            GamePadButtons buttons = GamePad.GetState((PlayerIndex)index).Buttons;
            Start = Pressed(buttons.Start, ref state.Start);
            Back = Pressed(buttons.Back, ref state.Back);
            LeftShoulder = Pressed(buttons.LeftShoulder, ref state.LeftShoulder);
            RightShoulder = Pressed(buttons.RightShoulder, ref state.RightShoulder);
        }

        public static void CheckDirections(int index, out bool left, out bool right, out bool up, out bool down,
            ref PadState state)
        {
            GamePadDPad dpad = GamePad.GetState((PlayerIndex)index).DPad;
            left = Repeated(dpad.Left, ref state.Left, ref state.LeftHeld, state.CursorSpeed);
            right = Repeated(dpad.Right, ref state.Right, ref state.RightHeld, state.CursorSpeed);
            up = Repeated(dpad.Up, ref state.Up, ref state.UpHeld, state.CursorSpeed);
            down = Repeated(dpad.Down, ref state.Down, ref state.DownHeld, state.CursorSpeed);
        }
        #endregion

        #region Bitmaps
        public static Texture2D BitmapToTex2D(string path, GraphicsDevice device)
        {
            return Texture2D.FromFile(device, path);
        }

        /// <summary>
        /// palette becomes the texture's distinct colours in the order they first appear, and
        /// indices[x, y] the palette index of pixel (x, y).
        /// </summary>
        public static void PalettizeBitmap(Texture2D texture, ref int[,] indices, ref Color[] palette)
        {
            Color[] pixels = new Color[texture.Width * texture.Height];
            texture.GetData<Color>(pixels);

            List<Color> colors = new List<Color>();
            for (int y = 0; y < texture.Height; y++)
            {
                for (int x = 0; x < texture.Width; x++)
                {
                    Color pixel = pixels[y * texture.Width + x];
                    int index = colors.IndexOf(pixel);
                    if (index < 0)
                    {
                        index = colors.Count;
                        colors.Add(pixel);
                    }
                    indices[x, y] = index;
                }
            }
            palette = colors.ToArray();
        }
        #endregion
    }
}
