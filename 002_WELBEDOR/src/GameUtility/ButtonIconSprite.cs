/*
 * Draws button-guide icons from one texture that stacks 128×32 cells vertically, one row per
 * ButtonIcon value. LoadContent must run first, because it loads the language-specific texture and
 * builds a Layout from the current viewport. The DrawIcon overloads chain from general to
 * specific. Size, margins and alignment become a position through the Layout, which is then
 * shifted down and drawn in white. A caller can also pass a position and tint directly.
 */
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// ボタン用アイコンを管理するクラス
    /// </summary>
    public class ButtonIconSprite
    {
        /// <summary>
        /// アイコン
        /// </summary>
        public enum ButtonIcon
        {
            /// <summary>
            /// Enum order is the texture's row order: each value times 32 gives its row's top edge,
            /// so inserting or reordering values changes which image every later icon shows.
            /// </summary>
            Decide = 0,
            Cancel,
            Search,
            Profile,
            Next,
            Start,
            RemoveRoom,
            MakeRoom,
            BuySoft,
            Vibration,
            Disable,
            PrivateSlot,
            Invite
        }

        /// <summary>
        /// アイコンイメージ
        /// </summary>
        Texture2D iconTextures;

        /// <summary>
        /// アイコンのソース矩形
        /// </summary>
        readonly Rectangle iconSourceRect = new Rectangle(0, 0, 128, 32);

        /// <summary>
        /// アイコンサイズ
        /// </summary>
        readonly Vector2 iconSize = new Vector2(128f, 32f);

        /// <summary>
        /// レイアウト管理
        /// </summary>
        Layout layout;

        public ButtonIconSprite()
        {
        }

        /// <summary>
        /// The texture and the layout are set only here, so DrawIcon cannot be used before this
        /// runs.
        /// </summary>
        public void LoadContent(ScreenManager screenManager)
        {
            // 英語の場合、英語版をロード
            iconTextures = screenManager.Game.Content.Load<Texture2D>(LocalizeManager.GetLocalizeAssetName(
                "Game2DTexture\\ABXYbutton", screenManager.Game.Content));

            // レイアウトを初期化
            layout = new Layout(screenManager.GraphicsDevice.Viewport);
        }

        /// <summary>
        /// アイコンを画面に表示
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="buttonIcon"></param>
        /// <param name="horizontalMargin"></param>
        /// <param name="verticalMargin"></param>
        /// <param name="alignment"></param>
        public void DrawIcon(SpriteBatch spriteBatch, ButtonIcon buttonIcon, float horizontalMargin, float verticalMargin, Alignment alignment)
        {
            DrawIcon(spriteBatch, buttonIcon, iconSize, horizontalMargin, verticalMargin, alignment);
        }
        public void DrawIcon(SpriteBatch spriteBatch, ButtonIcon buttonIcon, Vector2 size, float horizontalMargin, float verticalMargin, Alignment alignment)
        {
            // Layout places a box of this size, with these margins and alignment, inside the
            // viewport captured in LoadContent.
            Vector2 position = layout.Place(size, horizontalMargin, verticalMargin, alignment);

            // 高さ補正
            position.Y += iconSourceRect.Height * 0.8f;

            // By this point the placed position has been lowered by 0.8 of the 32-pixel cell
            // height, which is 25.6 pixels.
            DrawIcon(spriteBatch, buttonIcon, position);
        }
        public void DrawIcon(SpriteBatch spriteBatch, ButtonIcon buttonIcon, Vector2 position)
        {
            DrawIcon(spriteBatch, buttonIcon, position, Color.White);
        }
        public void DrawIcon(SpriteBatch spriteBatch, ButtonIcon buttonIcon, Vector2 position, Color color)
        {
            Rectangle sourceRect = iconSourceRect;
            // Only the row changes. For example, Search (2) reads from Y = 64 and Invite (12) from
            // Y = 384, always 128 wide from X = 0.
            sourceRect.Y = iconSourceRect.Height * (int)buttonIcon;

            spriteBatch.Draw(iconTextures, position, sourceRect, color);
        }
    }
}
