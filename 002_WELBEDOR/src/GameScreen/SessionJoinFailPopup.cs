/*
 * Shows one centered image saying that joining a session failed, as a screen run by ScreenManager.
 * LoadContent picks the localized texture through LocalizeManager and works out its rectangle
 * once. Draw then renders that texture every frame, and UnloadContent frees it through the
 * screen's own ContentManager.
 */
using WELBEDOR.GameBase;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using WELBEDOR;
using WELBEDOR.GameUtility;
using WELBEDOR.GameManager;
using WELBEDOR.GameScreen;

namespace WELBEDOR.GameScreen
{
  /// <summary>
  /// セッション参加失敗ポップアップ。
  /// </summary>
  class SessionJoinFailPopup : BaseScreen
  {
    /// <summary>
    /// Owned by this screen alone, so unloading it releases only the popup texture.
    /// </summary>
    ContentManager content;
    Texture2D texture;
    Rectangle rect;

    public SessionJoinFailPopup()
    { }

    public override void LoadContent()
    {
      /* コンテンツマネージャの初期化 */
      content = new ContentManager( ScreenManager.Game.Services, "Content" );

      /* テクスチャの読み込み+ロケールに対応したパス */
      texture = content.Load<Texture2D>( LocalizeManager.GetLocalizeAssetName( "Game2DTexture\\SessionJoinFail", content ) );

      // Computed only here from the texture size, so the rectangle does not follow later viewport
      // changes.
      rect = new Rectangle(
        ViewportHelper.CenterWidth( ScreenManager.GraphicsDevice, texture.Width ),
        ViewportHelper.CenterHeight( ScreenManager.GraphicsDevice, texture.Height ),
        texture.Width,
        texture.Height );

      base.LoadContent();
    }

    public override void UnloadContent()
    {
      /* メモリを開放する。 */
      if ( content != null )
      {
        // Unload runs before Dispose, and the field is nulled so a second UnloadContent call skips
        // this block.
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

      // Restore receives the graphics device right after the batch ends and before the base screen
      // draws.
      SpriteBatchHelper.Restore( ScreenManager.GraphicsDevice );

      base.Draw( gameTime );
    }
  }
}
