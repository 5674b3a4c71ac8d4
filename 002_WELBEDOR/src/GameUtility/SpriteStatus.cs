/*
 * Holds the drawing state of one 2D sprite (texture, position, alpha, scale, rotation in degrees,
 * tint, origin) and draws it through a caller's SpriteBatch. Alpha is kept as a float from 0 to
 * 255 and reaches the tint only when Update runs. A caller therefore changes Alpha, calls Update,
 * then calls a Draw overload; every overload uses layer depth 1 and no flip.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WELBEDOR.GameUtility
{
    public class SpriteStatus : IDisposable
    {
        /// <summary>
        /// 2D画像
        /// </summary>
        public Texture2D Texture { get; set; }

        /// <summary>
        /// 2D画像の表示座標
        /// </summary>
        public Vector2 Position { get; set; }

        /// <summary>
        /// アルファ値の最大値
        /// </summary>
        public const float MaxAlpha = 255;

        /// <summary>
        /// アルファ値の最小値
        /// </summary>
        public const float MinAlpha = 0;

        /// <summary>
        /// アルファ値
        /// </summary>
        public float Alpha { get; set; }

        /// <summary>
        /// 2D画像の拡大率
        /// </summary>
        public float Scale { get; set; }

        /// <summary>
        /// 2D画像の角度
        /// </summary>
        public float Rotate { get; set; }

        /// <summary>
        /// 2D画像のアニメーション状態
        /// </summary>
        private AlphaState alphaState;
        /// <summary>
        /// The animation classes read and write this to drive their fade steps; the sprite itself
        /// never reads it.
        /// </summary>
        public AlphaState AlphaState
        {
            set { alphaState = value; }
            get { return alphaState; }
        }

        /// <summary>
        /// 画像の色
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// 2D画像から対象画像を取得する際に,取得する対象画像の中心座標
        /// </summary>
        public Vector2 Origin { get; set; }

        /// <summary>
        /// Alpha starts at 0, but Color.White keeps an alpha of 255 until the first Update copies
        /// Alpha into the tint.
        /// </summary>
        public SpriteStatus()
        {
            Position = Vector2.Zero;
            Alpha = MinAlpha;
            Color = Color.White;
            alphaState = AlphaState.Idle;
            Scale = 1.0f;
            Rotate = 0.0f;
            Origin = new Vector2(0,0);
        }

        public void Dispose()
        {
        }

        public void Update()
        {
            // Color is a struct property, so it is copied out, edited and assigned back; assigning
            // Color.A on the property directly would not compile.
            Color color = Color;
            // The float is truncated into the byte channel, so Alpha 127.9 gives A = 127. Callers
            // clamp Alpha at 0 or 255 when it crosses either end.
            color.A = (byte)Alpha;
            Color = color;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Draws the whole texture; Rotate is kept in degrees and converted to radians here.
            spriteBatch.Draw(Texture, Position,
                            null, Color, MathHelper.ToRadians(Rotate),
                            Origin, Scale, SpriteEffects.None, 1.0f);
        }

        public void Draw(SpriteBatch spriteBatch, Rectangle rect)
        {
            // Draws only the rect cell of the texture, and Origin is measured inside that cell.
            spriteBatch.Draw(Texture, Position,
                            rect, Color, MathHelper.ToRadians(Rotate),
                            Origin, Scale, SpriteEffects.None, 1.0f);
        }

        /// <summary>
        /// Uses the given per-axis scale in place of Scale.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Rectangle rect, Vector2 scale)
        {
            spriteBatch.Draw(Texture, Position,
                            rect, Color, MathHelper.ToRadians(Rotate),
                            Origin, scale, SpriteEffects.None, 1.0f);
        }

        public void Draw(SpriteBatch spriteBatch, Rectangle drawRect, Rectangle sourceRect)
        {
            // drawRect is a copy, so moving it to Position affects only this call. Its width and
            // height stretch sourceRect, and Scale is not used.
            drawRect.X = (int)Position.X;
            drawRect.Y = (int)Position.Y;

            spriteBatch.Draw(Texture,
                            drawRect, sourceRect, Color,
                            MathHelper.ToRadians(Rotate), Origin, SpriteEffects.None, 1.0f);
        }
    }
}
