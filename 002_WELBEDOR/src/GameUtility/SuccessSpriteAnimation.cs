/*
 * Plays a "Wazaari" or "Ippon" popup from one localized texture that stacks two 512×256 rows.
 * RegistAnimation arms the popup at a centre point. Each Update then steps a state machine held in
 * the sprite's AlphaState. FadeIn raises alpha and shrinks the scale from 2 to 1, then plays the
 * matching sound. Idle holds for just over a second, and FadeOut lowers alpha until it passes 0
 * and clears isActive. LoadContent must run before RegistAnimation because it creates the sprite,
 * and Draw shows the sprite only while isActive is set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GameManager = WELBEDOR.GameManager;

namespace WELBEDOR.GameUtility
{
    public class SuccessSpriteAnimation : SpriteAnimation
    {
        /// <summary>
        /// 成功の種類
        /// </summary>
        public enum SuccessState
        {
            /// <summary>
            /// Draw uses these values as row numbers: 0 is the top row and 1 the row below, so
            /// reordering the members swaps the images.
            /// </summary>
            Wazaari,
            Ippon,
        }

        /// <summary>
        /// ポップアップの演出時間
        /// </summary>
        readonly TimeSpan successDrawTime = TimeSpan.FromMilliseconds(1000);

        /// <summary>
        /// 「技あり」「一本」　縮小時間
        /// </summary>
        readonly TimeSpan scaleUpTime = TimeSpan.FromMilliseconds(170);

        /// <summary>
        /// 「技あり」「一本」最大拡大率
        /// </summary>
        private const float maxScale = 2.0f;    

        /// <summary>
        /// 「技あり」「一本」が通常サイズに戻る
        /// </summary>
        private const float normalScale = 1.0f;

        /// <summary>
        /// 技あり一本表示
        /// </summary>
        readonly TimeSpan fadeInTime = TimeSpan.FromMilliseconds(85);
        readonly TimeSpan fadeOutTime = TimeSpan.FromMilliseconds(170);

        SpriteStatus successSprite;
        /// <summary>
        /// One cell of the texture; Draw moves it down by one height per SuccessState value.
        /// </summary>
        readonly Rectangle sourceRect = new Rectangle(0, 0, 512, 256);

        TimeSpan SuccessTimeCount;
        SuccessState successState;

        public SuccessSpriteAnimation()
        {
        }

        public override void LoadContent(GameManager.ScreenManager screenManager, ContentManager content)
        {
            successSprite = new SpriteStatus();

            //ローカライズ対応
            successSprite.Texture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\SuccessImage", content));
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Dispose()
        {
            if (successSprite != null)
            {
                successSprite.Dispose();
                successSprite = null;
            }
            base.Dispose();
        }

        /// <summary>
        /// Returns the unscaled cell size, 512×256, not the size at the current Scale.
        /// </summary>
        public Vector2 GetSize()
        {
            Vector2 size = Vector2.Zero;
            size.X = sourceRect.Width;
            size.Y = sourceRect.Height;
            return size;
        }

        public void RegistAnimation(Vector2 position, SuccessState successState)
        {
            successSprite.Position = position;
            successSprite.Alpha = 0;
            successSprite.AlphaState = AlphaState.FadeIn;
            successSprite.Scale = maxScale;
            //画像の中心を原点にする
            Vector2 origin = Vector2.Zero;
            // An origin of (256, 128) makes Position the image centre, so the 2× start shrinks
            // toward that point rather than the top-left corner.
            origin.X = sourceRect.Width / 2;
            origin.Y = sourceRect.Height / 2;
            successSprite.Origin = origin;
            // Every field the state machine uses is reset, so a new registration replaces a popup
            // that is still running.
            SuccessTimeCount = TimeSpan.Zero;
            // Pushes alpha 0 into the tint before the first Draw; otherwise the tint would keep
            // its alpha from the last use, or 255 from Color.White.
            successSprite.Update();
            this.successState = successState;
            isActive = true;
        }

        private void UpdatePopup(GameTime gameTime)
        {
            // This rate takes alpha from 0 to 255 in 85 ms, about 3 per ms. A 16 ms frame adds
            // about 48, so alpha is full after six frames while the scale is still shrinking.
            float alphaIncrement = 255.0f / (float)fadeInTime.TotalMilliseconds;
            successSprite.Alpha += alphaIncrement * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (successSprite.Alpha > 255.0f)
            {
                successSprite.Alpha = 255.0f;
            }

            // Scale falls by 1/170 per ms. From 2.0, a 16 ms frame removes about 0.094, so the
            // scale drops below 1 after about 11 frames.
            float scaleIncrement = (maxScale - normalScale) / (float)scaleUpTime.TotalMilliseconds;
            successSprite.Scale -= scaleIncrement * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Only the frame that pushes the scale under 1 reaches this branch. The switch to Idle
            // below stops further UpdatePopup calls, so the sound plays once.
            if (successSprite.Scale < normalScale)
            {
                //演出終了時に効果音を鳴らす　技あり->Wazaari 一本->Ippon
                if (successState == SuccessState.Wazaari)
                {
                    GameSound.PlaySe(GameSound.Se.Wazaari);
                }
                else if (successState == SuccessState.Ippon)
                {
                    GameSound.PlaySe(GameSound.Se.Ippon);
                }
                successSprite.Scale = normalScale;
                successSprite.AlphaState = AlphaState.Idle;
            }
        }

        private void UpdateIppon(GameTime gameTime)
        {
            if (isActive)
            {
                switch (successSprite.AlphaState)
                {
                    case AlphaState.FadeIn:
                        UpdatePopup(gameTime);
                        break;
                    case AlphaState.Idle:
                        // The timer starts only after the popup settles, so the image stays on
                        // screen for about 170 ms, then a little over 1000 ms, then the fade-out.
                        SuccessTimeCount += gameTime.ElapsedGameTime;

                        // 演出時間に達したら、フェードアウト処理に移る
                        if (SuccessTimeCount > successDrawTime)
                        {
                            successSprite.AlphaState = AlphaState.FadeOut;
                        }
                        break;

                    case AlphaState.FadeOut:
                        float alphaIncrement = 255.0f / (float)fadeOutTime.TotalMilliseconds;
                        // Fades at 255/170 per ms, which empties alpha in about 170 ms.
                        successSprite.Alpha -= alphaIncrement * gameTime.ElapsedGameTime.Milliseconds;

                        // アルファ値が 0 になったら、非アクティブ扱いに
                        if (successSprite.Alpha < 0.0f)
                        {
                            successSprite.Alpha = 0.0f;
                            // Clearing isActive stops both this update work and Draw; the sprite
                            // stays at alpha 0 until the next RegistAnimation.
                            isActive = false;
                        }
                        break;
                }
                // Runs on every active frame so each alpha change above reaches the tint that Draw
                // uses.
                successSprite.Update();
            }
        }

        public override void Update(GameTime gameTime)
        {
            UpdateIppon(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, GameManager.ScreenManager screenManager)
        {
            if (isActive)
            {
                // For example, Wazaari reads Y 0–255 and Ippon reads Y 256–511.
                Rectangle rect = sourceRect;
                rect.Y = sourceRect.Height * (int)successState;   //Wazaari(0)とIppon(1)を描画画像の指定位置で分ける

                SpriteBatch spriteBatch = screenManager.SpriteBatch;
                // Uses its own Begin/End pair, then calls SpriteBatchHelper.Restore on the device
                // once End has run.
                spriteBatch.Begin();
                successSprite.Draw(spriteBatch, rect);
                spriteBatch.End();

                SpriteBatchHelper.Restore(screenManager.GraphicsDevice);
            }
        }
    }
}
