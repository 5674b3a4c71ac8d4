/*
 * Draws one player's profile panel with a SpriteBatch: the gamer tag and country, a rank icon cut
 * from a vertical strip, and the battle and win counts with a win percentage. LoadContent must run
 * first to load the localized text-layer and rank textures and the two fonts. DrawProfile then
 * places every element at fixed offsets from the panel position it is given. The layout and label
 * rectangles depend on whether the language is Japanese, and numbers are right-aligned by
 * measuring them before drawing.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace WELBEDOR.GameUtility
{
    /// <summary>
	/// ゲーマープロフィールを表示するボックスのクラス
	/// </summary>
	public class SessionProfileBox
	{
        #region Definition

        /// <summary>
        /// Display cap: battle and win counts above 999 are drawn as 999, while the rate still uses
        /// the uncapped values.
        /// </summary>
        private const int drawMaxNumber = 999;
        /// <summary>
        /// Row of the rank strip used instead of rank when isLoserDog is set.
        /// </summary>
        private const int loserDog = 11;

        #endregion

        #region Field

        Texture2D textTexture;
        Texture2D rankTexture;

        // プレイヤーネーム用フォント
        SpriteFont gamerTagFont;
        // その他のフォント
        SpriteFont profileBoxFont;

        readonly Vector2 gamerTagPosition = new Vector2( 40.0f, 20.0f );

        readonly Vector2 recordPosition = new Vector2( 40.0f, 70.0f );
        /// <summary>
        /// Label regions in textTexture. The Japanese and other-language strips differ in width,
        /// and the rate label also differs in position, so each has its own rectangle.
        /// </summary>
        readonly Rectangle recordSourceRect = new Rectangle( 0, 32, 320, 32 );
        readonly Rectangle recordSourceRect_en = new Rectangle( 0, 32, 256, 32 );

        readonly Rectangle rateTextSourceRect = new Rectangle( 320, 32, 192, 32 );
        readonly Rectangle rateTextSourceRect_en = new Rectangle( 288, 32, 256, 32 );

        readonly Vector2 rankIconPosition = new Vector2( 370.0f, 10.0f );
        /// <summary>
        /// One 128 x 64 cell; DrawRankIcon moves it down by 64 px per row.
        /// </summary>
        readonly Rectangle rankIconSourceRect = new Rectangle( 0, 0, 128, 64 );

        /// <summary>
        /// These number offsets are added to the label position, not the panel position. Each one
        /// marks the right edge of its number.
        /// </summary>
        readonly Vector2 totalBattleRecordPosition = new Vector2( 130.0f, -2.0f );	// 戦闘回数の数字
        readonly Vector2 totalBattleRecordPosition_en = new Vector2( 200.0f, -2.0f );	// 戦闘回数の数字
        readonly Vector2 winRecordPosition = new Vector2( 235.0f, -2.0f );	// 勝利回数の数字
        readonly Vector2 rateTextPosition = new Vector2( 320.0f, 70.0f );	// 勝率の''を描画する場所
        readonly Vector2 rateTextPosition_en = new Vector2( 280.0f, 70.0f );	// 勝率の'Rate'を描画する場所
        readonly Vector2 ratePosition = new Vector2( 145.0f, -2.0f );	// 勝率を描画する場所
        readonly Vector2 ratePosition_en = new Vector2( 180.0f, -2.0f );

        StringBuilder nameStringBuilder;
        StringBuilder paramStringBuilder;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public SessionProfileBox()
        {
            // Both builders are reused for every draw, and each value first clears Length to 0.
            nameStringBuilder = new StringBuilder();
            paramStringBuilder = new StringBuilder();
        }

        /// <summary>
        /// テクスチャとフォントを読み込みます。
        /// </summary>
        /// <param name="content">コンテンツ。</param>
        public void LoadContent( ContentManager content )
        {
            // テクスチャをロードします。
            textTexture = content.Load<Texture2D>( LocalizeManager.GetLocalizeAssetName( "Game2DTexture\\ProfileBoxTextLayer", content ) );
            rankTexture = content.Load<Texture2D>( LocalizeManager.GetLocalizeAssetName( "Game2DTexture\\ProfileBoxRankName", content ) );

            // フォントをロードします。
            gamerTagFont = content.Load<SpriteFont>( "GameFont\\GamerTagFont" );
            profileBoxFont = content.Load<SpriteFont>( "GameFont\\ProfileBoxFont" );
        }

        /// <summary>
        /// テクスチャを開放します。
        /// </summary>
        public void Dispose()
        {
            // Only the two textures are disposed and set to null; the fonts are left as they are.
            if (textTexture != null)
            {
                textTexture.Dispose();
                textTexture = null;
            }
            if (rankTexture != null)
            {
                rankTexture.Dispose();
                rankTexture = null;
            }
        }

        private float GetBattleRate( int totalBattleRecord, int totalWinRecord )
        {
            // Returns a percentage truncated to one decimal. For example, 2 wins of 3 gives
            // 0.6667, times 1000 is 666.67, cut to 666, then 66.6. No battles gives 0.
            float battleRate = 0.0f;
            if( totalBattleRecord != 0 ) // 0で割るのは危険
            {
                battleRate = (float)totalWinRecord / (float)totalBattleRecord;
            }
            battleRate = (int)( battleRate * 1000.0f );
            battleRate /= 10.0f;

            return battleRate;
        }

        public void DrawProfile( SpriteBatch spriteBatch, Vector2 position,
									 string GamerTag, string Country,
									 int totalBattleRecord, int totalWinRecord,
									 int rank, bool isLoserDog )
        {
            // The SpriteBatch must already be begun; all three parts are queued on it at offsets
            // from position.
            DrawGamerTag( spriteBatch, position, GamerTag, Country );

            DrawRankIcon( spriteBatch, position, rank, isLoserDog );

            DrawRecord( spriteBatch, position, totalBattleRecord, totalWinRecord );
        }

        private void DrawGamerTag( SpriteBatch spriteBatch, Vector2 position, string GamerTag, string Country )
        {
            nameStringBuilder.Length = 0;
            // Tag and country are joined as GamerTag/Country on a single line.
            nameStringBuilder.Append( GamerTag + "/" + Country );

            Vector2 namePos = position + gamerTagPosition;
            spriteBatch.DrawString( gamerTagFont, nameStringBuilder, namePos, Color.White );
        }

        void DrawRankIcon( SpriteBatch spriteBatch, Vector2 position, int rank, bool isLoserDog )
        {
            Vector2 rankIconPos = position + rankIconPosition;

            Rectangle rankIconRect = rankIconSourceRect;
            if( !isLoserDog )
            {
                // rank selects the row: rank 3 gives Y = 3 x 64 = 192.
                rankIconRect.Y = rankIconSourceRect.Height * rank;
            }
            else
            {
                // The loser row gives Y = 11 x 64 = 704.
                rankIconRect.Y = rankIconSourceRect.Height * loserDog;
            }

            spriteBatch.Draw( rankTexture, rankIconPos, rankIconRect, Color.White );
        }

        private void DrawRecord( SpriteBatch spriteBatch, Vector2 position, int totalBattleRecord, int totalWinRecord )
        {
            Vector2 recordPos = position + recordPosition;
            // Japanese uses the 320-px label strip; other languages use the 256-px one.
            if( LocalizeManager.GetTwoLetterISOLanguageName() == "ja" )
            {
                spriteBatch.Draw( textTexture, recordPos, recordSourceRect, Color.White );
            }
            else
            {
                spriteBatch.Draw( textTexture, recordPos, recordSourceRect_en, Color.White );
            }

            int drawTotalBattleRecord = totalBattleRecord;
            if( drawTotalBattleRecord > drawMaxNumber )
            {
                drawTotalBattleRecord = drawMaxNumber;
            }
            int drawTotalWinRecord = totalWinRecord;
            if( drawTotalWinRecord > drawMaxNumber )
            {
                drawTotalWinRecord = drawMaxNumber;
            }
            Vector2 paramPos;
            if( LocalizeManager.GetTwoLetterISOLanguageName() == "ja" )
            {
                // 戦闘回数
                paramStringBuilder.Length = 0;
                paramStringBuilder.AppendNumber( (float)drawTotalBattleRecord, 0, AppendNumberOptions.None );
                paramPos = recordPos + totalBattleRecordPosition;
                // Subtracting the measured width right-aligns the number, so its right edge stays
                // at recordPos + (130, -2) whatever the digit count.
                paramPos.X -= profileBoxFont.MeasureString( paramStringBuilder ).X;
                spriteBatch.DrawString( profileBoxFont, paramStringBuilder, paramPos, Color.White );

                // 勝利回数
                paramStringBuilder.Length = 0;
                paramStringBuilder.AppendNumber( (float)drawTotalWinRecord, 0, AppendNumberOptions.None );
                paramPos = recordPos + winRecordPosition;
                paramPos.X -= profileBoxFont.MeasureString( paramStringBuilder ).X;
                spriteBatch.DrawString( profileBoxFont, paramStringBuilder, paramPos, Color.White );
            }
            else
            {
                // 勝利回数、戦闘回数
                paramStringBuilder.Length = 0;
                // Other languages show a single wins/battles string, right-aligned at recordPos +
                // (200, -2).
                paramStringBuilder.Append( drawTotalWinRecord.ToString() + "/" + drawTotalBattleRecord.ToString() );
                paramPos = recordPos + totalBattleRecordPosition_en;
                paramPos.X -= profileBoxFont.MeasureString( paramStringBuilder ).X;
                spriteBatch.DrawString( profileBoxFont, paramStringBuilder, paramPos, Color.White );
            }

            // ''の描画
            if( LocalizeManager.GetTwoLetterISOLanguageName() == "ja" )
            {
                // recordPos is reused as the rate label position, so the rate offsets below are
                // relative to that label.
                recordPos = position + rateTextPosition;
                spriteBatch.Draw( textTexture, recordPos, rateTextSourceRect, Color.White );
            }
            else
            {
                recordPos = position + rateTextPosition_en;
                spriteBatch.Draw( textTexture, recordPos, rateTextSourceRect_en, Color.White );
            }

            // 勝率を計算して加工して描画
            float battleRate = GetBattleRate( totalBattleRecord, totalWinRecord );
            paramStringBuilder.Length = 0;
            paramStringBuilder.AppendNumber( battleRate, 1, AppendNumberOptions.None );

            if( LocalizeManager.GetTwoLetterISOLanguageName() == "ja" )
            {
                paramPos = recordPos + ratePosition;
            }
            else
            {
                paramPos = recordPos + ratePosition_en;
            }
            // Right-aligned like the counts, ending at the label position + (145, -2) in Japanese
            // or + (180, -2) otherwise.
            paramPos.X -= profileBoxFont.MeasureString( paramStringBuilder ).X;
            spriteBatch.DrawString( profileBoxFont, paramStringBuilder, paramPos, Color.White );
        }
    }
}
