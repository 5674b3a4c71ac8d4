/*
 * Maps the game's sound enums to cue names and forwards play, stop and volume calls to
 * SoundManager. Each enum value is used directly as an index into its name array, so every enum's
 * order must match its array's order. A game voice cue is built from a voice name, an underscore
 * and a type name, with the voice name table picked by the current language on each call. The
 * volume setters clamp to 0–1 before passing the value on.
 */
namespace WELBEDOR.GameUtility
{
    /// <summary>
    /// ゲーム用サウンドクラス
    /// </summary>
    public class GameSound
    {
        /// <summary>音声ファイルのからくるボイスの最大値</summary>
        public const int MaxVoiceIndex = 6;
        
        /// <summary>Bgmタイプ</summary>
        public enum Bgm
        {
            /// <summary>メニュー画面</summary>
            Menu = 0,
            /// <summary>バトル画面</summary>
            Battle
        }

        /// <summary>Seタイプ</summary>
        public enum Se
        {
            /// <summary>決定</summary>
            Decision = 0,
            /// <summary>キャンセル</summary>
            Cancel,
            /// <summary>選択</summary>
            Select,
            /// <summary>数値決定</summary>
            Count,
            /// <summary>成功</summary>
            Success,
            /// <summary>失敗</summary>
            Failure,
            /// <summary>ゲームスタート</summary>
            GameStart,
            /// <summary>一本</summary>
            Ippon,
            /// <summary>技あり</summary>
            Wazaari,
            /// <summary>勝利時の音</summary>
            WinImpact,
            /// <summary>勝利時の歓声</summary>
            WinCheer,
            /// <summary>負け</summary>
            Lose,
            /// <summary>選択ドームワンド</summary>
            PickoutSelect,
            /// <summary>選択終了</summary>
            PickoutEnd,
            /// <summary>ボーナスポイントを出す</summary>
            GetBonusPoint,
            /// <summary>メダルを出す</summary>
            GetMedal,
            /// <summary>ポイントを取得</summary>
            GetPoint,
            /// <summary>勝ち数を取得</summary>
            WinIcon,
            /// <summary>ランクアップ</summary>
            RankUp,
            /// <summary>バトルスタート</summary>
            BattleStart,
            /// <summary>SASのロゴが流れてくる</summary>
            Logo
        }

        /// <summary>ゲーム中ボイスのタイプ</summary>
        public enum GameVoice
        {
            /// <summary>
            /// These values index both GameVoiceName and GameVoiceName_En, so adding or reordering
            /// members needs the same change in both arrays.
            /// </summary>
            call_1 = 0,
            call_2_fast,
            call_2_normal,
            call_2_late,
            call_3_zero,
            call_3_one,
            call_3_two,
            call_3_three,
            call_3_for,
            call_3_five,
            call_3_six,
            call_3_seven,
            call_3_eight,
            ippon,
            wazaari,
            ready,
            win,
            
        }

        /// <summary>ゲーム中ボイスの鳴るタグのタグ</summary>
        public enum GameVoiceType
        {
            /// <summary>
            /// These values index GameVoiceTypeName to form the cue name's suffix.
            /// </summary>
            Type0 = 0,
            Type1,
        }


        /// <summary>
        /// Bgm名の名前配列
        /// </summary>
        static readonly string[] BgmName = { "bgm_title", "bgm_battle" };
        /// <summary>
        /// Se名の名前配列
        /// </summary>
        static readonly string[] SeName = 
        { 
            "menu_decide", "menu_cancel", "menu_select", "count", "count_OK", 
            "count_NG", "game_start", "game_ippon", "game_wazaari", "win_impact",
            "win_kansei", "lose", "pickout_sel", "pickout_end", "result_bonuspoint", 
            "result_medal", "result_getpoint", "result_winicon", "result_rankup", "battle_start",  
            "saslogo" 
        };
        /// <summary>ゲーム中ボイスの名前配列</summary>
        static readonly string[] GameVoiceName = 
        {
            "call_1", "call_2_fast", "call_2_normal", "call_2_late", "call_3_zero",
            "call_3_one", "call_3_two", "call_3_three", "call_3_four", "call_3_five",
            "call_3_six", "call_3_seven", "call_3_eight", "voice_ippon", "voice_wazaari", "voice_ready", "voice_win",

        };
        /// <summary>ゲーム中ボイスの鳴るタグのタグの名前配列</summary>
        static readonly string[] GameVoiceTypeName =
        {
            "type0", "type1", "type2", "type3", "type4",
            "type5", "type6", "type7",
        };

        /// <summary>ゲーム中ボイスの名前配列</summary>
        static readonly string[] GameVoiceName_En = 
        {
            "call_1", "call_2_fast", "call_2_normal", "call_2_late", "call_3_zero_en",
            "call_3_one_en", "call_3_two_en", "call_3_three_en", "call_3_four_en", "call_3_five_en",
            "call_3_six_en", "call_3_seven_en", "call_3_eight_en", "voice_ippon", "voice_wazaari", "voice_ready_en", "voice_win_en",

        };

