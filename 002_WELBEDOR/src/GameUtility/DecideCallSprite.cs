/*
 * Plays a 3D billboard effect that announces a judged number. A background sprite flies in and
 * pulses in size, then shows a digit that blinks until a result arrives. RegistAnimation sets the
 * positions, plays the matching voice and starts the Popup scene. Update then runs one scene step
 * per call, Popup then SizeChange then Wait, and stays in Wait until EndAnimation is called.
 * Success goes straight to Remove, while failure first runs Cut and Slide, which split the digit
 * into two halves. Remove spins and shrinks the background and fades the digits before setting
 * IsFinish, and Draw renders the sprites flagged visible while active.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using WELBEDOR.GameManager;

namespace WELBEDOR.GameUtility
{
  /// <summary>
  /// 判定の際に呼び出されるスプライトクラス。
  /// </summary>
  public class DecideCallSprite : Billboard
  {
    /// <summary>
    /// アニメーションシーン。
    /// </summary>
    public enum AnimationScene
    {
      /// <summary>
      /// On the failure path the scenes run in declaration order; the success path jumps from Wait
      /// straight to Remove.
      /// </summary>
      Popup,
      SizeChange,
      Wait,
      Cut,
      Slide,
      Remove
    }

    /// <summary>
    /// The green and blue channels of numberColor alternate between these two values while waiting,
    /// and red stays at 1.
    /// </summary>
    const float defaultColorValue = 1.0f;
    const float changeColorValue = 0.3f;
    /// <summary>
    /// Number of frames in the cut-line strip; at 20 ms per frame the cut lasts about 200 ms.
    /// </summary>
    const int culLineMaxFrame = 10;
    /// <summary>
    /// Degrees added to the background's Z spin on every Remove update, regardless of elapsed time.
    /// </summary>
    const float backRotateValue = 30.0f;

    /// <summary>
    /// Texture-coordinate extents: the background uses the whole image, while digits and cut-line
    /// frames each use one tenth of the width, so those strips hold ten cells side by side.
    /// </summary>
    readonly Vector2 backSourceSize   =  new Vector2( 1.0f, 1.0f );
    readonly Vector2 numberSourceSize =  new Vector2( 0.1f, 1.0f );
    readonly Vector2 cutLineSourceSize =  new Vector2( 0.1f, 1.0f );

    /// <summary>
    /// Offsets added before rotating by the Y angle. The sprite starts at +10 on Z and ends at +3,
    /// both 30 units up, so it travels 7 units.
    /// </summary>
    readonly Vector3 popupPosition      = new Vector3( 0.0f, 0.0f, 10.0f );
    readonly Vector3 yPosition          = new Vector3( 0.0f, 30.0f, 0.0f );
    readonly Vector3 zPosition          = new Vector3( 0.0f, 0.0f, 3.0f );

    /// <summary>
    /// The two halves of a cut digit separate along opposite diagonals in X and Y, with no change
    /// in Z.
    /// </summary>
    readonly Vector3 slideTopMovePos    = new Vector3( -0.9f, -0.6f, 0.0f );
    readonly Vector3 slideBottomMovePos = new Vector3( 0.9f, 0.6f, 0.0f );

    /// <summary>
    /// Durations in milliseconds; each phase divides its total change by one of these to get a
    /// per-millisecond rate.
    /// </summary>
    readonly TimeSpan fadeInTime  = TimeSpan.FromMilliseconds( 85.0 );
    readonly TimeSpan moveTime    = TimeSpan.FromMilliseconds( 85.0 );
    readonly TimeSpan sizeChangeTime  = TimeSpan.FromMilliseconds( 85.0 );
    readonly TimeSpan changeColorTime = TimeSpan.FromMilliseconds( 70.0 );
    readonly TimeSpan cutTime     = TimeSpan.FromMilliseconds( 20.0 );
    readonly TimeSpan slideTime   = TimeSpan.FromMilliseconds( 170.0 );
    readonly TimeSpan fadeOutTime = TimeSpan.FromMilliseconds( 170.0 );
    /// <summary>
    /// Remove lasts 500 ms in all, while the digits finish fading at fadeOutTime, 170 ms into it.
    /// </summary>
    readonly TimeSpan removeTime  = TimeSpan.FromMilliseconds( 500.0 );

    ContentManager content;
    Texture2D number, back_C, back_L, back_R, numberTop, numberBottom, line;
    /// <summary>
    /// One Data per sprite, each with its own world matrix, scale, alpha, visibility flag and four
    /// vertices.
    /// </summary>
    Billboard.Data numberSpriteData, backData, numberSpriteTopData, numberSpriteBottomData, lineData;
    float rotateY;
    /// <summary>
    /// nowPos is the background's current position, moved from startPos to movedPos during Popup.
    /// </summary>
    Vector3 nowPos, movedPos, startPos;
    /// <summary>
    /// Start, target and current positions for the two halves of a cut digit.
    /// </summary>
    Vector3 slideTopMovedPos, slideBottomMovedPos, slideTopPos, slideBottomPos, slideDefaultPos;
    /// <summary>
    /// Color passed when drawing the whole digit; X stays 1 while Y and Z blink.
    /// </summary>
    Vector3 numberColor;
    int cutLineFrame;
    /// <summary>
    /// Elapsed-time accumulator shared by Wait, Cut, Slide and Remove; only some scene changes
    /// reset it.
    /// </summary>
    TimeSpan timeCounter;
    int selectNumber;
    int voiceType;
    /// <summary>
    /// Quad scales: digits and cut line use 5, and the background rests at 10 and peaks at 23
    /// during SizeChange.
    /// </summary>
    readonly Vector2 numberSize  = new Vector2( 5.0f, 5.0f );
    readonly Vector2 normalSize  = new Vector2( 10.0f, 10.0f );
    readonly Vector2 maxSize     = new Vector2( 23.0f, 23.0f );
    /// <summary>
    /// Animated background size, copied into backData's scale on every SizeChange step.
    /// </summary>
    Vector2 backImageSize;
    AnimationScene scene;

    /// <summary>
    /// 終了しているかどうか
    /// </summary>
    public bool IsFinish { get; private set; }

    /// <summary>
    /// アニメーションを作成する。
    /// </summary>
    /// <param name="view"></param>
    /// <param name="projection"></param>
    public DecideCallSprite( Matrix view, Matrix projection ) : base( view, projection ) { }

    //==============================================================
    //                          Public
    //==============================================================

    public override void LoadContent( ScreenManager screenManager )
    {
      // A private ContentManager lets Dispose unload just these seven textures.
      content = new ContentManager( screenManager.Game.Services, "Content" );

      numberSpriteData = new Data();
      backData         = new Data();
      numberSpriteTopData    = new Data();
      numberSpriteBottomData = new Data();
      lineData         = new Data();

      // Texturing is enabled because Draw renders each sprite by swapping Effect.Texture.
      Effect = new BasicEffect( screenManager.GraphicsDevice, null );
      Effect.TextureEnabled = true;
      /* textureの読み込み */
      number              = content.Load<Texture2D>( "Game2DTexture\\DecisionNumberImage" );
      back_C              = content.Load<Texture2D>( "Game2DTexture\\DecideNumBack_C" );
      back_L              = content.Load<Texture2D>( "Game2DTexture\\DecideNumBack_L" );
      back_R              = content.Load<Texture2D>( "Game2DTexture\\DecideNumBack_R" );
      numberTop           = content.Load<Texture2D>( "Game2DTexture\\DecideNumberTopImage" );
      numberBottom        = content.Load<Texture2D>( "Game2DTexture\\DecideNumberBottomImage" );
      line                = content.Load<Texture2D>( "Game2DTexture\\CutLineAnimation" );

      base.LoadContent( screenManager );
    }

    /// <summary>
    /// メモリの開放を行う。
    /// </summary>
    public override void Dispose()
    {
      // Both resources are nulled after disposal, so a repeated Dispose skips these blocks.
      if ( content != null )
      {
        content.Unload();
        content.Dispose();
        content = null;
      }

      if ( Effect != null )
      {
        Effect.Dispose();
        Effect = null;
      }

      base.Dispose();
    }

    bool isActive;

    /// <summary>
    /// Only clears the flags; scene and sprite data are left as they are, and Update and Draw do
    /// nothing until RegistAnimation runs again.
    /// </summary>
    public void Reset()
    {
      isActive = false;
      IsFinish = false;
    }

    /// <summary>
    /// アニメーションの登録を行う。
    /// </summary>
    /// <param name="position">ポジション</param>
    /// <param name="rotate">回転</param>
    /// <param name="selectNumber">判定で出した値</param>
    /// <param name="voiceType">ボイスタイプ</param>
    public void RegistAnimation( Vector3 position, Vector3 rotate, int selectNumber, int voiceType )
    {
      // rotateY is in degrees and is kept so GetBackTexture can choose a texture at draw time.
      rotateY      = rotate.Y;
      Matrix world = Matrix.CreateRotationY( MathHelper.ToRadians( rotateY ) );

      // Transform rotates the whole point about the origin, position included, not just the
      // offsets. With rotateY 0 and position (0,0,0), the start is (0,30,10) and the target
      // (0,30,3).
      movedPos     = Vector3.Transform( position + yPosition + zPosition, world );
      startPos     = Vector3.Transform( position + yPosition + popupPosition, world );
      nowPos       = startPos;
      scene        = AnimationScene.Popup;

      backImageSize = normalSize;
      // The background starts fully transparent, and Popup raises its alpha.
      InitializeData( backData, backImageSize, nowPos, 0.0f );
      SetTextureCoordinate( backData, 0.0f, 0.0f, backSourceSize.X, backSourceSize.Y );
      // Puts SizeChange back into its growing half.
      isBackSizeChanged = false;

      numberColor  = Vector3.One;

      this.selectNumber = selectNumber;
      this.voiceType = voiceType;
      // The voice plays at registration; numbers outside 0 to 8 play nothing.
      PlayVoice();

      // Zeroed here, but not again when Wait ends.
      timeCounter  = TimeSpan.Zero;

      // Clears any spin left over from an earlier Remove.
      backRotateZ  = 0.0f;
      backRotateMtx = Matrix.CreateRotationZ( MathHelper.ToRadians( backRotateZ ) );

      isActive     = true;
      IsFinish     = false;
    }

    /// <summary>
    /// カットインアニメーションの終了を呼び出し、終了演出を開始する。
    /// </summary>
    /// <param name="judgmentResult">判定結果</param>
    public void EndAnimation( JudgmentResult judgmentResult )
    {
      // Results other than Success and Failure leave the scene unchanged. timeCounter is not reset
      // here, so the next phase starts with whatever Waiting left, at most 70 ms.
      if ( judgmentResult == JudgmentResult.Success )
      {
        GameSound.PlaySe( GameSound.Se.Success );
        scene = AnimationScene.Remove;
      }
      else if ( judgmentResult == JudgmentResult.Failure )
      {
        GameSound.PlaySe( GameSound.Se.Failure );
        lineData.isShow = true;
        // The line is placed at the digit's translation, so the digit must already exist, which
        // happens at the end of SizeChange.
        InitializeData( lineData, numberSize, numberSpriteData.world.Translation, 1.0f );
        /* テクスチャ座標を変更して1コマ分だけ表示 */
        cutLineFrame = 0;
        // Frame 0 shows u from 0 to 0.1 of the strip.
        SetTextureCoordinate( lineData, cutLineFrame * cutLineSourceSize.X, 0.0f, cutLineSourceSize.X, cutLineSourceSize.Y );
        scene = AnimationScene.Cut;
      }
    }

    //==============================================================
    //                         Private
    //==============================================================

    /* ボイスの再生 */
    void PlayVoice()
    {
      // Maps the judged number to its voice clip; voiceType is cast directly to the voice-type
      // enum.
      switch ( selectNumber )
      {
        case 0:
          GameSound.PlayGameVoice( GameSound.GameVoice.call_3_zero, (GameSound.GameVoiceType)voiceType);
          break;
        case 1:
          GameSound.PlayGameVoice(GameSound.GameVoice.call_3_one, (GameSound.GameVoiceType)voiceType);
          break;
        case 2:
          GameSound.PlayGameVoice(GameSound.GameVoice.call_3_two, (GameSound.GameVoiceType)voiceType);
          break;
        case 3:
          GameSound.PlayGameVoice(GameSound.GameVoice.call_3_three, (GameSound.GameVoiceType)voiceType);
          break;
        case 4:
          GameSound.PlayGameVoice(GameSound.GameVoice.call_3_for, (GameSound.GameVoiceType)voiceType);
          break;
        case 5:
          GameSound.PlayGameVoice(GameSound.GameVoice.call_3_five, (GameSound.GameVoiceType)voiceType);
          break;
        case 6:
          GameSound.PlayGameVoice(GameSound.GameVoice.call_3_six, (GameSound.GameVoiceType)voiceType);
          break;
        case 7:
          GameSound.PlayGameVoice(GameSound.GameVoice.call_3_seven, (GameSound.GameVoiceType)voiceType);
          break;
        case 8:
          GameSound.PlayGameVoice(GameSound.GameVoice.call_3_eight, (GameSound.GameVoiceType)voiceType);
          break;
      }
    }

    /* dataを初期化する */
    void InitializeData( Data data, Vector2 size, Vector3 position, float alpha )
    {
      // Also marks the sprite visible, so any sprite passed here is drawn from the next Draw on.
      data.scaleX  = size.X;
      data.scaleY  = size.Y;
      data.world   = Matrix.CreateTranslation( position );
      data.alpha   = alpha;
      data.isShow  = true;
      data.UpdateVertex();
    }

    /* テクスチャ座標を変更する */
    void SetTextureCoordinate( Data data, float x, float y, float width, float height )
    {
      // In texture space the four vertices are top-left, top-right, bottom-left and bottom-right.
      // For digit 3 with width 0.1, u runs from 0.3 to 0.4.
      data.vertex[0].TextureCoordinate = new Vector2( x        , y          );
      data.vertex[1].TextureCoordinate = new Vector2( x + width, y          );
      data.vertex[2].TextureCoordinate = new Vector2( x        , y + height );
      data.vertex[3].TextureCoordinate = new Vector2( x + width, y + height );
    }

    bool isBackSizeChanged;
    /// <summary>
    /// Exactly 0 or 180 degrees selects back_C and values strictly between them select back_R.
    /// Anything else, including negatives and values above 180, selects back_L: 90 gives back_R,
    /// while 270 or -90 gives back_L.
    /// </summary>
    Texture2D GetBackTexture( float rotate )
    {
      if ( rotate == 180.0f || rotate == 0.0f )
      {
        return back_C;
      }
      if ( rotate > 0.0f && rotate < 180.0f )
      {
        return back_R;
      }
      return back_L;
    }

    /// <summary>
    /// Z rotation applied only to the background; Remove spins it and RegistAnimation clears it.
    /// </summary>
    Matrix backRotateMtx;
    float backRotateZ;
    /// <summary>
    /// データのアップデートを行う。
    /// </summary>
    /// <param name="data"></param>
    void UpdateData( Data data )
    {
      // Only the Popup and SizeChange scenes call this, so backData follows nowPos only in those
      // scenes.
      data.world = Matrix.CreateTranslation( nowPos );
      data.UpdateVertex();
    }

    /// <summary>
    /// 登場アニメーションを表示する。
    /// </summary>
    void Popup( GameTime gameTime )
    {
      // Alpha rises by 1/85 per millisecond, reaching 1 after about 85 ms, and is clamped there.
      float alpha = 1.0f / (float)fadeInTime.TotalMilliseconds;
      backData.alpha += alpha * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
      if ( backData.alpha >= 1.0f )
      {
        backData.alpha = 1.0f;
      }

      // The velocity covers the whole path in moveTime. On the 7-unit path with 16.7 ms frames,
      // each step is about 1.37 units, and the move snaps to movedPos once within 0.5.
      Vector3 velocity = ( movedPos - startPos ) / (float)moveTime.TotalMilliseconds;
      nowPos += velocity * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
      if ( Vector3.Distance( movedPos, nowPos ) < 0.5f )
      {
        nowPos   = movedPos;
        scene    = AnimationScene.SizeChange;
      }

      backData.UpdateVertex();
    }

    /// <summary>
    /// Sizeを変更させる。
    /// </summary>
    /// <param name="gameTime"></param>
    void SizeChange( GameTime gameTime )
    {
      if ( !isBackSizeChanged )
      {
        // The per-axis rate is (23-10)/85, about 0.153 per ms, so a 16.7 ms frame adds about 2.55.
        // The half ends when the 2D distance to the goal is under 0.5 and snaps to it.
        Vector2 size = ( maxSize - normalSize ) / (float)sizeChangeTime.TotalMilliseconds;
        backImageSize += size * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
        if ( Vector2.Distance( backImageSize, maxSize ) < 0.5f )
        {
          backImageSize = maxSize;
          isBackSizeChanged = true;
        }
      }
      else
      {
        // The second half runs at the same rate in reverse, back to normalSize.
        Vector2 size = ( normalSize - maxSize ) / (float)sizeChangeTime.TotalMilliseconds;
        backImageSize += size * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
        if ( Vector2.Distance( backImageSize, normalSize ) < 0.5f )
        {
          backImageSize = normalSize;

          /* フォントを生成 */
          Vector3 numberPos = backData.world.Translation;
          numberPos.Z += 1.0f;
          InitializeData( numberSpriteData, numberSize, numberPos, 1.0f );
          SetTextureCoordinate( numberSpriteData, numberSourceSize.X * selectNumber, 0.0f, numberSourceSize.X, numberSourceSize.Y );
          numberSpriteData.UpdateVertex();

          scene = AnimationScene.Wait;
        }
      }
      // Scale is written on every step, and UpdateData in Update then rebuilds the vertices.
      backData.scaleX = backImageSize.X;
      backData.scaleY = backImageSize.Y;
    }

    /// <summary>
    /// 点滅させる。
    /// </summary>
    /// <param name="gameTime"></param>
    void Waiting( GameTime gameTime )
    {
      // Toggles each time more than 70 ms has built up. The exact float comparisons hold because
      // numberColor only ever takes these two constants.
      timeCounter += gameTime.ElapsedGameTime;
      if ( timeCounter > changeColorTime )
      {
        if ( numberColor.Y == defaultColorValue )
        {
          numberColor.Y = changeColorValue;
          numberColor.Z = changeColorValue;
        }
        else if ( numberColor.Y == changeColorValue )
        {
          numberColor.Y = defaultColorValue;
          numberColor.Z = defaultColorValue;
        }
        timeCounter = TimeSpan.Zero;
      }
    }

    /// <summary>
    /// フォントがカットされるキー表示。
    /// </summary>
    /// <param name="gameTime"></param>
    void Cutting( GameTime gameTime )
    {
      // Advances one strip frame per 20 ms or more of accumulated time; the reset drops any time
      // past 20 ms.
      timeCounter += gameTime.ElapsedGameTime;
      if ( timeCounter >= cutTime )
      {
        cutLineFrame++;
        timeCounter = TimeSpan.Zero;
        // After ten frames the line is hidden and the digit is replaced by two halves at the same
        // spot. They use the same atlas column but the top and bottom textures.
        if ( cutLineFrame >= culLineMaxFrame )
        {
          scene   = AnimationScene.Slide;
          lineData.isShow = false;

          numberSpriteTopData.isShow    = true;
          numberSpriteBottomData.isShow = true;
          slideDefaultPos = numberSpriteData.world.Translation;
          InitializeData( numberSpriteTopData, numberSize, slideDefaultPos, 1.0f );
          InitializeData( numberSpriteBottomData, numberSize, slideDefaultPos, 1.0f );
          SetTextureCoordinate( numberSpriteTopData, numberSourceSize.X * selectNumber, 0.0f, numberSourceSize.X, numberSourceSize.Y );
          SetTextureCoordinate( numberSpriteBottomData, numberSourceSize.X * selectNumber, 0.0f, numberSourceSize.X, numberSourceSize.Y );
          slideTopMovedPos    = slideTopMovePos    + numberSpriteData.world.Translation;
          slideBottomMovedPos = slideBottomMovePos + numberSpriteData.world.Translation;
          slideTopPos    = numberSpriteData.world.Translation;
          slideBottomPos = numberSpriteData.world.Translation;
        }
        // Also runs on the last advance, when the line is already hidden.
        SetTextureCoordinate( lineData, cutLineFrame * cutLineSourceSize.X, 0.0f, cutLineSourceSize.X, cutLineSourceSize.Y );
      }
    }

    /// <summary>
    /// フォントを上下にずらす。
    /// </summary>
    /// <param name="gameTime"></param>
    void Slide( GameTime gameTime )
    {
      // The whole digit is hidden on every step, so only the halves remain.
      numberSpriteData.isShow      = false;

      // Each rate carries a half its full offset in slideTime; positions advance by elapsed time
      // and are not snapped to the targets.
      Vector3 velocityTop    = ( slideTopMovedPos - slideDefaultPos ) / (float)slideTime.TotalMilliseconds;
      Vector3 velocityBottom = ( slideBottomMovedPos - slideDefaultPos ) / (float)slideTime.TotalMilliseconds;

      slideTopPos    += velocityTop * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
      slideBottomPos += velocityBottom * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

      numberSpriteTopData.world    = Matrix.CreateTranslation( slideTopPos );
      numberSpriteBottomData.world = Matrix.CreateTranslation( slideBottomPos );

      // timeCounter was zeroed when Cut ended, so this measures the slide alone.
      timeCounter += gameTime.ElapsedGameTime;
      if ( timeCounter >= slideTime )
      {
        scene = AnimationScene.Remove;
        timeCounter = TimeSpan.Zero;
      }
    }

    /// <summary>
    /// 終了アニメーションの表示。
    /// </summary>
    /// <param name="gameTime"></param>
    void Remove( GameTime gameTime )
    {
      // Counts from the start of Remove, plus any time carried over from Wait on the success path.
      timeCounter += gameTime.ElapsedGameTime;

      // The spin is per call, not per millisecond, so its speed follows the update rate; once past
      // 360 it drops back to 0.
      backRotateZ += backRotateValue;
      if ( backRotateZ > 360.0f )
      {
        backRotateZ = 0.0f;
      }
      backRotateMtx = Matrix.CreateRotationZ( MathHelper.ToRadians( backRotateZ ) );

      // The shrink rate is 10/500 = 0.02 per ms on each axis, taking a size-10 background to about
      // zero by removeTime.
      float sizeX = ( normalSize.X / (float)removeTime.TotalMilliseconds ) * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
      float sizeY = ( normalSize.Y / (float)removeTime.TotalMilliseconds ) * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

      backData.scaleX -= sizeX;
      backData.scaleY -= sizeY;

      backData.UpdateVertex();

      // Digits fade at 1/170 per ms and are forced to 0 once 170 ms have passed.
      float alpha = ( 1.0f / (float)fadeOutTime.TotalMilliseconds ) * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
      numberSpriteData.alpha    -= alpha;
      numberSpriteTopData.alpha -= alpha;
      numberSpriteBottomData.alpha -= alpha;
      if ( timeCounter >= fadeOutTime )
      {
        numberSpriteData.alpha    = 0.0f;
        numberSpriteTopData.alpha = 0.0f;
        numberSpriteBottomData.alpha = 0.0f;
      }

      // At 500 ms every sprite is hidden, Update and Draw stop, and IsFinish tells the owner the
      // animation is over.
      if ( timeCounter >= removeTime )
      {
        backData.alpha = 0.0f;
        backData.isShow = false;
        lineData.isShow = false;
        numberSpriteData.isShow    = false;
        numberSpriteTopData.isShow = false;
        numberSpriteBottomData.isShow = false;
        isActive = false;
        IsFinish = true;
      }
    }

    /// <summary>
    /// Does nothing while inactive: before RegistAnimation, after Remove completes, or after Reset.
    /// </summary>
    public override void Update( GameTime gameTime, Matrix view, Matrix projection )
    {
      if ( isActive )
      {
        switch ( scene )
        {
          case AnimationScene.Popup:
            Popup( gameTime );
            UpdateData( backData );
            break;

          case AnimationScene.SizeChange:
            SizeChange( gameTime );
            UpdateData( backData );
            break;

          // Wait has no exit of its own and ends only when EndAnimation changes the scene.
          case AnimationScene.Wait:
            Waiting( gameTime );
            break;

          case AnimationScene.Cut:
            Cutting( gameTime );
            break;

          case AnimationScene.Slide:
            Slide( gameTime );
            break;

          case AnimationScene.Remove:
            Remove( gameTime );
            break;
        }
        base.Update( gameTime, view, projection );
      }
    }

    /// <summary>
    /// Sprites are drawn in a fixed order, background, digit, halves, then cut line, each by
    /// swapping Effect.Texture within one effect pass.
    /// </summary>
    public override void Draw( GameTime gameTime, ScreenManager screenManager )
    {
      if ( isActive )
      {
        GraphicsDevice graph = screenManager.GraphicsDevice;
        screenManager.GraphicsDevice.VertexDeclaration = VertexDeclaration;
        // Standard alpha blending, so each sprite's alpha fades it over what is behind it.
        graph.RenderState.AlphaBlendEnable      = true;
        graph.RenderState.AlphaSourceBlend      = Blend.SourceAlpha;
        graph.RenderState.AlphaDestinationBlend = Blend.InverseSourceAlpha;

        Effect.Begin();
        Effect.CurrentTechnique.Passes[0].Begin();

        if ( backData.isShow )
        {
          // Only the background gets backRotateMtx, and only the whole digit gets the blinking
          // color.
          Effect.Texture = GetBackTexture( rotateY );

          DrawPrimitive( graph,
                         backData.world,
                         backRotateMtx,
                         view,
                         projection,
                         backData.vertex,
                         backData.alpha,
                         Vector3.One );
        }

        if ( numberSpriteData.isShow )
        {
          Effect.Texture = number;

          DrawPrimitive( graph,
                         numberSpriteData.world,
                         view,
                         projection,
                         numberSpriteData.vertex,
                         numberSpriteData.alpha,
                         numberColor );
        }

        if ( numberSpriteTopData.isShow )
        {
          Effect.Texture = numberTop;

          DrawPrimitive( graph,
                         numberSpriteTopData.world,
                         view,
                         projection,
                         numberSpriteTopData.vertex,
                         numberSpriteTopData.alpha );
        }

        if ( numberSpriteBottomData.isShow )
        {
          Effect.Texture = numberBottom;

          DrawPrimitive( graph,
                         numberSpriteBottomData.world,
                         view,
                         projection,
                         numberSpriteBottomData.vertex,
                         numberSpriteBottomData.alpha );
        }

        if ( lineData.isShow )
        {
          Effect.Texture = line;

          DrawPrimitive( graph,
                         lineData.world,
                         view,
                         projection,
                         lineData.vertex,
                         lineData.alpha );
        }
        Effect.CurrentTechnique.Passes[0].End();
        Effect.End();


        // Blending is switched off again after drawing, with both blend factors set to One.
        graph.RenderState.AlphaBlendEnable      = false;
        graph.RenderState.AlphaSourceBlend      = Blend.One;
        graph.RenderState.AlphaDestinationBlend = Blend.One;
        base.Draw( gameTime, screenManager );
      }
    }
  }
}
