/*
 * Shows one-time tutorial messages as full-screen overlays that fade in and out. A caller
 * registers a message type, and Update then steps a state machine: it fades a black background to
 * partial alpha, fades the message to full alpha, and idles with input enabled until CloseMessage.
 * It then fades both out in reverse order and deactivates. Draw renders the background, the
 * centred message and, while input is enabled, a Next button icon. Each type can be registered
 * once after LoadContent, and a request is ignored while another message is showing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameManager;
using Microsoft.Xna.Framework.Content;

namespace WELBEDOR.GameUtility
{
    internal class TutorialMessageControl
    {
        /// <summary>
        /// Values are cast to int to index path, messageTexture and isUse, so the declaration order
        /// must match the seven entries of path.
        /// </summary>
        public enum MessageType
        {
            StartMessage,            //ゲーム開始時
            SetParent,               //親設定の方法
            NumberSelect,            //数字選択画面
            ControlFinger,           //コントローラー操作画面
            JudgmentResult,          //判定結果画面
            OtherTurn,               //相手のターン
            WinConditional,          //勝者決定
        }

        public enum MessageScene
        {
            FadeInBackGround,         //背景フェードイン中
            FadeInMessage,            //文章フェードイン中
            Idle,                     //アイドル
            FadeOutMessage,           //文章フェードアウト中
            FadeOutBackGround,        //背景フェードアウト中
        }

        /// <summary>表示中か</summary>
        public bool isActive { get; private set; }
        /// <summary>操作可能か</summary>
        public bool isInputEnable { get; private set; }

        private const float minAlpha = 0f;       //最小の透明度
        /// <summary>
        /// Alphas use the 0 to 255 byte scale because they are cast straight into Color.A. The
        /// background stops at 100, about 39 percent black, which dims the scene rather than hiding
        /// it.
        /// </summary>
        private const float middleAlpha = 100f;  //一時的な透明度
        private const float maxAlpha = 255f;     //最大の透明度

        private Texture2D backGroundTexture;      //背面のテクスチャ
        private Texture2D[] messageTexture;       //文章テクスチャ

        private readonly Vector2 messagePosition = new Vector2(640, 360);         //文章表示位置
        private Vector2 messageOrigin;            //文章表示原点位置
        private readonly TimeSpan fadeInTime = TimeSpan.FromMilliseconds(300);    //フェードインにかかる時間
        private readonly TimeSpan fadeOutTime = TimeSpan.FromMilliseconds(300);   //フェードアウトにかかる時間
        private float messageAlpha;                        //文章のアルファ値
        private Rectangle backGroundDrawRect;              //背面の矩形
        private float backGroundAlpha;                     //背面の透明度

        private string[] path = {"Game2DTexture\\TutorialMessage1", "Game2DTexture\\TutorialMessage2", 
            "Game2DTexture\\TutorialMessage3", "Game2DTexture\\TutorialMessage4", "Game2DTexture\\TutorialMessage5", 
            "Game2DTexture\\TutorialMessage6", "Game2DTexture\\TutorialMessage7" };
        /// <summary>
        /// Set when a type is registered and cleared only in LoadContent, which keeps each message
        /// from showing twice.
        /// </summary>
        private bool[] isUse;                              //使用済みか

        private MessageScene messageScene;                 //メッセージ
        private MessageType messageType;                   //読み込み状態

        private ButtonIconSprite buttonIcon;               //ボタンアイコン

        public void LoadContent(ScreenManager screenManager, ContentManager content)
        {
            //背景のテクスチャ読み込み
            content = new ContentManager(screenManager.Game.Services, "Content");
            // The background comes from the game's shared content manager. The messages load
            // through a new ContentManager rooted at Content, each under the asset name
            // LocalizeManager returns for its path.
            backGroundTexture = screenManager.Game.Content.Load<Texture2D>("Game2DTexture\\BlackPixel");
           
            // Sized to the viewport so the black texture stretches over the whole screen.
            backGroundDrawRect = new Rectangle(0, 0, screenManager.GraphicsDevice.Viewport.Width, screenManager.GraphicsDevice.Viewport.Height);

            buttonIcon = new ButtonIconSprite();
            buttonIcon.LoadContent(screenManager);

            //変数設定
            messageTexture = new Texture2D[path.Length];
            isUse = new bool[path.Length];
            for (int i = 0; i < path.Length; i++)
            {
                //文章のテクスチャ読み込み
                messageTexture[i] = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName(path[i], content));
                //使用済みか
                isUse[i] = false;
            }
        }

        public void Dispose()
        {
        }

        public void Initialize()
        {
            // Only the alphas are reset; isActive, messageScene and isUse keep their values.
            backGroundAlpha = minAlpha;
            messageAlpha = minAlpha;
        }

        public void RegistMessage(MessageType messageType)
        {
            // A request made while another message shows is dropped, not queued, and is not marked
            // as used, so the caller can register it again later.
            if (isActive || isUse[(int)messageType])
            {
                return;
            }
            this.messageType = messageType;

            isUse[(int)messageType] = true;

            //状態を背景、文章のフェードインに移行
            messageScene = MessageScene.FadeInBackGround;

            // An origin at the texture's centre makes messagePosition (640, 360) the middle of the
            // drawn message; a 400 by 200 texture gets origin (200, 100).
            messageOrigin = new Vector2(messageTexture[(int)messageType].Width / 2f, messageTexture[(int)messageType].Height / 2f);

            isActive = true;
            // Input stays off until the message has fully faded in.
            isInputEnable = false;
        }

        public void CloseMessage()
        {
            // Starts fading the message out from its current alpha, whatever scene was running.
            messageScene = MessageScene.FadeOutMessage;
            isInputEnable = false;
        }

        //スプライトのフェードイン
        private bool FadeInSprite(GameTime gameTime, ref float alpha, float minAlpha, float maxAlpha, TimeSpan time)
        {
            //透明度を変更
            alpha += CalculateAlphaValue(minAlpha, maxAlpha, time, gameTime);

            //最大値以上ならフェードイン完了
            if (alpha >= maxAlpha)
            {
                // Clamping keeps the last frame's overshoot out of the next step; for example, 250
                // plus 14.2 becomes 255.
                alpha = maxAlpha;
                return true;
            }

            //まだフェードイン中
            return false;
        }

        //スプライトのフェードアウト
        private bool FadeOutSprite(GameTime gameTime, ref float alpha, float minAlpha, float maxAlpha, TimeSpan time)
        {
            //透明度を変更
            alpha += CalculateAlphaValue(maxAlpha, minAlpha, time, gameTime);

            //最小値以下ならフェードアウト完了
            if (alpha <= minAlpha)
            {
                alpha = minAlpha;
                return true;
            }

            //まだフェードアウト中
            return false;
        }

        protected float CalculateAlphaValue(float startAlpha, float endAlpha, TimeSpan time, GameTime gameTime)
        {
            // Per-frame change: the full range divided by the fade duration, times this frame's
            // elapsed milliseconds. Fading 0 to 255 over 300 ms in a 16.7 ms frame gives about
            // 14.2 per frame, so roughly 18 frames; 0 to 100 gives about 5.6. FadeOutSprite swaps
            // the bounds, which makes the result negative.
            float alpha = ((endAlpha - startAlpha) / ((float)time.TotalMilliseconds)) * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            return alpha;
        }

        public void Update(GameTime gameTime)
        {
            //アクティブなら
            if (isActive)
            {
                //状態別処理
                switch (messageScene)
                {
                    //アイドル
                    case MessageScene.Idle:
                        // Idle waits for CloseMessage, and nothing animates.
                        break;

                    //背面フェードイン中
                    case MessageScene.FadeInBackGround:
                        //フェードイン完了したら
                        if (FadeInSprite(gameTime, ref backGroundAlpha, minAlpha, middleAlpha, fadeInTime))
                        {
                            //状態を文章フェードインに移行
                            messageScene = MessageScene.FadeInMessage;
                        }
                        break;

                    //文章フェードイン中
                    case MessageScene.FadeInMessage:
                        //フェードイン完了したら
                        if (FadeInSprite(gameTime, ref messageAlpha, minAlpha, maxAlpha, fadeInTime))
                        {
                            //状態をアイドルに移行
                            messageScene = MessageScene.Idle;
                            isInputEnable = true;
                        }
                        break;

                    //文章フェードアウト中
                    case MessageScene.FadeOutMessage:
                        //フェードアウト完了したら
                        if (FadeOutSprite(gameTime, ref messageAlpha, minAlpha, maxAlpha, fadeOutTime))
                        {
                            //状態を背面フェードアウトに移行
                            messageScene = MessageScene.FadeOutBackGround;
                        }
                        break;

                    //背面フェードアウト中
                    case MessageScene.FadeOutBackGround:
                        //フェードアウト完了したら
                        if (FadeOutSprite(gameTime, ref backGroundAlpha, minAlpha, middleAlpha, fadeOutTime))
                        {
                            // The background fades out from middleAlpha, not maxAlpha, so it falls
                            // at the same rate it rose. Deactivating here stops Draw output and
                            // lets RegistMessage accept a new type.
                            isActive = false;
                        }
                        break;
                }
            }
        }

        public void Draw(ScreenManager screenManger)
        {
            if (isActive)
            {
                //スプライトバッチの取得
                SpriteBatch spriteBatch = screenManger.SpriteBatch;

                spriteBatch.Begin();
                //背景の描画
                DrawBackGround(spriteBatch);
                //文章の描画
                DrawMessage(spriteBatch);

                if (isInputEnable)
                {
                    // The icon shows only in Idle, after the message is fully opaque and before
                    // CloseMessage.
                    buttonIcon.DrawIcon(spriteBatch, ButtonIconSprite.ButtonIcon.Next, 0.1f, 0f, Alignment.BottomRight);
                }

                spriteBatch.End();

                SpriteBatchHelper.Restore(screenManger.GraphicsDevice);
            }
        }

        private void DrawBackGround(SpriteBatch spriteBatch)
        {
            Color drawColor = Color.White;
            // Casting truncates, so an alpha of 5.56 draws as 5.
            drawColor.A = (byte)backGroundAlpha;
            spriteBatch.Draw(backGroundTexture, backGroundDrawRect, drawColor);
        }

        private void DrawMessage(SpriteBatch spriteBatch)
        {
            Color drawColor = Color.White;
            drawColor.A = (byte)messageAlpha;
            // Scale 1 draws the texture at its own size, centred on messagePosition through
            // messageOrigin.
            spriteBatch.Draw(messageTexture[(int)messageType], messagePosition, null, drawColor, 0, messageOrigin, 1f, SpriteEffects.None, 1f);
        }
    }
}
