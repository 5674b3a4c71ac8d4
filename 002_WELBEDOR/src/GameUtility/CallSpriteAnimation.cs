/*
 * Plays a timed pop-up sequence of caption sprites cut from one texture: four for Japanese and
 * three for any other language. RegistAnimation resets every per-slot value and starts a run.
 * Update then drives a Top, Middle, Bottom state machine in which each pop fades in, grows from
 * scale 2 to 3 while sliding to a midpoint, and then shrinks to scale 1 at its final spot, with
 * voice clips on the first two pop types. After the last pop lands, a 320 ms wait sets IsFinish
 * and clears isActive. LoadContent must run before RegistAnimation, and RegistAnimation must run
 * before Update or Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using WELBEDOR.GameManager;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// 「ざしき　わらし　きた」演出を再現するクラス
    /// </summary>
    public class CallSpriteAnimation : SpriteAnimation
    {
        /// <summary>
        /// 演出終了フラグ
        /// </summary>
        public bool IsFinish { get; set; } 

        /// <summary>
        /// One sprite per slot, all created in LoadContent; the slot index also chooses the source
        /// strip in DrawSprite.
        /// </summary>
        SpriteStatus[] call;
        CallType[] callType;
        /// <summary>
        /// Every pop starts here, except that in Japanese the Say and Bar pops start at the two
        /// positions below.
        /// </summary>
        readonly Vector2 defaultPosition = new Vector2(640, 500);
        readonly Vector2 sayDefaultPosition = new Vector2(610, 500);
        readonly Vector2 barDefaultPosition = new Vector2(730, 500);

        /// <summary>
        /// Final resting spots indexed by slot, one for each Japanese pop; RegistAnimation also
        /// derives halfPosition from this array.
        /// </summary>
        readonly Vector2[] movedPosition = { new Vector2(470, 200), new Vector2(650, 200), new Vector2(770, 200), new Vector2(880, 200) };
        /// <summary>
        /// Final spots that PopUpControl uses for the three non-Japanese pops.
        /// </summary>
        readonly Vector2[] movedPosition_en = { new Vector2(384, 160), new Vector2(640, 160), new Vector2(896, 160) };

        /// <summary>
        /// The midpoint between each slot's start and its movedPosition entry: the grow stage ends
        /// there and the shrink stage starts from it.
        /// </summary>
        Vector2[] halfPosition;
        
        readonly TimeSpan fadeInTime = TimeSpan.FromMilliseconds(160.0);
        /// <summary>
        /// Shrink time for the last pop only, copied into moveTime according to CallSpeed; the
        /// earlier pops always shrink over moveNormalTime.
        /// </summary>
        readonly TimeSpan moveNormalTime = TimeSpan.FromMilliseconds(320.0);
        readonly TimeSpan moveSlowTime = TimeSpan.FromMilliseconds(500.0);
        readonly TimeSpan moveFastTime = TimeSpan.FromMilliseconds(85.0);
        /// <summary>
        /// Duration of the grow stage from bigScale to mostBigScale, the same for every pop.
        /// </summary>
        readonly TimeSpan firstMoveTime = TimeSpan.FromMilliseconds(160.0);
        /// <summary>
        /// Pause between the last pop landing and IsFinish being raised.
        /// </summary>
        readonly TimeSpan waitTime = TimeSpan.FromMilliseconds(320.0);
        TimeSpan timeCounter;
        TimeSpan moveTime;

        CallSpeed callSpeed;
        /// <summary>
        /// Per slot, Big means the grow stage comes next and Small means the shrink stage comes
        /// next.
        /// </summary>
        AnimationState[] animationState;
        PopupOrder popupOrder;

        /// <summary>
        /// The slot being animated now; in the Japanese Middle stage this slot and the next one
        /// animate together.
        /// </summary>
        int nowIndex;
        /// <summary>
        /// How many times Draw stacks each slot's sprite in the current frame.
        /// </summary>
        int[] drawCount;
        bool[] loopDrawEnable;
        int voiceType;

        /// <summary>
        /// Switches Update from the pop stages to the final wait.
        /// </summary>
        bool isWait;
        bool isPlaySeCall1, isPlaySeCall2;

        const float mostBigScale = 3.0f;
        const float bigScale = 2.0f;
        const float normalScale = 1.0f;

        readonly Vector2 origin = new Vector2(128, 128);
        readonly Vector2[] origin_en = { new Vector2(128, 128), new Vector2(256, 128), new Vector2(128, 128) };

        Rectangle sourceRect = new Rectangle(0, 0, 256, 256);
        /// <summary>
        /// The non-Japanese strips differ in width: slot 1 is 512 px wide, which is why origin_en
        /// gives it an origin 256 px across instead of 128.
        /// </summary>
        Rectangle[] sourceRect_en = { new Rectangle(0, 0, 256, 256), new Rectangle(256, 0, 512, 256), new Rectangle(768, 0, 256, 256) };

        const int maxSprite = 4;
        const int maxSprite_en = 3;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CallSpriteAnimation()
        {
            // Japanese shows Call01 to Call04 in four slots, and other languages drop Call03 and
            // use three slots, so every per-slot array is sized to match.
            int maxInstance = maxSprite;
            if (LocalizeManager.GetTwoLetterISOLanguageName() != "ja")
            {
                maxInstance = maxSprite_en;
            }
            callType = new CallType[maxInstance];
            animationState = new AnimationState[maxInstance];
            drawCount = new int[maxInstance];
            loopDrawEnable = new bool[maxInstance];
            halfPosition = new Vector2[maxInstance];
        }

        /// <summary>
        /// コンテンツを読み込みます。
        /// </summary>
        public override void LoadContent(ScreenManager screenManager, ContentManager content)
        {
            int maxInstance = maxSprite;
            if (LocalizeManager.GetTwoLetterISOLanguageName() != "ja")
            {
                maxInstance = maxSprite_en;
            }
            // Sized by the same language test as the constructor, so call matches the per-slot
            // arrays.
            call = new SpriteStatus[maxInstance];
            for (int i = 0; i < maxInstance; i++)
            {
                call[i] = new SpriteStatus();
                // Every slot loads the same asset; DrawSprite tells the slots apart by their
                // source rectangles.
                call[i].Texture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName("Game2DTexture\\isseno_call", content));
                call[i].Origin = origin;
                if (LocalizeManager.GetTwoLetterISOLanguageName() != "ja")
                {
                    call[i].Origin = origin_en[i];
                }
            }
            
        }

        /// <summary>
        /// 解放
        /// </summary>
        public override void Dispose()
        {
            // Disposes each sprite and clears its entry, so calling Dispose again skips the slots
            // already cleared.
            for (int i = 0; i < call.Length; i++)
            {
                if (call[i] != null)
                {
                    call[i].Dispose();
                    call[i] = null;
                }
            }
        }

        /// <summary>
        /// データ初期化
        /// </summary>
        private void InitializeData()
        {
            for (int i = 0; i < call.Length; i++)
            {
                // Each pop starts invisible at scale 2, which is where the grow stage begins.
                call[i].Alpha = 0.0f;
                call[i].AlphaState = AlphaState.FadeIn;
                call[i].Scale = bigScale;
                call[i].Position = defaultPosition;
                call[i].Update();
            }
        }

        /// <summary>
        /// 移動中に参照する座標を計算する
        /// </summary>
        private Vector2 SetHalfPosition(Vector2 position, Vector2 movedPosition)
        {
            //演出上文字が急に動かないよう一度止める処理が入っているため、
            //移動専用の最終位置を作る座標を算出しています
            var differece = (movedPosition - position);
            // Returns the midpoint of the two points; for slot 0, (640,500) to (470,200) differs
            // by (-170,-300), so the result is (555,350).
            position += (differece / 2.0f);
            return position;
        }

        /// <summary>
        /// 「ざしき わらし きた」演出の再生座標を設定
        /// Slowはホール1,2 
        /// Normalは通常テーブル共通 
        /// Fastはスーパー共通となる
        /// </summary>
        public void RegistAnimation()
        {
            // Uses the slow speed and voice type 0.
            RegistAnimation(CallSpeed.Slow, 0);
        }

        /// <summary>
        /// 「ざしき わらし きた」演出の再生座標を設定
        /// </summary>
        /// <param name="type">速さ。Slowはホール1,2 Normalは通常テーブル共通 Fastはスーパー共通となる</param>
        public void RegistAnimation(CallSpeed type, int voiceType)
        {
            //初期化
            isActive = true;

            // Clears every slot, so a replay starts with one stacked draw and no draw ramp,
            // whatever the previous run left behind.
            for (int i = 0; i < call.Length; i++)
            {
                callType[i] = CallType.None;
                drawCount[i] = 1;
                loopDrawEnable[i] = false;
                halfPosition[i] = Vector2.Zero;
            }

            // Runs before the say and bar positions are set for Japanese, because it resets
            // every position to defaultPosition.
            InitializeData();

            //文章と吹き出しだけレイアウトが異なるので処理を書き換える
            if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
            {
                int counter = 0;
                callType[counter] = CallType.Call01;
                counter++;

                callType[counter] = CallType.Call02;
                counter++;

                callType[counter] = CallType.Call03;
                counter++;

                callType[counter] = CallType.Call04;
                // Only Say and Bar move away from defaultPosition; PopUpControl's grow stage uses
                // these same points as their starting points.
                call[1].Position = sayDefaultPosition;
                call[2].Position = barDefaultPosition;
            }
            else
            {
                int counter = 0;
                callType[counter] = CallType.Call01;
                counter++;

                callType[counter] = CallType.Call02;
                counter++;

                // The third slot holds Call04, so the last pop has the same type in both layouts,
                // and Call03 appears only in Japanese.
                callType[counter] = CallType.Call04;
            }

            for (int i = 0; i < animationState.Length; i++)
            {
                animationState[i] = AnimationState.Big;
            }

            for (int i = 0; i < halfPosition.Length; i++)
            {
                // This loop runs after the start positions are set, so each midpoint uses its own
                // slot's start.
                halfPosition[i] = SetHalfPosition(call[i].Position, movedPosition[i]);
            }

            popupOrder = PopupOrder.Top;
            callSpeed = type;
            nowIndex = 0;
            timeCounter = TimeSpan.Zero;
            this.voiceType = voiceType;

            // Only the Bottom pop uses moveTime; for example, Fast shrinks it from scale 3 to 1 in
            // 85 ms, while Slow takes 500 ms.
            switch (callSpeed)
            {
                case CallSpriteAnimation.CallSpeed.Slow:
                    moveTime = moveSlowTime;
                    break;
                case CallSpriteAnimation.CallSpeed.Normal:
                    moveTime = moveNormalTime;
                    break;
                case CallSpriteAnimation.CallSpeed.Fast:
                    moveTime = moveFastTime;
                    break;
            }

            isWait = false;
            IsFinish = false;

            // Both voice flags are cleared on every run, so each run plays call_1 once and one
            // call_2 clip once.
            isPlaySeCall2 = false;

            isPlaySeCall1 = false;
        }

        /// <summary>
        /// わらしのSay、Barの出現
        /// </summary>
        private void PopupSayBar(GameTime gameTime)
        {
            bool endAnimation = false;
            bool endAnimation2 = false;

            // Animates the first middle slot, which in both layouts holds Call02.
            endAnimation = PopUpControl(nowIndex, callType[nowIndex], moveNormalTime, gameTime);

            if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
            {
                // In Japanese, Say and Bar run side by side; a slot that finishes first keeps
                // returning true through PopUpControl's Idle check without moving, so the stage
                // advances only when both are done.
                endAnimation2 = PopUpControl(nowIndex + 1, callType[nowIndex + 1], moveNormalTime, gameTime);
                if (endAnimation)
                {
                    if (endAnimation2)
                    {
                        // Moves past both Say and Bar to slot 3, the Call04 pop.
                        nowIndex += 2;
                        popupOrder = PopupOrder.Bottom;
                    }
                }
            }
            else
            {
                if (endAnimation)
                {
                    // Other languages have one middle pop, so nowIndex becomes 2, the last slot.
                    nowIndex++;
                    popupOrder = PopupOrder.Bottom;
                }
            }
        }

        /// <summary>
        /// ポップの出現制御
        /// </summary>
        /// <param name="index">配列番号</param>
        /// <param name="type">制御しているポップの種類</param>
        /// <param name="moveTime">移動にかかる時間</param>
        /// <returns>演出終了フラグ。ポップの種類が増えたり、レジストの拡大段階が増えた場合は使用を検討してください。</returns>
        private bool PopUpControl(int index, CallType type, TimeSpan moveTime, GameTime gameTime)
        {
            Vector2 movePosition = movedPosition[index];

            if (LocalizeManager.GetTwoLetterISOLanguageName() != "ja")
            {
                movePosition = movedPosition_en[index];
            }

            // A slot that has landed is Idle, so every later call returns true at once and leaves
            // the slot untouched.
            if (AlphaState.Idle == call[index].AlphaState)
            {
                return true;
            }

            //fade in
            float increment = 255.0f / (float)fadeInTime.TotalMilliseconds;
            // The fade-in runs during both stages and is capped at 255; with 16 ms frames, alpha
            // rises 25.5 per frame and is full after ten frames.
            call[index].Alpha += increment * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (call[index].Alpha >= 255.0f)
            {
                call[index].Alpha = 255.0f;
            }

            // Grow stage: moves from the start point toward the midpoint while the scale rises.
            if (AnimationState.Big == animationState[index])
            {
                Vector2 incrementVector;
                // A per-millisecond step that carries the pop from defaultPosition to its midpoint
                // in 160 ms; Say and Bar in Japanese replace it below because they start
                // elsewhere.
                incrementVector = (halfPosition[index] - defaultPosition) / (float)firstMoveTime.TotalMilliseconds;

                //音の再生は１回のみ
                if (type == CallType.Call01 && isPlaySeCall1 == false)
                {
                    // isPlaySeCall1 limits call_1 to the first frame of the Call01 grow stage;
                    // voiceType is cast straight to GameSound's enum.
                    GameSound.PlayGameVoice(GameSound.GameVoice.call_1, (GameSound.GameVoiceType)voiceType);
                    isPlaySeCall1 = true;
                }

                if (type == CallSpriteAnimation.CallType.Call02 && isPlaySeCall2 == false)
                {

                    // The Say pop chooses one of three call_2 clips by callSpeed, and
                    // isPlaySeCall2 keeps it to one play per run.
                    if (callSpeed == CallSpriteAnimation.CallSpeed.Fast)
                    {
                        GameSound.PlayGameVoice(GameSound.GameVoice.call_2_fast, (GameSound.GameVoiceType)voiceType);
                    }
                    else if (callSpeed == CallSpriteAnimation.CallSpeed.Normal)
                    {

                        GameSound.PlayGameVoice(GameSound.GameVoice.call_2_normal, (GameSound.GameVoiceType)voiceType);
                    }
                    else if (callSpeed == CallSpeed.Slow)
                    {

                        GameSound.PlayGameVoice(GameSound.GameVoice.call_2_late, (GameSound.GameVoiceType)voiceType);
                    }

                    isPlaySeCall2 = true;
                }

                if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
                {
                    if (type == CallType.Call02)
                    {
                        incrementVector = (halfPosition[index] - sayDefaultPosition) / (float)firstMoveTime.TotalMilliseconds;
                    }
                    else if (type == CallType.Call03)
                    {
                        incrementVector = (halfPosition[index] - barDefaultPosition) / (float)firstMoveTime.TotalMilliseconds;
                    }
                }
                // The step is scaled by the frame time, so the position tracks elapsed
                // milliseconds and does not depend on the frame count.
                call[index].Position += incrementVector * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                float increment2;
                // The scale grows by 1/160 per ms from 2 toward 3; the last frame usually
                // overshoots, so on reaching 3 both the scale and the position snap to exact
                // values.
                increment2 = (mostBigScale - bigScale) / (float)firstMoveTime.TotalMilliseconds;
                call[index].Scale += increment2 * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (call[index].Scale >= mostBigScale)
                {
                    call[index].Position = halfPosition[index];
                    call[index].Scale = mostBigScale;
                    // The next call takes the shrink branch.
                    animationState[index] = AnimationState.Small;
                }
            }
            else
            {
                Vector2 incrementVector;
                // Shrink stage: moves from the midpoint to the final spot and scales from 3 down
                // to 1 over the given time; at 320 ms the scale drops by 2/320 per ms.
                incrementVector = (movePosition - halfPosition[index]) / (float)moveTime.TotalMilliseconds;
                call[index].Position += incrementVector * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                float increment2;
                increment2 = (normalScale - mostBigScale) / (float)moveTime.TotalMilliseconds;
                call[index].Scale += increment2 * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (call[index].Scale <= normalScale)
                {
                    call[index].Scale = normalScale;
                    call[index].Position = movePosition;
                    // Setting the state back to Big and the alpha state to Idle marks the slot as
                    // done; loopDrawEnable starts that slot's draw ramp.
                    animationState[index] = AnimationState.Big;
                    call[index].AlphaState = AlphaState.Idle;
                    loopDrawEnable[index] = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ポップ更新。「わらし」→「SayBar」の順で表示
        /// </summary>
        private void UpdatePopup(GameTime gameTime)
        {
            switch (popupOrder)
            {
                case PopupOrder.Top:
                    // Top and Middle always use moveNormalTime; only Bottom, the last pop, uses
                    // the speed-dependent moveTime.
                    if (PopUpControl(nowIndex, callType[nowIndex], moveNormalTime, gameTime) == true)
                    {
                        nowIndex++;
                        popupOrder = PopupOrder.Middle;
                    }
                    break;
                case PopupOrder.Middle:
                    PopupSayBar(gameTime);
                    break;
                case PopupOrder.Bottom:
                    // nowIndex now points at the last slot, 3 in Japanese and 2 otherwise.
                    if (PopUpControl(nowIndex, callType[nowIndex], moveTime, gameTime) == true)
                    {
                        //演出終了
                        isWait = true;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// ポップが出終わり、0.5秒待機
        /// </summary>
        private void UpdateWait(GameTime gameTime)
        {
            // RegistAnimation zeroed timeCounter, so the count starts from the frame after the
            // last pop landed.
            timeCounter += gameTime.ElapsedGameTime;
            if (timeCounter >= waitTime)
            {
                // Stays set until the next RegistAnimation; once isActive is false, Update and
                // Draw do nothing.
                IsFinish = true;

                //演出が終わったので、当たり判定を無くす
                isActive = false;
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="gameTime">時間</param>
        public override void Update(GameTime gameTime)
        {
            if (isActive == true)
            {
                if (isWait == false)
                {
                    UpdatePopup(gameTime);
                }
                else
                {
                    UpdateWait(gameTime);
                }

                // Refreshes every slot's sprite on every frame, including slots that have not
                // started moving yet.
                for (int i = 0; i < call.Length; i++)
                {
                    call[i].Update();
                }
            }
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="gameTime">時間</param>
        /// <param name="screenManager">スクリーンマネージャー</param>
        public override void Draw(GameTime gameTime, ScreenManager screenManager)
        {
            if (isActive == true)
            {

                SpriteBatch spriteBatch = screenManager.SpriteBatch;

                spriteBatch.Begin();

                for (int i = 0; i < drawCount.Length; i++)
                {
                    // Draws the sprite drawCount times in the same place; after a slot lands,
                    // successive frames draw it 1, 2, 3, 4, 5, 6, 7, 6, 5, 4, 3, 2 times and then
                    // once per frame from then on.
                    for (int k = drawCount[i]; k > 0; k--)
                    {
                        DrawSprite(spriteBatch, callType[i], i);
                    }
                    if (loopDrawEnable[i] == true)
                    {
                        drawCount[i]++;
                        // Reaching 7 turns off the rising ramp, and the else branch then counts
                        // back down to 1.
                        if (drawCount[i] == 7)
                        {
                            loopDrawEnable[i] = false;
                        }
                    }
                    else
                    {
                        if (drawCount[i] > 1)
                        {
                            drawCount[i]--;
                        }
                    }
                }

                spriteBatch.End();
                SpriteBatchHelper.Restore(screenManager.GraphicsDevice);
            }
        }

        /// <summary>
        /// スプライトの描画
        /// </summary>
        private void DrawSprite(SpriteBatch spriteBatch, CallType type, int i)
        {
            // A slot typed None draws nothing.
            if (type != CallType.None)
            {
                Rectangle sprite = Rectangle.Empty;
                if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
                {
                    sprite = sourceRect;
                    // The Japanese strips are 256 px wide and sit side by side, so slot i reads
                    // from x = 256*i; slot 3 starts at 768.
                    sprite.X = sourceRect.Width * i;
                }
                else
                {
                    // The non-Japanese strips come from the fixed table, since their widths
                    // differ.
                    sprite = sourceRect_en[i];
                }
                call[i].Draw(spriteBatch, sprite);
            }
        }

        /// <summary>
        /// ポップの拡大段階
        /// </summary>
        public enum AnimationState
        {
            /// <summary>
            /// からす家族で使用した拡大演出 わらし単体の段階
            /// </summary>
            Big,
            /// <summary>
            /// からす家族で使用して演出。わらし、Say、Barの段階
            /// </summary>
            Small,
        }

        /// <summary>
        /// わらしの演出の速さ
        /// </summary>
        public enum CallSpeed
        {
            /// <summary>
            /// ホール1,2
            /// </summary>
            Slow,
            /// <summary>
            /// スーパーテーブル共通
            /// </summary>
            Fast,
            /// <summary>
            /// 通常テーブル共通
            /// </summary>
            Normal,
        }

        /// <summary>
        /// ポップの種類
        /// </summary>
        public enum CallType
        {
            /// <summary>
            /// なし
            /// </summary>
            None = -1,
            /// <summary>
            /// わらし
            /// </summary>
            Call01,
            /// <summary>
            /// Say
            /// </summary>
            Call02,
            /// <summary>
            /// Bar
            /// </summary>
            Call03,
            /// <summary>
            /// ぱかっ演出中に表示するポップ（わらし/さる版）
            /// </summary>
            Call04,
        }

        /// <summary>
        /// 演出時のポップの表示順
        /// </summary>
        public enum PopupOrder
        {
            /// <summary>
            /// わらし
            /// </summary>
            Top,
            /// <summary>
            /// Say、Bar
            /// </summary>
            Middle,
            /// <summary>
            /// 全体の縮小移動
            /// </summary>
            Bottom,
        }
    }
}
