// Stands in for the keyboard input of XNA Game Studio 3.1 (Microsoft.Xna.Framework.Input).
// Not Microsoft's code: written from the calls that the project makes.
using System;

namespace Microsoft.Xna.Framework.Input
{
    public enum Keys
    {
        Back = 8,
        Tab = 9,
        Enter = 13,
        Pause = 19,
        Left = 37,
        Up = 38,
        Right = 39,
        Down = 40,
        C = 67,
        X = 88,
        Y = 89,
        Z = 90,
    }

    /// <summary>The keyboard holds the state that typed input or a test sets; at first no key is down.</summary>
    public static class Keyboard
    {
        static KeyboardState state;

        public static KeyboardState GetState()
        {
            return state;
        }

        /// <summary>Test and typed-input hook: the state GetState returns from now on.</summary>
        public static void SetState(KeyboardState keyboardState)
        {
            state = keyboardState;
        }
    }

    public struct KeyboardState
    {
        readonly Keys[] keys;

        public KeyboardState(params Keys[] keys)
        {
            this.keys = (Keys[])keys.Clone();
        }

        public bool IsKeyDown(Keys key)
        {
            return keys != null && Array.IndexOf(keys, key) >= 0;
        }

        public bool IsKeyUp(Keys key)
        {
            return !IsKeyDown(key);
        }
    }
}
