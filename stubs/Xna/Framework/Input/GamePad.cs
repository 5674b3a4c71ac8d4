// Stands in for the game pad input of XNA Game Studio 3.1 (Microsoft.Xna.Framework.Input).
// Not Microsoft's code: written from the calls that the project makes.
using System;

namespace Microsoft.Xna.Framework.Input
{
    [Flags]
    public enum Buttons
    {
        DPadUp = 1,
        DPadDown = 2,
        DPadLeft = 4,
        DPadRight = 8,
        Start = 16,
        Back = 32,
        RightStick = 128,
        A = 4096,
        B = 8192,
        X = 16384,
        Y = 32768,
        LeftThumbstickLeft = 2097152,
        LeftThumbstickUp = 268435456,
        LeftThumbstickDown = 536870912,
        LeftThumbstickRight = 1073741824,
    }

    public enum ButtonState
    {
        Released,
        Pressed
    }

    /// <summary>
    /// The pads hold the state that typed input or a test sets; controller one starts connected,
    /// the others disconnected.
    /// </summary>
    public static class GamePad
    {
        static readonly GamePadState[] states =
        {
            new GamePadState(Vector2.Zero, Vector2.Zero, 0f, 0f), new GamePadState(), new GamePadState(), new GamePadState()
        };

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return states[(int)playerIndex];
        }

        /// <summary>Test and typed-input hook: the state GetState returns from now on.</summary>
        public static void SetState(PlayerIndex playerIndex, GamePadState state)
        {
            states[(int)playerIndex] = state;
        }

        /// <summary>No motors here; answers whether the pad is connected.</summary>
        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            // The motor speeds are ignored; XNA sets the pad's vibration.
            return states[(int)playerIndex].IsConnected;
        }
    }

    /// <summary>A pad's state; the default value is a disconnected pad.</summary>
    public struct GamePadState
    {
        readonly Buttons buttons;
        readonly GamePadThumbSticks thumbSticks;
        readonly GamePadTriggers triggers;
        readonly bool isConnected;

        /// <summary>A connected pad; a stick pushed past half way also counts as its thumbstick button.</summary>
        public GamePadState(Vector2 leftThumbStick, Vector2 rightThumbStick, float leftTrigger, float rightTrigger, params Buttons[] buttons)
        {
            this.buttons = 0;
            foreach (Buttons button in buttons) this.buttons |= button;
            if (leftThumbStick.X < -0.5f) this.buttons |= Buttons.LeftThumbstickLeft;
            if (leftThumbStick.X > 0.5f) this.buttons |= Buttons.LeftThumbstickRight;
            if (leftThumbStick.Y > 0.5f) this.buttons |= Buttons.LeftThumbstickUp;
            if (leftThumbStick.Y < -0.5f) this.buttons |= Buttons.LeftThumbstickDown;
            thumbSticks = new GamePadThumbSticks(leftThumbStick, rightThumbStick);
            triggers = new GamePadTriggers(leftTrigger, rightTrigger);
            isConnected = true;
        }

        public bool IsConnected { get { return isConnected; } }
        public GamePadThumbSticks ThumbSticks { get { return thumbSticks; } }
        public GamePadTriggers Triggers { get { return triggers; } }

        public GamePadDPad DPad
        {
            get
            {
                return new GamePadDPad(State(Buttons.DPadUp), State(Buttons.DPadDown), State(Buttons.DPadLeft), State(Buttons.DPadRight));
            }
        }

        ButtonState State(Buttons button)
        {
            return IsButtonDown(button) ? ButtonState.Pressed : ButtonState.Released;
        }

        public bool IsButtonDown(Buttons button)
        {
            return (buttons & button) == button;
        }

        public bool IsButtonUp(Buttons button)
        {
            return !IsButtonDown(button);
        }
    }

    public struct GamePadDPad
    {
        readonly ButtonState up, down, left, right;

        public GamePadDPad(ButtonState upValue, ButtonState downValue, ButtonState leftValue, ButtonState rightValue)
        {
            up = upValue;
            down = downValue;
            left = leftValue;
            right = rightValue;
        }

        public ButtonState Up { get { return up; } }
        public ButtonState Down { get { return down; } }
        public ButtonState Left { get { return left; } }
        public ButtonState Right { get { return right; } }
    }

    public struct GamePadTriggers
    {
        readonly float left, right;

        public GamePadTriggers(float leftTrigger, float rightTrigger)
        {
            left = Math.Clamp(leftTrigger, 0f, 1f);
            right = Math.Clamp(rightTrigger, 0f, 1f);
        }

        public float Left { get { return left; } }
        public float Right { get { return right; } }
    }

    public struct GamePadThumbSticks
    {
        readonly Vector2 left, right;

        public GamePadThumbSticks(Vector2 leftThumbstick, Vector2 rightThumbstick)
        {
            left = leftThumbstick;
            right = rightThumbstick;
        }

        public Vector2 Left { get { return left; } }
        public Vector2 Right { get { return right; } }
    }
}