        /// <summary>
        /// BGM再生処理
        /// </summary>
        /// <param name="bgm"></param>
        public static void PlayBgm(Bgm bgm)
        {
            // The enum value is the array index, so Bgm.Battle (1) plays "bgm_battle".
            SoundManager.Play(BgmName[(int)bgm]);
        }
        /// <summary>
        /// BGM停止処理
        /// </summary>
        /// <param name="bgm"></param>
        public static void StopBgm(Bgm bgm)
        {
            // Stops only the named track, not other BGM or any SE.
            SoundManager.Stop(BgmName[(int)bgm]);
        }

        /// <summary>
        /// SEとBGMを全で止める処理
        /// </summary>
        public static void StopAll()
        {
            SoundManager.StopAll();
        }

        /// <summary>
        /// BGMのボリュームを設定する
        /// </summary>
        /// <param name="volume">ボリューム</param>
        public static void SetBgmVolume(float volume)
        {
            // Out-of-range values are clamped: 1.5 becomes 1.0 and -0.2 becomes 0.0, while 0.4
            // passes unchanged.
            if (volume >= 1.0f)
            {
                volume = 1.0f;
            }
            else if (volume <= 0.0f)
            {
                volume = 0.0f;
            }

            SoundManager.SetBgmVolume(volume);
        }

        /// <summary>
        /// BGMの音量を初期値に戻す
        /// </summary>
        public static void ResetBgmVolume()
        {
            SoundManager.ResetBgmVolume();
        }

        /// <summary>
        /// SE再生処理
        /// </summary>
        /// <param name="se">SEタイプ</param>
        public static void PlaySe(Se se)
        {
            // Indexed like the BGM names, so Se.Success (4) plays "count_OK" and Se.Logo (20)
            // plays "saslogo".
            SoundManager.Play(SeName[(int)se]);
        }

        /// <summary>
        /// SEのボリュームを設定する
        /// </summary>
        /// <param name="volume">ボリューム</param>
        public static void SetSeVolume(float volume)
        {
            // Same 0–1 clamp as SetBgmVolume.
            if (volume >= 1.0f)
            {
                volume = 1.0f;
            }
            else if (volume <= 0.0f)
            {
                volume = 0.0f;
            }

            SoundManager.SetSeVolume(volume);
        }

        /// <summary>
        /// SEの音量を初期値に戻す
        /// </summary>
        public static void ResetSeVolume()
        {
            SoundManager.ResetSeVolume();
        }

        /// <summary>
        /// ゲーム中ボイス再生処理
        /// </summary>
        /// <param name="voice">ボイスの種類</param>
        /// <param name="type">ボイスのタイプ</param>
        public static void PlayGameVoice(GameVoice voice, GameVoiceType type)
        {
            // The language is read on each call, so a change takes effect on the next voice.
            // GameVoice.call_3_two (6) with GameVoiceType.Type1 plays "call_3_two_type1" in
            // Japanese and "call_3_two_en_type1" otherwise.
            if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
            {
                // GameVoice.ippon (13) with Type0 gives "voice_ippon_type0".
                SoundManager.Play(GameVoiceName[(int)voice] + "_" + GameVoiceTypeName[(int)type]);
            }
            else
            {
                SoundManager.Play(GameVoiceName_En[(int)voice] + "_" + GameVoiceTypeName[(int)type]);
            }
        }

        /// <summary>
        /// ゲーム中ボイス停止処理
        /// </summary>
        /// <param name="voice">ボイスの種類</param>
        /// <param name="type">ボイスのタイプ</param>
        public static void StopGameVoice(GameVoice voice, GameVoiceType type)
        {
            // Builds the cue name the same way as PlayGameVoice, so it matches the cue that call
            // plays under the same language.
            if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
            {
                SoundManager.Stop(GameVoiceName[(int)voice] + "_" + GameVoiceTypeName[(int)type]);
            }
            else
            {
                SoundManager.Stop(GameVoiceName_En[(int)voice] + "_" + GameVoiceTypeName[(int)type]);
            }
        }

        /// <summary>
        /// ゲームボイスのボリュームを設定する
        /// </summary>
        /// <param name="volume">ボリューム</param>
        public static void SetGameVoiceVolume(float volume)
        {
            // Clamped to 0–1 like the other volume setters.
            if (volume >= 1.0f)
            {
                volume = 1.0f;
            }
            else if (volume <= 0.0f)
            {
                volume = 0.0f;
            }

            SoundManager.SetGameVoiceVolume(volume);
        }

        /// <summary>
        /// ゲームボイスの音量を初期値に戻す
        /// </summary>
        public static void ResetGameVoiceVolume()
        {
            SoundManager.ResetGameVoiceVolume();
        }
    }

}
