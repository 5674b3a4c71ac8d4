// Stands in for XNA Game Studio 3.1's SpriteBatch (Microsoft.Xna.Framework.Graphics), and adds
// DrawLog, which keeps what each frame drew so the screen can be printed as text. Not Microsoft's
// code. No pixels are drawn.
using System;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteBatch : GraphicsResource
    {
        readonly GraphicsDevice graphicsDevice;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
        }

        /// <summary>
        /// Empty here, as is End: each Draw is logged at once in call order, so sort and blend
        /// modes have no effect, and drawing without Begin does not throw as it does in XNA.
        /// </summary>
        public void Begin()
        {
        }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
        }

        public void End()
        {
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            Record(texture, destinationRectangle, color);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
            Record(texture, destinationRectangle, color);
        }

        /// <summary>The origin, in texels of the source, lands on the destination's X and Y.</summary>
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
            Rectangle source = sourceRectangle ?? new Rectangle(0, 0, texture.Width, texture.Height);
            Record(texture, new Vector2(destinationRectangle.X, destinationRectangle.Y), source, color, origin,
                new Vector2((float)destinationRectangle.Width / source.Width, (float)destinationRectangle.Height / source.Height));
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            Record(texture, position, null, color, Vector2.Zero, new Vector2(1, 1));
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color)
        {
            Record(texture, position, sourceRectangle, color, Vector2.Zero, new Vector2(1, 1));
        }

        /// <summary>
        /// Rotation, effects and layer depth are ignored by every Draw overload here.
        /// </summary>
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            Record(texture, position, sourceRectangle, color, origin, new Vector2(scale, scale));
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            Record(texture, position, sourceRectangle, color, origin, scale);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            RecordText(text, position, color);
        }

        public void DrawString(SpriteFont spriteFont, StringBuilder text, Vector2 position, Color color)
        {
            RecordText(text.ToString(), position, color);
        }

        /// <summary>
        /// The font, rotation and effects are ignored; only origin times scale shifts the logged
        /// position.
        /// </summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color,
            float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            RecordText(text, position - origin * scale, color);
        }

        public void DrawString(SpriteFont spriteFont, StringBuilder text, Vector2 position, Color color,
            float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            RecordText(text.ToString(), position - origin * scale, color);
        }

        /// <summary>Records the rectangle covered, leaving rotation aside.</summary>
        void Record(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, Vector2 origin, Vector2 scale)
        {
            Rectangle source = sourceRectangle ?? new Rectangle(0, 0, texture.Width, texture.Height);
            Record(texture, new Rectangle(
                (int)Math.Round(position.X - origin.X * scale.X), (int)Math.Round(position.Y - origin.Y * scale.Y),
                (int)Math.Round(source.Width * scale.X), (int)Math.Round(source.Height * scale.Y)), color);
        }

        void Record(Texture2D texture, Rectangle destination, Color color)
        {
            graphicsDevice.Record("texture " + DrawLog.NameOf(texture) + " at " + destination + " color " + color);
        }

        void RecordText(string text, Vector2 position, Color color)
        {
            graphicsDevice.Record("text \"" + text + "\" at " + position + " color " + color);
        }
    }

    /// <summary>
    /// What the last frame drew, one line a draw: textures with their asset name, destination and
    /// colour; text with its position; models and polygons. Game calls BeginFrame and EndFrame
    /// around each Draw.
    /// </summary>
    public static class DrawLog
    {
        static List<string> current = new List<string>();
        static List<string> last = new List<string>();

        public static void BeginFrame()
        {
            current = new List<string>();
        }

        public static void EndFrame()
        {
            last = current;
        }

        public static IList<string> LastFrame
        {
            get { return last.AsReadOnly(); }
        }

        public static string Describe()
        {
            return last.Count == 0 ? "(nothing drawn)" : string.Join(Environment.NewLine, last);
        }

        internal static void Add(string line)
        {
            current.Add(line);
        }

        /// <summary>The asset name, or the size of a texture made in code.</summary>
        internal static string NameOf(Texture2D texture)
        {
            return texture == null ? "(none)" : texture.Name ?? "(" + texture.Width + "x" + texture.Height + ")";
        }
    }
}
