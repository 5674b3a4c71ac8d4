/***************************************************************************************
 * プロフィールボックスを管理するクラス
 * 変更点 : 負け犬アイコンの表示
 ***************************************************************************************/

using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using WELBEDOR.GameManager;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// Draws one player's profile panel with a SpriteBatch: a back plate with a picture, gamertag,
    /// rank icon, points to the next rank, battle record and win rate. Every element sits at a
    /// fixed offset from BackPlatePosition. Call LoadContent before Draw, call BeginProfile to
    /// supply the stats, then call Update and Draw each frame, and call Dispose to release the
    /// content manager.
    /// </summary>
    public class ProfileBox : IDisposable
    {
        /// <summary>
        /// 文字のサイズ(px)
        /// </summary>
        const float stringSize = 16;

        /// <summary>
        /// 1桁あたりの文字幅(px)
        /// </summary>
        const float fontWidth = 16;

        /// <summary>
        /// 表示される文字の最大限
        /// 例：100なら999(3桁)
        /// </summary>
        const int drawMaxNumber = 999;

        /// <summary>
        /// 負け犬のIconテクスチャの位置
        /// </summary>
        const int loserDog = 11;

        /// <summary>
        /// 次のランクまでに必要なポイント
        /// </summary>
        private int nextRankPoint = 0;

        /// <summary>
        /// ランク
        /// </summary>
        private int rank = 0;

        /// <summary>
        /// トータルバトル回数
        /// </summary>
        private int totalBattleNumber = 0;

        /// <summary>
        /// バトル勝利回数
        /// </summary>
        private int totalWinNumber = 0;

        /// <summary>
        /// 負け犬ボーナス
        /// </summary>
        private bool isLoserDog = false;

        /// <summary>
        /// コンテンツ
        /// </summary>
        ContentManager content;

        /// <summary>
        /// プロフィールボックスの配置位置
        /// </summary>
        public Vector2 BackPlatePosition { get; set; }

        /// <summary>
        /// アクティブフラグ
        /// </summary>
        public bool IsActive
        {
            private set;
            get;
        }

        /// <summary>
        /// プロフィールボックスの描画サイズ(映像で最適化しています。)
        /// </summary>
        readonly Rectangle backPlateSourceRect = new Rectangle(0, 0, 1024, 256);

        /// <summary>
        /// Source rectangles into the text and rank textures. The _en variants are used when
        /// LocalizeManager.GetTwoLetterISOLanguageName() does not return "ja". rankIconSourceRect
        /// gives a 64x32 cell whose Y DrawRankIcon moves down by whole rows.
        /// </summary>
        readonly Rectangle rankNameSourceRect = new Rectangle(0, 0, 32, 16);
        readonly Rectangle rankTextSourceRect = new Rectangle(0, 0, 256, 32);
        readonly Rectangle recordTextSourceRect = new Rectangle(0, 32, 320, 32);
        readonly Rectangle recordTextSourceRect_en = new Rectangle(0, 32, 256, 32);
        readonly Rectangle rateTextSourceRect = new Rectangle(320, 32, 192, 32);
        readonly Rectangle rateTextSourceRect_en = new Rectangle(288, 32, 256, 32);
        readonly Rectangle rankIconSourceRect = new Rectangle(0, 0, 64, 32);

        /// <summary>
        /// 所属アイコン画像配置位置
        /// </summary>
        readonly Vector2 gamerIconPosition = new Vector2(280, 90);

        /// <summary>
        /// ゲーマータグ名配置位置
        /// </summary>
        readonly Vector2 gamerTagPosition = new Vector2(354, 90);
        /// <summary>
        /// Offset from BackPlatePosition; it puts the rank icon 30 pixels below the gamertag, at
        /// the same X.
        /// </summary>
        readonly Vector2 rankIconPosition = new Vector2(354, 120);

        /// <summary>
        /// ランクテキスト配置位置
        /// </summary>
        readonly Vector2 rankPosition = new Vector2(600, 140);

        /// <summary>
        /// 次のランクまでのポイント配置位置
        /// </summary>
        readonly Vector2 rankPointPosition = new Vector2(170, -3);
        /// <summary>
        /// The rank-point offsets are relative to the rank label position, not to the back plate.
        /// They mark the right edge the points number is aligned to.
        /// </summary>
        readonly Vector2 rankPointPosition_en = new Vector2(180, -3);

        /// <summary>
        /// Label positions relative to BackPlatePosition; the number positions below are relative
        /// to these labels.
        /// </summary>
        readonly Vector2 recordPosition = new Vector2(600, 80);
        readonly Vector2 rateTextPosition = new Vector2(600, 110);

        /// <summary>
        ///勝率戦績
        /// </summary>
        readonly Vector2 totalBattleRecordPosition = new Vector2(130, -2);
        /// <summary>
        /// Right-edge anchors for the record and rate numbers, relative to their labels; DrawRecord
        /// subtracts the text width from X.
        /// </summary>
        readonly Vector2 totalBattleRecordPosition_en = new Vector2(200, -2);
        readonly Vector2 winRecordPosition = new Vector2(235, -2);
        readonly Vector2 ratePosition = new Vector2(145, -2);
        readonly Vector2 ratePosition_en = new Vector2(180, -2);    //英語バージョンはプロフィールに％も表示する

        /// <summary>
        ///フォント類
        /// </summary>
        SpriteFont gamerTagFont;
        SpriteFont profileBoxFont;

        /// <summary>
        /// テクスチャー
        /// </summary>
        Texture2D profileBoxBackPlate;
        /// <summary>
        /// profileTextTexture holds the label strips and profileRankTexture the stacked rank icons.
        /// Both are loaded through localized asset names.
        /// </summary>
        Texture2D profileTextTexture;
        Texture2D profileRankTexture;

        /// <summary>
        /// 勝率
        /// </summary>
        private float rate = 0.0f;

        /// <summary>
        /// ゲーマータグ名
        /// </summary>
        private StringBuilder nameStringBuilder;

        /// <summary>
        /// 数字用
        /// </summary>
        private StringBuilder paramStringBuilder;

        /// <summary>
        /// プロフィール写真
        /// </summary>
        private GamerProfile gamerProfile;

        /// <summary>
        /// The builders are created here, so LoadSignInGamer and the draw methods can clear and
        /// refill them instead of building new strings.
        /// </summary>
        public ProfileBox()
        {
            //ゲーマータグ名エリア生成
            nameStringBuilder = new StringBuilder();
            paramStringBuilder = new StringBuilder();
        }

        #region フォント類
        /// <summary>
        /// ファイルをIOする
        /// </summary>
        /// <param name="screenManager"></param>
        public void LoadContent(ScreenManager screenManager)
        {
            // A private ContentManager lets Dispose unload exactly the assets loaded here. The
            // fonts and textures must be loaded before Draw, which uses them without null checks.
            content = new ContentManager(screenManager.Game.Services, "Content");
            gamerTagFont = content.Load<SpriteFont>("GameFont\\GamerTagFont");
            profileBoxFont = content.Load<SpriteFont>("GameFont\\ProfileBoxFont");
            // The gamertag is read once at load time, and Update repeats the attempt while the box
            // is active.
            LoadSignInGamer();
            Load2DTexture(content);
        }

        /// <summary>
        /// 2DテクスチャのファイルIO
        /// </summary>
        /// <param name="content"></param>
        private void Load2DTexture(ContentManager content)
        {
            profileBoxBackPlate = content.Load<Texture2D>("Game2DTexture\\ProfileBoxBackPlate");
            // 英語ファイルの時はアセットを変更する
            profileRankTexture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName(@"Game2DTexture\ProfileBoxRankName_S", content));
            profileTextTexture = content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName(@"Game2DTexture\ProfileBoxTextLayer", content));
        }

        /// <summary>
        /// Unloads and disposes the content manager and clears the reference, so a second call does
        /// nothing. LoadContent can run again afterwards and creates a new manager.
        /// </summary>
        public void Dispose()
        {
            if (content != null)
            {
                content.Unload();
                content.Dispose();  //2カ所から呼ばれるため
                content = null; //2カ所から呼ばれるため
            }
        }
        #endregion

        /// <summary>
        /// 初期処理
        /// </summary>
        public void Initialize()
        {
        }

        #region プロフィールをセットする準備をする
        /// <summary>
        /// プロフィールボックスのサイズ
        /// </summary>
        public Vector2 GetSize()
        {
            // The size comes from the back plate source rectangle, so this returns (1024, 256).
            Vector2 size = Vector2.Zero;
            size.X = backPlateSourceRect.Width;
            size.Y = backPlateSourceRect.Height;
            return size;
        }

        /// <summary>
        /// プロフィールをセットする準備。このメソッドを呼び出した後IsActiveフラグが立つので描画処理を呼ぶことができます。
        /// </summary>
        /// <param name="rank"></param>
        /// <param name="nextRankPoint"></param>
        /// <param name="totalBattleNumber"></param>
        /// <param name="totalWinNumber"></param>
        /// <param name="isLoserDog"></param>
        public void BeginProfile(Vector2 position, int rank, int nextRankPoint, int totalBattleNumber, int totalWinNumber, bool isLoserDog)
        {
            // The stats are only stored here; Draw reads them every frame.
            this.rank = rank;
            this.totalBattleNumber = totalBattleNumber;
            this.totalWinNumber = totalWinNumber;
            this.nextRankPoint = nextRankPoint;
            this.isLoserDog = isLoserDog;

            // Rate is a percentage. Example: 7 wins in 20 battles gives 7 / 20 = 0.35, times 100 =
            // 35. With zero battles the division is skipped and the rate is 0; a float 0 / 0 would
            // give NaN.
            if (totalBattleNumber > 0)
            {
                rate = (float)totalWinNumber / (float)totalBattleNumber;
                rate *= 100;
            }
            else
            {
                rate = 0.0f;
            }

            this.BackPlatePosition = position;
            // This is the only place in the class that sets IsActive, and it is never cleared, so
            // after the first call Update keeps polling the gamertag.
            this.IsActive = true;
        }
        #endregion

        #region 更新・描画

        private void LoadSignInGamer()
        {
            // Runs from LoadContent and from every active Update. While the gamer is signed in,
            // the early return stops the name from being appended twice, so the profile is fetched
            // only while the builder is empty. On sign-out the builder is emptied, which lets a
            // later sign-in fetch the name again.
            if (NetworkHelper.IsSignedIn((PlayerIndex)GameInput.GamePlayerIndex))
            {
                if (nameStringBuilder.Length != 0)
                    return;

                SignedInGamer gamer = (SignedInGamer)Gamer.SignedInGamers[GameInput.GamePlayerIndex];

                // Any exception from GetProfile is swallowed. gamerProfile then keeps its earlier
                // value (null on the first attempt), and the name is written without a region.
                try
                {
                    //一部セルラステーションではゲーマープロフィールが実装されていないので、処理は回っても取得できないらしい・・・
                    gamerProfile = Gamer.SignedInGamers[GameInput.GamePlayerIndex].GetProfile();
                }
                catch
                {
                }

                if (gamerProfile != null && gamerProfile.IsDisposed == false)
                {
                    // The displayed name is the gamertag, a slash and the profile's three-letter
                    // ISO region code.
                    nameStringBuilder.Append(gamer.Gamertag + "/" + gamerProfile.Region.ThreeLetterISORegionName);
                }
                else
                {
                    nameStringBuilder.Append(gamer.Gamertag);
                }
            }
            else
            {
                nameStringBuilder.Length = 0;
            }
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // Only an active box polls the sign-in state; Draw does no such check.
            if (IsActive == true)
            {
                LoadSignInGamer();
            }
        }

        /// <summary>
        /// 描画処理
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="spriteBatch"></param>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The back plate is drawn first, and every other element is placed at an offset from
            // BackPlatePosition on top of it.
            DrawBackPlate(spriteBatch);
            DrawGamerIcon(spriteBatch);
            DrawGamerTag(spriteBatch);
            DrawRankIcon(spriteBatch);
            DrawRank(spriteBatch);
            DrawRecord(spriteBatch);
        }

        /// <summary>
        /// プロフィールボックスを描画
        /// </summary>
        /// <param name="spriteBatch"></param>
        private void DrawBackPlate(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(profileBoxBackPlate, BackPlatePosition, backPlateSourceRect, Color.White);
        }

        /// <summary>
        /// プロフィール画像を描画
        /// </summary>
        /// <param name="spriteBatch"></param>
        private void DrawGamerIcon(SpriteBatch spriteBatch)
        {
            // Nothing is drawn without a live profile. The try/catch drops any exception from
            // reading or drawing GamerPicture, so the rest of the box still draws.
            if (gamerProfile != null && gamerProfile.IsDisposed == false)
            {
                try
                {
                    //プロフィール画像の描画
                    Vector2 pos = BackPlatePosition + gamerIconPosition;

                    if (gamerProfile != null || gamerProfile.IsDisposed == false)
                    {
                        spriteBatch.Draw(gamerProfile.GamerPicture, pos, Color.White);
                    }
                }
                catch (Exception)
                {
                    // 画像が破損していたら描画しない
                }
            }
        }

        /// <summary>
        /// ゲーマータグ名を描画
        /// </summary>
        /// <param name="spriteBatch"></param>
        private void DrawGamerTag(SpriteBatch spriteBatch)
        {
            // An empty builder means no signed-in gamer, so the tag is skipped.
            if (nameStringBuilder.Length > 0)
            {
                Vector2 pos = BackPlatePosition + gamerTagPosition;
                spriteBatch.DrawString(gamerTagFont, nameStringBuilder, pos, Color.White);
            }
        }

        private void DrawRankIcon(SpriteBatch spriteBatch)
        {
            //ゲーマータグ名の右側に表示
            Vector2 pos = BackPlatePosition + rankIconPosition;
            Rectangle rect = rankIconSourceRect;
            // The icon sheet is a column of 32-pixel rows, so rank 3 selects Y = 96. The loser-dog
            // flag overrides the rank and selects row 11, which is Y = 352.
            if (isLoserDog==false)
            {
                rect.Y = rankIconSourceRect.Height * rank;
            }
            else
            {
                rect.Y = rankIconSourceRect.Height * loserDog;
            }
            spriteBatch.Draw(profileRankTexture, pos, rect, Color.White);
        }

        /// <summary>
        /// ランクを描画
        /// </summary>
        /// <param name="spriteBatch"></param>
        private void DrawRank(SpriteBatch spriteBatch)
        {
            Vector2 rankPos = BackPlatePosition + rankPosition;

            //次のランクまでに必要な経験値
            spriteBatch.Draw(profileTextTexture, rankPos, rankTextSourceRect, Color.White);

            //Rankポイントを描画
            paramStringBuilder.Length = 0;           
            // The number is right-aligned: its anchor moves left by 16 pixels per character in the
            // builder. A value written as the three characters 250, for example, starts 48 pixels
            // left of the anchor.
            paramStringBuilder.AppendNumber(nextRankPoint);
            // Japanese uses a different anchor offset for the points than other languages.
            if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
            {
                rankPos += rankPointPosition;
            }
            else
            {
                rankPos += rankPointPosition_en;
            }
            rankPos.X -= (stringSize * paramStringBuilder.Length);
            spriteBatch.DrawString(profileBoxFont, paramStringBuilder, rankPos, Color.White);
        }

        /// <summary>
        /// 戦績を描画
        /// </summary>
        /// <param name="spriteBatch"></param>
        private void DrawRecord(SpriteBatch spriteBatch)
        {
            //戦績
            Vector2 recordPos = BackPlatePosition + recordPosition;
            if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
            {
            spriteBatch.Draw(profileTextTexture, recordPos, recordTextSourceRect, Color.White);
            }
            else
            {
                spriteBatch.Draw(profileTextTexture, recordPos, recordTextSourceRect_en, Color.White);
            }
            Vector2 numberPosition = Vector2.Zero;
            //バトル数
            int totalBattleNumber_draw = totalBattleNumber;
            // Counts above 999 are clamped for display only: 1500 battles show as 999, and the
            // stored field is unchanged.
            if (totalBattleNumber_draw > drawMaxNumber)
            {
                totalBattleNumber_draw = drawMaxNumber;
            }

            //勝利数
            int totalwinNumber_draw = totalWinNumber;
            if (totalwinNumber_draw > drawMaxNumber)
            {
                totalwinNumber_draw = drawMaxNumber;
            }

            // Japanese shows the battle count and the win count as two separate numbers, each
            // right-aligned at 16 pixels per character.
            if(LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
            {
            //戦績数値
            paramStringBuilder.Length = 0;           
            paramStringBuilder.AppendNumber(totalBattleNumber_draw);
            numberPosition = recordPos + totalBattleRecordPosition;
            numberPosition.X -= (stringSize * paramStringBuilder.Length);
            spriteBatch.DrawString(profileBoxFont, paramStringBuilder, numberPosition, Color.White);
                                
            //勝利数値
            paramStringBuilder.Length = 0;           
            paramStringBuilder.AppendNumber(totalwinNumber_draw);
            numberPosition = recordPos + winRecordPosition;
            numberPosition.X -= (stringSize * paramStringBuilder.Length);
            spriteBatch.DrawString(profileBoxFont, paramStringBuilder, numberPosition, Color.White);
            }
            else
            {
                //多言語対応版の場合、戦績の表示が「VictoryNumber/TotalBattleNumber」という数値だけになるため、
                //ここで個別に処理しています
                paramStringBuilder.Length = 0;
                paramStringBuilder.Append(
                    totalwinNumber_draw.ToString() + "/" +
                    totalBattleNumber_draw.ToString());

                // This text includes a slash, so its width is measured with the font instead of
                // assumed at 16 pixels per character. The whole string, for example 12/30 for 12
                // wins in 30 battles, is right-aligned to the anchor.
                numberPosition = recordPos + totalBattleRecordPosition_en;
                numberPosition.X -= (profileBoxFont.MeasureString(paramStringBuilder).X);
                spriteBatch.DrawString(profileBoxFont, paramStringBuilder, numberPosition, Color.White);
            }

            //パーセンテージ
            paramStringBuilder.Length = 0;            
            // The builder is shared, so each value is drawn before the builder is cleared for the
            // next one; the rate is filled only after both record numbers are drawn.
            paramStringBuilder.AppendNumber(rate, 1);

            //パーセンテージ
            Vector2 ratePos = BackPlatePosition + rateTextPosition;
            if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
            {
            spriteBatch.Draw(profileTextTexture, ratePos, rateTextSourceRect, Color.White);
            }
            else
            {
                spriteBatch.Draw(profileTextTexture, ratePos, rateTextSourceRect_en, Color.White);
            }

            // The non-Japanese anchor is the default and is replaced for Japanese. In both cases
            // the rate is right-aligned at 16 pixels per character.
            numberPosition = ratePos + ratePosition_en;
            if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
            {
               numberPosition = ratePos + ratePosition;                
            }
            numberPosition.X -= (stringSize * paramStringBuilder.Length);
            spriteBatch.DrawString(profileBoxFont, paramStringBuilder, numberPosition, Color.White);
        }
        #endregion
    }
}
