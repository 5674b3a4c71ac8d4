/*
 * Wraps the XACT audio engine in static methods so any code can play, stop and set volumes by
 * name. Initialize loads the engine, wave bank and sound bank and looks up four categories, and
 * every static method depends on those fields, so it must run first. Play records each cue it
 * starts in a shared list, and Stop and StopAll only ask those cues to stop. Update pumps the
 * engine and disposes cues once they report stopped.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace WELBEDOR
{
  /// <summary>
  /// BGMの音量調整を管理するコンポーネント。
  /// </summary>
  public class SoundManager : GameComponent
  {
    //初期化時に使う音量
    const float defaultVolume = 1.0f;

    static AudioEngine audioEngine;
    static WaveBank waveBank;
    static SoundBank soundBank;
    static AudioCategory musicCategory;
    static AudioCategory seCategory;
    static AudioCategory gameVoiceCategory;
    static AudioCategory systemVoiceCategory;

    /// <summary>
    /// Every cue started by Play, kept until Update sees that it has stopped.
    /// </summary>
    static List<Cue> cues;

    public SoundManager( Game game )
      : base( game )
    {}

    /// <summary>
    /// サウンド設定を行う。
    /// </summary>
    public override void Initialize()
    {
      audioEngine = new AudioEngine( "Content\\Sound\\WELBEDOR.xgs" );
      waveBank    = new WaveBank( audioEngine, "Content\\Sound\\Wave Bank.xwb" );
      soundBank   = new SoundBank( audioEngine, "Content\\Sound\\Sound Bank.xsb" );

      cues = new List<Cue>();

      // These names must match categories defined in the XACT project; the volume setters act on
      // these handles.
      musicCategory      = audioEngine.GetCategory( "Music" );
      seCategory         = audioEngine.GetCategory( "Se" );
      gameVoiceCategory  = audioEngine.GetCategory( "GameVoice" );
      systemVoiceCategory= audioEngine.GetCategory( "SystemVoice" );

      base.Initialize();
    }

    /// <summary>
    /// オーディオエンジンのアップデートを行う。
    /// </summary>
    /// <param name="gameTime"></param>
    public override void Update( GameTime gameTime )
    {
      audioEngine.Update();

      // Walks backwards so RemoveAt does not shift an unvisited cue into the current index.
      for ( int i = cues.Count - 1; i >= 0; i-- )
      {
        if ( cues[i].IsStopped )
        {
          cues[i].Dispose();
          cues.RemoveAt( i );
        }
      }
      base.Update( gameTime );
    }

    /// <summary>
    /// 再生します。
    /// </summary>
    /// <param name="path">XACTに登録した再生名</param>
    public static void Play( string path )
    {
      // GetCue returns a fresh cue on each call, so playing the same name twice gives two
      // overlapping instances, both tracked.
      Cue cue = soundBank.GetCue( path );
      cue.Play();
      cues.Add( cue );
    }

    /// <summary>
    /// 停止します。
    /// </summary>
    /// <param name="path">XACTに登録した再生名</param>
    public static void Stop( string path )
    {
      // Stops every tracked cue with this name, not only the newest; the cues stay in the list
      // until Update disposes them.
      for ( int i = 0; i < cues.Count; i++ )
      {
        if ( cues[i].Name == path )
        {
          cues[i].Stop( AudioStopOptions.AsAuthored );
        }
      }
    }

    /// <summary>
    /// すべての音を停止します。
    /// </summary>
    public static void StopAll()
    {
      for ( int i = 0; i < cues.Count; i++ )
      {
        cues[i].Stop( AudioStopOptions.AsAuthored );
      }
    }

    /// <summary>
    /// BGMの音量を設定します。
    /// </summary>
    /// <param name="volume">音量</param>
    public static void SetBgmVolume( float volume )
    {
      musicCategory.SetVolume( volume );
    }

    /// <summary>
    /// BGMの音量を初期化します。
    /// </summary>
    public static void ResetBgmVolume()
    {
      // Sets the music category back to 1.0.
      SetBgmVolume( defaultVolume );
    }

    /// <summary>
    /// SEの音量を設定します。
    /// </summary>
    /// <param name="volume">音量</param>
    public static void SetSeVolume( float volume )
    {
      seCategory.SetVolume( volume );
    }

    /// <summary>
    /// SEの音量を初期化します。
    /// </summary>
    public static void ResetSeVolume()
    {
      SetSeVolume( defaultVolume );
    }


    /// <summary>
    /// ゲーム中アナウンス音量を設定します。
    /// </summary>
    /// <param name="volume">音量</param>
    public static void SetGameVoiceVolume(float volume)
    {
      gameVoiceCategory.SetVolume(volume);
    }

    /// <summary>
    /// ゲーム中アナウンス音量を初期化します。
    /// </summary>
    public static void ResetGameVoiceVolume()
    {
      SetGameVoiceVolume(defaultVolume);
    }

    /// <summary>
    /// システムボイス音量を設定します。
    /// </summary>
    /// <param name="volume">音量</param>
    public static void SetSystemVoiceVolume(float volume)
    {
      systemVoiceCategory.SetVolume(volume);
    }

    /// <summary>
    /// システムボイス音量を初期化します。
    /// </summary>
    public static void ResetSystemVoiceVolume()
    {
      SetSystemVoiceVolume(defaultVolume);
    }
  }
}
