// Part of the stand-in for XNA Game Studio 3.1; not Microsoft's code. XNA has no such class:
// it replaces the controller and the console's Guide buttons with typed lines.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Typed lines that drive controller one: a button is held for one frame, the triggers are
    /// held until changed. Game.Run feeds it standard input, one line a frame at most.
    /// </summary>
    public static class TypedInput
    {
        const string Help = "lines: A B X Y Start Back Up Down Left Right RightStick Enter Tab | lt <0..1> | rt <0..1>"
                          + " | wait N | screen | answer N | cancel | signout | invite | quit";

        static readonly Dictionary<string, Buttons> buttonNames = new Dictionary<string, Buttons>(StringComparer.OrdinalIgnoreCase)
        {
            { "A", Buttons.A }, { "B", Buttons.B }, { "X", Buttons.X }, { "Y", Buttons.Y },
            { "Start", Buttons.Start }, { "Back", Buttons.Back }, { "RightStick", Buttons.RightStick },
            { "Up", Buttons.DPadUp }, { "Down", Buttons.DPadDown }, { "Left", Buttons.DPadLeft }, { "Right", Buttons.DPadRight },
        };

        static readonly Dictionary<string, Keys> keyNames = new Dictionary<string, Keys>(StringComparer.OrdinalIgnoreCase)
        {
            { "Enter", Keys.Enter }, { "Tab", Keys.Tab },
        };

        static readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        static volatile bool inputEnded;
        static Buttons pressedButton;
        static Keys? pressedKey;
        static float leftTrigger, rightTrigger;

        internal static Game game;

        /// <summary>Frames that Game.Run lets pass before it takes the next line.</summary>
        public static int WaitFrames { get; private set; }

        /// <summary>Runs one typed line (case-insensitive).</summary>
        public static void Execute(string line)
        {
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            string command = words[0].ToLowerInvariant();
            float value;
            int number;
            Buttons button;
            Keys key;

            if (words.Length == 1 && buttonNames.TryGetValue(command, out button))
            {
                pressedButton = button;
                ApplyPad();
                // the next line waits a frame, so that a repeated press is seen as a new one
                WaitFrames = Math.Max(WaitFrames, 1);
            }
            else if (words.Length == 1 && keyNames.TryGetValue(command, out key))
            {
                pressedKey = key;
                Keyboard.SetState(new KeyboardState(key));
                WaitFrames = Math.Max(WaitFrames, 1);
            }
            else if ((command == "lt" || command == "rt") && words.Length == 2 && TryNumber(words[1], out value))
            {
                if (command == "lt") leftTrigger = Math.Clamp(value, 0f, 1f);
                else rightTrigger = Math.Clamp(value, 0f, 1f);
                ApplyPad();
            }
            else if (command == "wait" && words.Length == 2 && int.TryParse(words[1], out number))
            {
                WaitFrames = Math.Max(number, 0);
            }
            else if (command == "answer" && words.Length == 2 && int.TryParse(words[1], out number))
            {
                Guide.AnswerMessageBox(number);
            }
            else if (words.Length == 1 && command == "cancel")
            {
                Guide.AnswerMessageBox(null);
            }
            else if (words.Length == 1 && command == "screen")
            {
                Console.WriteLine(DrawLog.Describe());
                string box = Guide.DescribeMessageBox();
                if (box != null) Console.WriteLine(box);
            }
            else if (words.Length == 1 && command == "signout")
            {
                SignedInGamer.SignOut(PlayerIndex.One);
            }
            else if (words.Length == 1 && command == "invite")
            {
                if (!NetworkSession.AcceptInvite()) Console.WriteLine(Guide.IsTrialMode ? "a game in the trial may not play online" : "no invite waiting");
            }
            else if (words.Length == 1 && command == "quit")
            {
                if (game != null) game.Exit();
            }
            else
            {
                Console.WriteLine(Help);
            }
        }

        static bool TryNumber(string text, out float value)
        {
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        static void ApplyPad()
        {
            GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, Vector2.Zero, leftTrigger, rightTrigger, pressedButton));
        }

        /// <summary>Lets go of the button or key pressed for this frame (after Update).</summary>
        internal static void ReleaseButtons()
        {
            if (pressedButton != 0)
            {
                pressedButton = 0;
                ApplyPad();
            }
            if (pressedKey != null)
            {
                pressedKey = null;
                Keyboard.SetState(new KeyboardState());
            }
        }

        /// <summary>Reads standard input on a background thread.</summary>
        internal static void Start()
        {
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) lines.Enqueue(line);
                inputEnded = true;
            });
            reader.IsBackground = true;
            reader.Start();
        }

        /// <summary>Before each frame of Game.Run: waits, takes one line, or exits once input has ended.</summary>
        internal static void NextLine()
        {
            if (WaitFrames > 0)
            {
                WaitFrames--;
                return;
            }
            bool ended = inputEnded;
            string line;
            if (lines.TryDequeue(out line)) Execute(line);
            else if (ended) game.Exit();
        }
    }
}
