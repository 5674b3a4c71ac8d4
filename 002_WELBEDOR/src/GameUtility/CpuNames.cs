/*
 * Supplies display names for computer players from two fixed lists. A 53-entry list is used when
 * the language code is exactly "ja", and a 37-entry list is used for every other language.
 * RandomGetName picks uniformly from whichever list is active. GetName returns the entry at a
 * given index and clamps any index past the end to the last entry. Both methods only read the
 * static arrays, and they ask LocalizeManager for the language on every call, so a language change
 * takes effect on the next lookup.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WELBEDOR.GameUtility
{
    class CpuNames
    {
        /// <summary>
        /// CPUの人の名前を格納している配列
        /// </summary>
        public static string[] Names ={
                                        "Shimadzu",
                                        "Ohtomo",
                                        "Ryuzoji",
                                        "Kuroda",
                                        "Chosokabe",
                                        "Mouri",
                                        "Amago",
                                        "Miyoshi",
                                        "Ashikaga",
                                        "Rockak",
                                        "Saito",
                                        "Asakura",
                                        "Asai",
                                        "Matsudaira",
                                        "Oda",
                                        "Imagawa",
                                        "Takeda",
                                        "Nagao",
                                        "Suwa",
                                        "Hojo",
                                        "Uesugi",
                                        "Sakura",
                                        "Utsunomiya",
                                        "Soma",
                                        "Date",
                                        "Mogami",
                                        "Nanbu",
                                        "Maeda",
                                        "Naoe",
                                        "Hashiba",
                                        "Shibata",
                                        "Honda",
                                        "Yamamoto",
                                        "Kakizaki",
                                        "Ishida",
                                        "Kato",
                                        "Sanada",
                                        "Takenaka",
                                        "Yamauchi",
                                        "Kobayakawa",
                                        "Fukushima",
                                        "Akechi",
                                        "Anekoji",
                                        "Ukita",
                                        "Katagiri",
                                        "Kusunoki",
                                        "Kousaka",
                                        "Takigawa",
                                        "Niwa",
                                        "Hosokawa",
                                        "Matsunaga",
                                        "Yagyu",
                                        "Yamana"
            };

        /// <summary>
        /// Used for every language other than Japanese, and it is shorter than Names, so an index
        /// that is valid for Names may lie past the end of this list and be clamped by GetName.
        /// </summary>
        public static string[] Names_en ={
                                        "Napoleon",
                                        "Hammurabi",
                                        "Alexander",
                                        "Ashoka",
                                        "QinShiHuang",
                                        "Hannibal",
                                        "Caesar",
                                        "Cleopatra",
                                        "Augustus",
                                        "Cao Cao",
                                        "Zhuge Liang",
                                        "Arthur",
                                        "Emperor Yang",
                                        "Karl Martell",
                                        "Harun al-Rashid",
                                        "Charlemagne",
                                        "YeluAbaoji",
                                        "Saladin",
                                        "John",
                                        "Genghis Khan",
                                        "Kublai Khan",
                                        "Wilhelm Tell",
                                        "Robin Hood",
                                        "Henrique",
                                        "Dracula",
                                        "Isabella",
                                        "da Vinci",
                                        "Magellan",
                                        "Pizarro",
                                        "Cortes",
                                        "Akbar",
                                        "Nurhaci",
                                        "Abbas",
                                        "Lewis",
                                        "Friedrich",
                                        "Yekaterina",
                                        "Kamehameha"
            };

        /// <summary>
        /// CPUの人の名前をランダムで取得する
        /// </summary>
        /// <returns>string CPUの人の名前</returns>
        public static string RandomGetName()
        {
            Random rand = new  Random();
            string getName = String.Empty;

            // Only the exact two-letter code "ja" selects the Japanese list; any other result
            // falls through to the English list.
            if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
            {
                // Next(n) returns 0 to n−1, so the index always lies inside the chosen array,
                // whatever its length.
                getName = Names[rand.Next(Names.Length)];
            }
            else
            {
                getName = Names_en[rand.Next(Names_en.Length)];
            }

            return getName;
        }

        /// <summary>
        /// Index-based lookup for callers that draw their own index. For example, outside Japanese,
        /// GetName(40) finds 40 ≥ 37, clamps to 36 and returns the final English entry, while
        /// GetName(5) returns the sixth entry of whichever list is active.
        /// </summary>
        public static string GetName(int number)
        {
            if (LocalizeManager.GetTwoLetterISOLanguageName() == "ja")
            {
                // Every index at or above 53 returns the last Japanese name.
                if (number >= Names.Length)
                {
                    number = Names.Length - 1;
                }

                return Names[number];
            }
            else
            {
                // Every index from 37 upward collapses onto the last English name, so an index
                // range sized from the Japanese list maps its top 16 values onto that one entry.
                if (number >= Names_en.Length)
                {
                    number = Names_en.Length - 1;
                }

                return Names_en[number];
            }
        }
    }
}
