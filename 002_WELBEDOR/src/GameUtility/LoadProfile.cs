/*
 * Loads the saved player profile through the StorageManager that is registered as a game service,
 * and copies the result into the static Profile. The calls must come in this order: LoadContent
 * fetches the service, BeginLoad starts the read for the current player, and EndLoad runs once
 * storage has finished. After that, IsSuccess, IsError or IsNotFile reports the outcome. These
 * three queries are one-shot: a true answer returns the state to None, so a second call returns
 * false.
 */
using WELBEDOR.GameManager;
using Microsoft.Xna.Framework;

namespace WELBEDOR.GameUtility
{
    public class LoadProfile
    {
        /// <summary>
        /// 読み込み状態
        /// </summary>
        public enum LoadState
        {
            None,		// 変化なし
            Loading,	// ロード中
            Success,	// 読み込み成功
            Error,		// 読み込みエラー
            NotFile,	// ファイルが無い
        }

        /// <summary>
        /// ストレージの状態管理クラス
        /// </summary>
        StorageManager storageManager;

        /// <summary>
        /// 読み込みの状態
        /// </summary>
        LoadState loadState;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LoadProfile()
        {
        }

        /// <summary>
        /// リソースの読み込み
        /// </summary>
        /// <param name="screenManager"></param>
        public void LoadContent(ScreenManager screenManager)
        {
            // Every other method dereferences this field, so LoadContent must run before any of
            // them.
            storageManager
                = screenManager.Game.Services.GetService(typeof(StorageManager))
                as StorageManager;

            loadState = LoadState.None;
        }

        /// <summary>
        /// プロフィールの読み込みを開始する
        /// </summary>
        public void BeginLoad()
        {
            // The state becomes Loading at once; when the read actually completes is up to the
            // StorageManager.
            storageManager.Load(GameInput.GamePlayerIndex);

            loadState = LoadState.Loading;
        }

        /// <summary>
        /// プロフィールの読み込み終了後の処理
        /// </summary>
        public void EndLoad()
        {
            // 読み込み成功
            if (storageManager.IsLoaded)
            {
                // Outcomes are checked in the order loaded, error, missing file; if none of them
                // holds yet, loadState is left as it was (e.g. still Loading), so EndLoad can be
                // called again later.
                SetData(storageManager.GetLoadData());
                loadState = LoadState.Success;
            }
            else if (storageManager.IsLoadError())
            {
                // On a read error or a missing file, Profile.Initialize is called instead of
                // SetData; the two states stay separate so callers can tell the cases apart.
                Profile.Initialize();
                loadState = LoadState.Error;
            }
            else if (storageManager.IsNotFile())
            {
                Profile.Initialize();
                loadState = LoadState.NotFile;
            }
        }

        /// <summary>
        /// 切断の有無
        /// </summary>
        /// <returns></returns>
        public bool IsDisconnect()
        {
            // Only forwards the StorageManager's answer; it does not change loadState.
            if (storageManager.IsDisconnect())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 記憶装置未使用の有無
        /// </summary>
        /// <returns></returns>
        public bool IsNoSelectDevice()
        {
            if (storageManager.IsNoSelectDevice())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// プロフィールの読み込みが成功したか
        /// </summary>
        /// <returns></returns>
        public bool IsSuccess()
        {
            // Reading Success consumes it, so each completed load is reported only once.
            if (loadState == LoadState.Success)
            {
                loadState = LoadState.None;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// プロフィールの読み込みが失敗したか
        /// </summary>
        /// <returns></returns>
        public bool IsError()
        {
            if (loadState == LoadState.Error)
            {
                loadState = LoadState.None;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// セーブファイルが無かったための初期化
        /// </summary>
        /// <returns></returns>
        public bool IsNotFile()
        {
            if (loadState == LoadState.NotFile)
            {
                loadState = LoadState.None;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// データの設定
        /// </summary>
        /// <param name="storeData"></param>
        private void SetData(StorageManager.StoreData storeData)
        {
            // The stored rank number is cast directly to the GameRule.Rank enum; every other field
            // is copied across as stored.
            Profile.Rank = (GameRule.Rank)storeData.Rank;
            Profile.TotalPoint = storeData.TotalPoint;
            Profile.TotalGameCount = storeData.TotalGameCount;
            Profile.TotalWinCount = storeData.TotalWinCount;
            Profile.ConsecutiveWinCount = storeData.ConsecutiveWinCount;
            Profile.IsVibration = storeData.IsVibration;
            Profile.Medal = storeData.Medal;
            Profile.VoiceType = storeData.VoiceType;
            Profile.HandMotionType = storeData.HandMotionType;
            Profile.ShakeMotionType = storeData.ShakeMotionType;
            Profile.HandSizeType = storeData.HandSizeType;
            Profile.IsSpecialFallEffect = storeData.IsSpecialFallEffect;
            Profile.IsSpecialBackGround = storeData.IsSpecialBackGround;
            Profile.IsEnableAmenity = storeData.IsEnableAmenity;
            Profile.IsLoserDog = storeData.IsLoserDog;
        }
    }
}
