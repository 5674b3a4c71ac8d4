// Stands in for XNA 3.1's SpriteFont (Microsoft.Xna.Framework.Graphics). Not Microsoft's code.
// A placeholder font has no pixels: only the size of each character, and a default character that
// stands in for every character the font lacks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class SpriteFont
    {
        readonly Dictionary<char, Vector2> characterSizes = new Dictionary<char, Vector2>();
        readonly char? defaultCharacter;

        /// <summary>
        /// Read by the content reader: line spacing, spacing, default character ('\0' = none),
        /// then the number of characters and each character with its width and height.
        /// </summary>
        internal SpriteFont(BinaryReader input)
        {
            LineSpacing = input.ReadInt32();
            Spacing = input.ReadSingle();
            char character = input.ReadChar();
            defaultCharacter = character == '\0' ? (char?)null : character;
            for (int count = input.ReadInt32(); count > 0; count--)
            {
                characterSizes[input.ReadChar()] = new Vector2(input.ReadInt32(), input.ReadInt32());
            }
        }

        public int LineSpacing { get; set; }

        public float Spacing { get; set; }

        public Vector2 MeasureString(StringBuilder text)
        {
            return MeasureString(text.ToString());
        }

        /// <summary>Width of the widest line (characters plus Spacing between them); height LineSpacing per line.</summary>
        public Vector2 MeasureString(string text)
        {
            if (text.Length == 0)
            {
                return Vector2.Zero;
            }
            float width = 0, lineWidth = 0;
            int lines = 1, lineCharacters = 0;
            foreach (char c in text)
            {
                if (c == '\r')
                {
                    continue;
                }
                if (c == '\n')
                {
                    lines++;
                    lineWidth = 0;
                    lineCharacters = 0;
                    continue;
                }
                lineWidth += (lineCharacters++ > 0 ? Spacing : 0) + CharacterSize(c).X;
                width = Math.Max(width, lineWidth);
            }
            return new Vector2(width, lines * LineSpacing);
        }

        Vector2 CharacterSize(char c)
        {
            Vector2 size;
            if (characterSizes.TryGetValue(c, out size) || (defaultCharacter.HasValue && characterSizes.TryGetValue(defaultCharacter.Value, out size)))
            {
                return size;
            }
            throw new ArgumentException("The character '" + c + "' is not in the font and it has no default character.", "text");
        }
    }
}
