// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Input: no device. Game sets the four pads each
// frame from a line of input naming the buttons held: "A Down" on the first pad, "Two:A" on the
// second, and so on.
using System;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released,
        Pressed,
    }

    [Flags]
    public enum Buttons
    {
        DPadUp = 1,
        DPadDown = 2,
        DPadLeft = 4,
        DPadRight = 8,
        Start = 16,
        Back = 32,
        LeftShoulder = 256,
        RightShoulder = 512,
        A = 4096,
        B = 8192,
        X = 16384,
        Y = 32768,
    }

    public struct GamePadButtons
    {
        private Buttons Held;

        internal GamePadButtons(Buttons held)
        {
            Held = held;
        }

        internal ButtonState Get(Buttons button)
        {
            return (Held & button) != 0 ? ButtonState.Pressed : ButtonState.Released;
        }

        public ButtonState A { get { return Get(Buttons.A); } }
        public ButtonState B { get { return Get(Buttons.B); } }
        public ButtonState X { get { return Get(Buttons.X); } }
        public ButtonState Y { get { return Get(Buttons.Y); } }
        public ButtonState Start { get { return Get(Buttons.Start); } }
        public ButtonState Back { get { return Get(Buttons.Back); } }
        public ButtonState LeftShoulder { get { return Get(Buttons.LeftShoulder); } }
        public ButtonState RightShoulder { get { return Get(Buttons.RightShoulder); } }
    }

    public struct GamePadDPad
    {
        private GamePadButtons Held;

        internal GamePadDPad(Buttons held)
        {
            Held = new GamePadButtons(held);
        }

        public ButtonState Up { get { return Held.Get(Buttons.DPadUp); } }
        public ButtonState Down { get { return Held.Get(Buttons.DPadDown); } }
        public ButtonState Left { get { return Held.Get(Buttons.DPadLeft); } }
        public ButtonState Right { get { return Held.Get(Buttons.DPadRight); } }
    }

    public struct GamePadState
    {
        public GamePadButtons Buttons;
        public GamePadDPad DPad;

        public GamePadState(params Buttons[] buttons)
        {
            Buttons held = 0;
            foreach (Buttons b in buttons)
                held |= b;
            Buttons = new GamePadButtons(held);
            DPad = new GamePadDPad(held);
        }
    }

    public static class GamePad
    {
        private static GamePadState[] States = new GamePadState[4];

        /// <summary>
        /// Returns what SetState last stored, with every button released before its first call,
        /// unlike XNA, which reads the connected controller on each call.
        /// </summary>
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return States[(int)playerIndex];
        }

        /// <summary>
        /// Stand-in: holds the buttons that the line names, each "Name" or "Pad:Name", and
        /// releases every other. Up, Down, Left and Right are the D-pad.
        /// </summary>
        public static void SetState(string line)
        {
            Buttons[] held = new Buttons[States.Length];
            foreach (string word in line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = word.IndexOf(':');
                PlayerIndex pad = colon < 0 ? PlayerIndex.One : Enum.Parse<PlayerIndex>(word.Substring(0, colon));
                string name = word.Substring(colon + 1);
                if (name == "Up" || name == "Down" || name == "Left" || name == "Right")
                    name = "DPad" + name;
                held[(int)pad] |= Enum.Parse<Buttons>(name);
            }
            for (int i = 0; i < States.Length; i++)
                States[i] = new GamePadState(held[i]);
        }
    }
}
