// Part of the content tool, standing in for the XACT build of the game's audio; not Microsoft's code.
// Writes Content/Sound as SoundManager.cs opens it: WELBEDOR.xgs (the categories it asks for),
// Wave Bank.xwb (blank: no sound is recorded) and Sound Bank.xsb (one cue a line, "NAME" or
// "NAME loop"), read by the stand-in's AudioEngine, WaveBank and SoundBank.
using System.Collections.Generic;
using System.IO;

static class Xact
{
    public static void Write(string contentDir)
    {
        string dir = Path.Combine(contentDir, "Sound");
        Directory.CreateDirectory(dir);
        File.WriteAllLines(Path.Combine(dir, "WELBEDOR.xgs"), new[] { "Music", "Se", "GameVoice", "SystemVoice" });
        File.WriteAllBytes(Path.Combine(dir, "Wave Bank.xwb"), new byte[0]);

        // The names that GameSound.cs builds. The music loops until StopBgm.
        List<string> cues = new List<string> { "bgm_title loop", "bgm_battle loop" };
        cues.AddRange(new[] { "menu_decide", "menu_cancel", "menu_select", "count", "count_OK", "count_NG",
            "game_start", "game_ippon", "game_wazaari", "win_impact", "win_kansei", "lose", "pickout_sel",
            "pickout_end", "result_bonuspoint", "result_medal", "result_getpoint", "result_winicon",
            "result_rankup", "battle_start", "saslogo" });

        // Voices get "_typeN": the calls in each player's voice type, 0 to GameSound.MaxVoiceIndex - 1;
        // the counts have "_en" variants. The rest are only played with Type0.
        string[] calls = { "call_1", "call_2_fast", "call_2_normal", "call_2_late" };
        string[] counts = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight" };
        for (int type = 0; type < 6; type++)
        {
            foreach (string call in calls) cues.Add(call + "_type" + type);
            foreach (string count in counts)
            {
                cues.Add("call_3_" + count + "_type" + type);
                cues.Add("call_3_" + count + "_en_type" + type);
            }
        }
        cues.AddRange(new[] { "voice_ippon_type0", "voice_wazaari_type0", "voice_ready_type0", "voice_ready_en_type0",
            "voice_win_type0", "voice_win_en_type0" });
        File.WriteAllLines(Path.Combine(dir, "Sound Bank.xsb"), cues);
    }
}
