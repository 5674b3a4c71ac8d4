/*
 * Shows a localized "session joining" image in the middle of the screen. LoadContent loads the
 * texture through the popup's own content manager and works out the centred rectangle, which Draw
 * then uses each frame. UnloadContent releases that content manager.
 */
using WELBEDOR.GameBase;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using WELBEDOR.GameUtility;

namespace WELBEDOR.GameScreen
{
  /// <summary>
  /// セッション参加中ポップアップ。
  /// </summary>
  class SessionJoinPopup : BaseScreen
  {
    ContentManager content;
    Texture2D texture;
    Rectangle rect;

    public SessionJoinPopup()
    { }

    public override void LoadContent()
    {
      /* コンテンツマネージャの初期化 */
      content = new ContentManager( ScreenManager.Game.Services, "Content" );

      /* テクスチャの読み込み+ロケールに対応したパス */
      texture = content.Load<Texture2D>( LocalizeManager.GetLocalizeAssetName( "Game2DTexture\\SessionJoin", content ) );

      /* 画面の中央に表示する */
      rect = new Rectangle(
        ViewportHelper.CenterWidth( ScreenManager.GraphicsDevice, texture.Width ),
        ViewportHelper.CenterHeight( ScreenManager.GraphicsDevice, texture.Height ),
        texture.Width,
        texture.Height );

      // The rectangle is computed only here, so a viewport change after loading does not re-centre
      // the popup.
      base.LoadContent();
    }

    public override void UnloadContent()
    {
      // The null check and reset let UnloadContent run more than once without unloading twice.
      if ( content != null )
      {
        content.Unload();
        content.Dispose();
        content = null;
      }

      base.UnloadContent();
    }

    public override void Update( GameTime gameTime )
    {
      base.Update( gameTime );
    }

    public override void Draw( GameTime gameTime )
    {
      ScreenManager.SpriteBatch.Begin();
      ScreenManager.SpriteBatch.Draw( texture, rect, Color.White );
      ScreenManager.SpriteBatch.End();

      SpriteBatchHelper.Restore( ScreenManager.GraphicsDevice );

      base.Draw( gameTime );
    }
  }
}
