/*
 * Chooses between a default asset name and an English variant, based on the language of the
 * current culture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.IO;
using System.Globalization;

namespace WELBEDOR.GameUtility
{
  /// <summary>
  /// ロケールの変更を行うマネージャクラス。
  /// 指定したロケールのファイルの取得を行う。
  /// </summary>
  public class LocalizeManager
  {
    /// <summary>
    /// ロケールに則ったアセットネームを返す。
    /// </summary>
    public static string GetLocalizeAssetName( string name,ContentManager content )
    {
      //ロケールが日本語だったらそのまま返す
      if( CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "ja" )
      {
        return name;
      }

      //ロケールが日本語じゃなかったら、アセットファイルの存在チェックを行い、存在していたらそれを返す。
      string newName = name + "_en";
      // Checks for the compiled .xnb file on disk. For a non-Japanese culture,
      // "Game2DTexture\SessionJoinFail" under root "Content" is looked up as
      // "Content\Game2DTexture\SessionJoinFail_en.xnb", and the plain name is returned if that
      // file is absent.
      string path = Path.Combine( content.RootDirectory, newName + ".xnb" );
      if( File.Exists( path ) )
      {
        return newName;
      }

      //もし、存在しない場合は、デフォルトのアセットであるのを返す。
      return name;
    }

    public static string GetTwoLetterISOLanguageName()
    {
      return CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
    }
  }
}
