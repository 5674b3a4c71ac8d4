/*
 * Plays a centered pop-in of one loser-info texture whose drawn width and height come from two
 * FloatAnimationCollection instances. Initialize builds both key tables and clears IsCompleted.
 * Begin starts both collections and raises the private active flag. Update advances them each
 * frame until both report completion, and Draw stretches the texture to their current values
 * around the viewport center. LoadContent must run before Draw, and Initialize before Begin,
 * Update or Draw, because the texture and the collections are created only in those methods.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using WELBEDOR.GameManager;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// 2011/02/19
    /// </summary>
    public class LoserDogSpriteAnimation
    {

        #region フィールド

        Texture2D loserDogInfo;             //敗者の画像

        bool       isActive;                //アクティブかどうかのフラグ

        /// <summary>
        /// Drawn width in pixels, read through currentValue in Draw. The keys are 0, 2048, 512 and
        /// 512 at 0, 200, 400 and 500 ms, so the image reaches 2048 wide at 200 ms before settling
        /// at 512.
        /// </summary>
        FloatAnimationCollection widthAnimation;
        /// <summary>
        /// Drawn height in pixels, keyed 0, 10, 256 and 256 at the same times as the width. At 200
        /// ms the image is a 2048x10 strip, and it ends at 512x256.
        /// </summary>
        FloatAnimationCollection heightAnimation;

        public bool IsCompleted;            //終了フラグ

        #endregion フィールド


        public LoserDogSpriteAnimation(){}

        /// <summary>
        /// ローディングのコンテンツのロード
        /// </summary>
        /// <param name="content"></param>
        public void LoadContent(ContentManager content)
        {
            loserDogInfo = content.Load<Texture2D>( LocalizeManager.GetLocalizeAssetName("Game2DTexture\\Loser_info", content) );
        }

        /// <summary>
        /// ディスポーズ
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            widthAnimation = new FloatAnimationCollection();

            widthAnimation.Add( new FloatKeyFrame() { KeyTime = TimeSpan.Zero,                      Value = 0       } );
            widthAnimation.Add( new FloatKeyFrame() { KeyTime = TimeSpan.FromMilliseconds(200),     Value = 2048    } );
            widthAnimation.Add( new FloatKeyFrame() { KeyTime = TimeSpan.FromMilliseconds(400),     Value = 512     } );
            widthAnimation.Add( new FloatKeyFrame() { KeyTime = TimeSpan.FromMilliseconds(500),     Value = 512     } );


            heightAnimation = new FloatAnimationCollection();

            heightAnimation.Add( new FloatKeyFrame() { KeyTime = TimeSpan.Zero,                       Value = 0       } );
            heightAnimation.Add( new FloatKeyFrame() { KeyTime = TimeSpan.FromMilliseconds(200),      Value = 10      } );
            heightAnimation.Add( new FloatKeyFrame() { KeyTime = TimeSpan.FromMilliseconds(400),      Value = 256     } );
            heightAnimation.Add( new FloatKeyFrame() { KeyTime = TimeSpan.FromMilliseconds(500),      Value = 256     } );


            // Only IsCompleted is reset here, and isActive keeps its value until Begin sets it.
            IsCompleted = false;
        }


        public void Begin()
        {
            widthAnimation.Begin();

            heightAnimation.Begin();

            isActive     = true;
        }


        public void Update( GameTime gameTime )
        {
            // Nothing advances before Begin or after completion, so IsCompleted stays true until
            // Initialize runs again.
            if( isActive )
            {
                widthAnimation.Update( gameTime );
                heightAnimation.Update( gameTime );

                //アニメーションが終了した場合
                if( widthAnimation.IsCompleted && heightAnimation.IsCompleted )
                {
                    // Completion waits for whichever collection finishes later. Dropping isActive
                    // stops further Update calls from moving the values, so Draw keeps showing the
                    // final size.
                    IsCompleted = true;
                    isActive    = false;
                }
            }
        }


        public void Draw(GameTime gameTime, ScreenManager screenManager)
        {
            SpriteBatch spriteBatch = screenManager.SpriteBatch;

            spriteBatch.Begin();

            // The rectangle's top-left is the viewport center, but the origin at the texture's
            // center, given in texture pixels and scaled with the rectangle, shifts the image so
            // it is centered on screen. The int casts truncate, so a current width of 511.7 draws
            // 511 wide.
            spriteBatch.Draw(loserDogInfo, new Rectangle(screenManager.GraphicsDevice.Viewport.Width / 2,
                                                            screenManager.GraphicsDevice.Viewport.Height / 2, (int)widthAnimation.currentValue, (int)heightAnimation.currentValue),
                                                            null,
                                                            Color.White,
                                                            0,
                                                            new Vector2(loserDogInfo.Width / 2.0f, loserDogInfo.Height / 2.0f), SpriteEffects.None, 1);

            spriteBatch.End();
        }


    }
}
