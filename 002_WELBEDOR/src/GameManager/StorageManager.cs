/*
 * Saves and loads the player's progress and settings as a fixed binary record through the XNA
 * Guide and storage API. Save and Load run only while the Guide is hidden and opeMode is None or
 * Loaded; they set a working mode and obtain a StorageDevice, showing the selector through
 * SelectedDeviceEventHandler when needed, and SaveProcess or LoadProcess then records its outcome
 * in opeMode. Callers poll the Is* methods or GetLoadData, each of which reports its result once
 * and resets opeMode to None, which is what lets the next Save or Load start. On load the record
 * layout is chosen by file length.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using System.Reflection;


namespace WELBEDOR.GameManager
{
    /// <summary>
    /// プレイヤーが設定した設定情報記録と記録情報読込
    /// </summary>
    class StorageManager
    {
        /// <summary>
        /// ストレージ用ファイル名
        /// </summary>
        const string storeFileName = "save.data";

        //メダルの数
        const int maxMedalNumber = 15;

        /// <summary>
        /// The values match the byte lengths of the two record layouts: 110 for the layout read by
        /// LoadDataNotVer (1 + 4×4 + 15×4 + 4×4 + 2 + 15), and 112 for LoadDataVer100, which adds a
        /// leading version byte and a trailing IsLoserDog flag; LoadProcess compares against the
        /// same numbers written as literals.
        /// </summary>
        public enum VERSION
        {
            /// <summary>
            /// バージョン情報が無い場合
            /// </summary>
            VERNULL = 110,
            VER100 = 112
        }

        /// <summary>イベント操作用情報</summary>
        enum OpeMode
        {
            /// <summary>
            /// None is the idle state; Save and Load start only from None or Loaded, so every other
            /// end state must be consumed by its Is* poll before another operation is accepted.
            /// </summary>
            None,
            Saving,
            Saved,
            SaveError,
            Loading,
            Loaded,
            LoadError,
            NotFile,
            Disconnect,
            NoConnect
        }
        
        /// <summary>
        /// Holds the record being written during a save and the record read during a load;
        /// SaveProcess sets it to null when it finishes.
        /// </summary>
        private StoreData storeData;

        private string gameTitleName;

        /// <summary>
        /// Static, so a device picked through one StorageManager is reused by Save on every
        /// instance until a check or a failure sets it back to null.
        /// </summary>
        private static StorageDevice device;

        OpeMode opeMode = OpeMode.None;

        #region プロパティ

        /// <summary>
        /// 読込終わった状態かどうか
        /// </summary>
        public bool IsLoaded
        {
            // True only between a finished load and the GetLoadData call that consumes it; any
            // other state, including a load error, gives false.
            get { return opeMode == OpeMode.Loaded; }
        }

        #endregion

        public StorageManager(Game game)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            AssemblyTitleAttribute titleAttribute = Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute)) as AssemblyTitleAttribute;
            // The container name comes from the assembly's AssemblyTitleAttribute when that has a
            // non-empty title, otherwise from this fixed string; save and load both open the
            // container under this name to find the file.
            gameTitleName = "It's say on set!";
            if (titleAttribute != null && titleAttribute.Title.Length > 0)
            {
                gameTitleName = titleAttribute.Title;
            }

            opeMode = OpeMode.None;


        }

        /// <summary>
        /// デバイスが選択されたら実行
        /// </summary>
        /// <param name="result"></param>
        private void SelectedDeviceEventHandler(IAsyncResult result)
        {
            // Runs as the Guide's completion callback; a null or disconnected device leaves
            // opeMode at NoConnect or Disconnect and neither process runs, otherwise the pending
            // Saving or Loading mode picks the process.
            if (!result.IsCompleted) { return; }
            device = Guide.EndShowStorageDeviceSelector(result);
            if (CheckAvailableStorageDevice())
            {
                switch (opeMode)
                {
                    // Only Saving and Loading start a process; any other mode is left unchanged.
                    case OpeMode.Saving:
                        SaveProcess();
                        break;
                    case OpeMode.Loading:
                        LoadProcess();
                        break;
                }
            }
        }

        /// <summary>
        /// 読込
        /// </summary>
        /// <param name="reader"></param>
        private void LoadDataNotVer(BinaryReader reader)
        {
            // Reads the 110-byte layout, which has no version byte, so storeData.Version stays 0
            // and IsLoserDog stays false.
            storeData.Rank = reader.ReadByte();
            storeData.TotalPoint = reader.ReadInt32();
            storeData.TotalGameCount = reader.ReadInt32();
            storeData.TotalWinCount = reader.ReadInt32();
            storeData.ConsecutiveWinCount = reader.ReadInt32();

            // Both 15-entry loops use maxMedalNumber, which also sizes the arrays in StoreData, so
            // the record length depends on it.
            for (int medalCount = 0; medalCount < maxMedalNumber; medalCount++)
            {
                storeData.Medal[medalCount] = reader.ReadInt32();
            }

            storeData.VoiceType = reader.ReadInt32();
            storeData.HandMotionType = reader.ReadInt32();
            storeData.ShakeMotionType = reader.ReadInt32();
            storeData.HandSizeType = reader.ReadInt32();
            storeData.IsSpecialFallEffect = reader.ReadBoolean();
            storeData.IsSpecialBackGround = reader.ReadBoolean();

            for (int amenity = 0; amenity < maxMedalNumber; amenity++)
            {
                storeData.IsEnableAmenity[amenity] = reader.ReadBoolean();
            }

        }

        /// <summary>
        /// 読込
        /// </summary>
        /// <param name="reader"></param>
        private void LoadDataVer100(BinaryReader reader)
        {
            // Reads the 112-byte layout in exactly the order SaveProcess writes it.
            storeData.Version = reader.ReadByte();
            storeData.Rank = reader.ReadByte();
            storeData.TotalPoint = reader.ReadInt32();
            storeData.TotalGameCount = reader.ReadInt32();
            storeData.TotalWinCount = reader.ReadInt32();
            storeData.ConsecutiveWinCount = reader.ReadInt32();

            for (int medalCount = 0; medalCount < maxMedalNumber; medalCount++)
            {
                storeData.Medal[medalCount] = reader.ReadInt32();
            }

            storeData.VoiceType = reader.ReadInt32();
            storeData.HandMotionType = reader.ReadInt32();
            storeData.ShakeMotionType = reader.ReadInt32();
            storeData.HandSizeType = reader.ReadInt32();
            storeData.IsSpecialFallEffect = reader.ReadBoolean();
            storeData.IsSpecialBackGround = reader.ReadBoolean();

            for (int amenity = 0; amenity < maxMedalNumber; amenity++)
            {
                storeData.IsEnableAmenity[amenity] = reader.ReadBoolean();
            }

            storeData.IsLoserDog = reader.ReadBoolean();

        }

        #region ストレージデバイス確認・表示系

        /// <summary>
        /// ストレージデバイスの確認
        /// </summary>
        /// <returns></returns>
        private bool CheckAvailableStorageDevice()
        {
            // Clearing device in both failure cases makes the next Save show the storage selector
            // again.
            if (device == null)
            {
                opeMode = OpeMode.NoConnect;
                device = null;
                return false;
            }
            if (!device.IsConnected)
            {
                opeMode = OpeMode.Disconnect;
                device = null;
                return false;
            }
            return true;
        }

        #endregion

        #region 設定情報保存・読込

        /// <summary>
        /// 設定保存処理
        /// </summary>
        private void SaveProcess()
        {
            // Called with opeMode at Saving and storeData already built by Save.
            if ((device != null) && device.IsConnected)
            {
                string storagePath = string.Empty;
                StorageContainer container = null;
                // デバイスからストレージコンテナを開く
                try
                {
                    // If the container cannot be opened, the save ends as SaveError and the device
                    // is dropped, so the next Save asks for a device again.
                    container = device.OpenContainer(gameTitleName);
                    storagePath = container.Path;
                }
                catch
                {
                    opeMode = OpeMode.SaveError;
                    device = null;
                    return;
                }


                string path = Path.Combine(storagePath, storeFileName);

                try
                {
                    // FileMode.Create replaces any existing file, and the fields go out in a fixed
                    // order totalling 112 bytes: version and rank bytes, four ints, 15 medal ints,
                    // four type ints, two flags, 15 amenity flags and IsLoserDog.
                    using (BinaryWriter writer = new BinaryWriter(File.Open(path, FileMode.Create)))
                    {

                        writer.Write(storeData.Version);
                        writer.Write(storeData.Rank);
                        writer.Write(storeData.TotalPoint);
                        writer.Write(storeData.TotalGameCount);
                        writer.Write(storeData.TotalWinCount);
                        writer.Write(storeData.ConsecutiveWinCount);

                        for (int medalCount = 0; medalCount < maxMedalNumber; medalCount++)
                        {
                            writer.Write(storeData.Medal[medalCount]);
                        }

                        writer.Write(storeData.VoiceType);
                        writer.Write(storeData.HandMotionType);
                        writer.Write(storeData.ShakeMotionType);
                        writer.Write(storeData.HandSizeType);
                        writer.Write(storeData.IsSpecialFallEffect);
                        writer.Write(storeData.IsSpecialBackGround);

                        for (int amenity = 0; amenity < maxMedalNumber; amenity++)
                        {
                            writer.Write(storeData.IsEnableAmenity[amenity]);
                        }

                        writer.Write(storeData.IsLoserDog);
                        

                        writer.Close();
                        opeMode = OpeMode.Saved;
                    }

                }
                catch (Exception)
                {
                    // Any write failure becomes SaveError; the container is still disposed below.
                    opeMode = OpeMode.SaveError;
                }
                // ストレージを閉じる
                if (container != null)
                {
                    container.Dispose();
                    container = null;
                }


                // storeData is released after every attempt that reached the file, whether it
                // succeeded or failed.
                storeData = null;
                return;
            }
            // Reached only when device is null or disconnected at this point.
            opeMode = OpeMode.NoConnect;
        }

        /// <summary>
        /// 設定読込処理
        /// </summary>
        private void LoadProcess()
        {
            
            if ((device != null) && device.IsConnected)
            {
                string storagePath = string.Empty;
                StorageContainer container = null;
                // デバイスからストレージコンテナを開く
                try
                {
                    container = device.OpenContainer(gameTitleName);
                    storagePath = container.Path;
                }
                catch
                {
                    opeMode = OpeMode.LoadError;
                    device = null;
                    return;
                }

                string path = Path.Combine(storagePath, storeFileName);

                try
                {
                    // A missing file surfaces from File.OpenRead as FileNotFoundException and is
                    // reported as NotFile rather than LoadError.
                    using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
                    {
                        // A fresh StoreData has 15-element Medal and IsEnableAmenity arrays for
                        // the readers to fill.
                        storeData = new StoreData();

                        long length = reader.BaseStream.Length;

                        
                        // The layout is chosen by file length alone; for any length other than 110
                        // or 112 nothing is read and the result is still Loaded, with all fields
                        // at their defaults.
                        if (110 == length)
                        {
                            LoadDataNotVer(reader);
                        }
                        else if (112 == length)
                        {
                            LoadDataVer100(reader);
                        }

                        reader.Close();
                        // Loaded is the state that IsLoaded and GetLoadData check for.
                        opeMode = OpeMode.Loaded;
                    }
                }
                catch (FileNotFoundException)
                {
                    opeMode = OpeMode.NotFile;
                }
                catch (Exception)
                {
                    // If a read fails part way, storeData may be partly filled, but with opeMode
                    // at LoadError GetLoadData returns null.
                    opeMode = OpeMode.LoadError;
                }
                // ストレージを閉じる
                if (container != null)
                {
                    container.Dispose();
                    container = null;
                }
            }
            else
            {
                opeMode = OpeMode.NoConnect;
            }
        }

        #endregion

        #region public

        /// <summary>
        /// 設定情報を保存する
        /// </summary>
        /// <param name="data">保存用情報クラス</param>
        public void Save(StoreData data)
        {
            // A null record is ignored; otherwise its fields are forwarded for player one, and
            // Save builds a new record from them rather than keeping this one.
            if (data == null) { return; }
            Save(PlayerIndex.One,
                 data.Rank,
                 data.TotalPoint,
                 data.TotalGameCount,
                 data.TotalWinCount,
                 data.ConsecutiveWinCount,
                 data.IsVibration,
                 data.Medal,
                 data.VoiceType,
                 data.HandMotionType,
                 data.ShakeMotionType,
                 data.HandSizeType,
                 data.IsSpecialFallEffect,
                 data.IsSpecialBackGround,
                 data.IsEnableAmenity,
                 data.IsLoserDog
                 );
        }

        /// <summary>
        /// 設定情報を保存する
        /// </summary>
        public void Save(byte rank, int totalPoint, int totalGameCount, int totalWinCount, int consecutiveWinCount, bool isVibration, int[] medal, int voiceType, int handMotionType, int shakeMotionType, int handSizeType, bool isSpecialFallEffect, bool isSpecialBackGround, bool[] isEnableAmenity, bool isLoserDog)
        {
            // Uses player one for the storage selector.
            Save(PlayerIndex.One, rank, totalPoint, totalGameCount, totalWinCount, consecutiveWinCount, isVibration, medal, voiceType, handMotionType, shakeMotionType, handSizeType, isSpecialFallEffect, isSpecialBackGround, isEnableAmenity, isLoserDog);
        }

        /// <summary>
        /// 設定情報を保存する
        /// </summary>
        public void Save(PlayerIndex player, byte rank, int totalPoint, int totalGameCount, int totalWinCount, int consecutiveWinCount, bool isVibration, int[] medal, int voiceType, int handMotionType, int ShakeMotionType, int handSizeType, bool isSpecialFallEffect, bool isSpecialBackGround, bool[] isEnableAmenity, bool isLoserDog)
        {
            // The request is dropped without any state change while the Guide is visible, or while
            // another operation or an unpolled result is pending.
            if (!Guide.IsVisible)
            {
                if (opeMode == OpeMode.None || opeMode == OpeMode.Loaded)
                {
                    // Saving is set first so that SelectedDeviceEventHandler runs SaveProcess once
                    // a device is chosen.
                    opeMode = OpeMode.Saving;
                    storeData = null;
                    // The version byte written by this overload is always 100; the constructor
                    // copies the first 15 entries of medal and isEnableAmenity, so shorter arrays
                    // throw and longer ones are cut off.
                    storeData = new StoreData(
                        (byte)100,
                        rank, totalPoint,
                        totalGameCount,
                        totalWinCount,
                        consecutiveWinCount,
                        isVibration,
                        medal, 
                        voiceType, 
                        handMotionType,
                        ShakeMotionType,
                        handSizeType, 
                        isSpecialFallEffect,
                        isSpecialBackGround,
                        isEnableAmenity,
                        isLoserDog
                        );
                    // The selector is shown only when no device is held yet; a held device is
                    // rechecked and, if still connected, used directly.
                    if (device == null)
                    {
                        Guide.BeginShowStorageDeviceSelector(player, SelectedDeviceEventHandler, null);
                    }
                    else
                    {
                        if (CheckAvailableStorageDevice())
                        {
                            SaveProcess();
                        }
                    }

                }
            }
        }

        /// <summary>
        /// 設定情報を読込む
        /// </summary>
        public void Load()
        {
            Load(PlayerIndex.One);
        }

        /// <summary>
        /// 設定情報を読込む
        /// </summary>
        public void Load(PlayerIndex player)
        {
            if (!Guide.IsVisible)
            {
                if (opeMode == OpeMode.None || opeMode == OpeMode.Loaded)
                {
                    // Loading is set before the selector is shown so the callback knows which
                    // process to run.
                    opeMode = OpeMode.Loading;
                    storeData = null;
                    // Unlike Save, Load always clears the device, so the storage selector is shown
                    // for every load.
                    device = null;
                    Guide.BeginShowStorageDeviceSelector(player, SelectedDeviceEventHandler, null);
                }
            }
        }

        /// <summary>
        /// 読込んだ設定情報を取得
        /// </summary>
        /// <returns></returns>
        public StoreData GetLoadData()
        {
            // The loaded record is handed out once: opeMode returns to None, so a second call
            // returns null.
            if (IsLoaded)
            {
                opeMode = OpeMode.None;
                return storeData;
            }
            return null;
        }

        /// <summary>
        /// 保存作業が終わったかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsSaved()
        {
            // This and the following Is* methods each report their state once and then reset
            // opeMode to None.
            if (opeMode == OpeMode.Saved)
            {
                opeMode = OpeMode.None;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 保存の際にエラーが出たかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsSaveError()
        {
            if (opeMode == OpeMode.SaveError)
            {
                opeMode = OpeMode.None;
                return true;
            }
            return false;
        }

        /// <summary>
        /// ファイルが無い場合true
        /// </summary>
        /// <returns></returns>
        public bool IsNotFile()
        {
            if (opeMode == OpeMode.NotFile)
            {
                opeMode = OpeMode.None;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 読込作業の際にエラーが出たかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsLoadError()
        {
            if (opeMode == OpeMode.LoadError)
            {
                opeMode = OpeMode.None;
                return true;
            }
            return false;
        }

        /// <summary>
        /// ストレージデバイスが切断されている場合
        /// </summary>
        /// <returns></returns>
        public bool IsDisconnect()
        {
            if (opeMode == OpeMode.Disconnect)
            {
                opeMode = OpeMode.None;
                return true;
            }
            return false;
        }

        /// <summary>
        /// ストレージデバイスが選択されていない場合
        /// </summary>
        /// <returns></returns>
        public bool IsNoSelectDevice()
        {
            if (opeMode == OpeMode.NoConnect)
            {
                opeMode = OpeMode.None;
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// ストレージデバイスでのロード情報
        /// </summary>
        public class StoreData
        {
            /// <summary>
            /// ゲームバージョン
            /// </summary>
            public byte Version { get; set; }

            /// <summary>
            /// プレイヤーランク
            /// </summary>
            public byte Rank { get; set; }

            /// <summary>
            /// プレイヤーの総ポイント数
            /// </summary>
            public int TotalPoint { get; set; }

            /// <summary>
            /// プレイヤーの総プレイ回数
            /// </summary>
            public int TotalGameCount { get; set; }

            /// <summary>
            /// プレイヤーの総勝利回数
            /// </summary>
            public int TotalWinCount { get; set; }

            /// <summary>
            /// プレイヤーの連続勝利回数
            /// </summary>
            public int ConsecutiveWinCount { get; set; }

            /// <summary>
            /// バイブレーション可能かどうか
            /// </summary>
            public bool IsVibration { get; set; }

            /// <summary>
            /// プレイヤー保有メダル数
            /// </summary>
            public int[] Medal { get; set; }

            /// <summary>
            /// プレイヤーが選択している声の種類
            /// </summary>
            public int VoiceType { get; set; }

            /// <summary>
            /// プレイヤーが選択しているハンドモーションの種類
            /// </summary>
            public int HandMotionType { get; set; }

            /// <summary>
            /// プレイヤーが選択しているシェイクモーションの種類
            /// </summary>
            public int ShakeMotionType { get; set; }

            /// <summary>
            /// プレイヤーが選択している両手の大きさの種類
            /// </summary>
            public int HandSizeType { get; set; }

            /// <summary>
            /// 特殊落下エフェクトがONかどうか
            /// </summary>
            public bool IsSpecialFallEffect { get; set; }

            /// <summary>
            /// 特殊背景カラー表示がONかどうか
            /// </summary>
            public bool IsSpecialBackGround { get; set; }

            /// <summary>
            /// アメニティーが有効かどうか
            /// </summary>
            public bool[] IsEnableAmenity { get; set; }

            /// <summary>
            /// プレイヤーが最下位になったときのベンジャミニのムービー
            /// </summary>
            public bool IsLoserDog { get; set; }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public StoreData()
            {
                // The parameterless form only sizes the two arrays to 15; the loaders fill them.
                Medal = new int[StorageManager.maxMedalNumber];
                IsEnableAmenity = new bool[StorageManager.maxMedalNumber];
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="version">バージョン情報</param>
            public StoreData(byte version, byte rank, int totalPoint, int totalGameCount, int totalWinCount, int consecutiveWinCount,
                             bool isVibration, int[] medal, int voiceType, int handMotionType, int shakeMotionType, int handSizeType,
                             bool isSpecialFallEffect, bool isSpecialBackGround, bool[] isEnableAmenity, bool isLoserDog)
            {
                // Version is taken as given; Save passes 100.
                Version = version;
                Rank = rank;
                TotalPoint = totalPoint;
                TotalGameCount = totalGameCount;
                TotalWinCount = totalWinCount;
                ConsecutiveWinCount = consecutiveWinCount;
                IsVibration = isVibration;
                // Medal and IsEnableAmenity are fresh arrays, so later changes to the caller's
                // arrays do not affect the stored record.
                Medal = new int[StorageManager.maxMedalNumber];
                for (int medalCount = 0; medalCount < StorageManager.maxMedalNumber; medalCount++)
                {
                    Medal[medalCount] = medal[medalCount];
                }
                VoiceType = voiceType;
                HandMotionType = handMotionType;
                ShakeMotionType = shakeMotionType;
                HandSizeType = handSizeType;
                IsSpecialFallEffect = isSpecialFallEffect;
                IsSpecialBackGround = isSpecialBackGround;
                IsEnableAmenity = new bool[StorageManager.maxMedalNumber];

                for (int amenity = 0; amenity < StorageManager.maxMedalNumber; amenity++)
                {
                    IsEnableAmenity[amenity] = isEnableAmenity[amenity];
                }

                IsLoserDog = isLoserDog;

            }
        }



    }
}
