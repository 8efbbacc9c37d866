/*
 * Holds app-wide static state in Main.Global and a few static helpers: a year-distance calculator
 * over a 60-name cycle table, a scene switch by build index, and a timestamped screenshot. Static
 * fields are not tied to a scene, so values set in Global stay readable after change_Secen loads
 * another scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class Main : MonoBehaviour
{
    public static class Global
    {
        //項目宣告: 名稱/資料型態
        public static string 使用者UID, 使用者暱稱, 使用者ID, 使用者GT, 使用者GA;
        public static bool 螢幕方向, 鏡頭啟動, 回貼;
        public static int camfps;
        public static float rate, rate_, 登入條件;
        public static string PA, PB, PC, PD, PE, PF, PG, PH, PI, PJ, PK, PA1, PA2, PA3, PA4, PA5, PA6, PA7, PA8, PA9, PA10;//個人資料
        public static string[] 系統語言資料;
        public static Dictionary<string, string> 系統語言字典 = new Dictionary<string, string>();
        public static string[,] PHP=new string[5,2];

        // 天干地支對照表，使用靜態只讀的字典
        private static readonly Dictionary<string, int> AgeMap = new Dictionary<string, int>
        {
            { "甲子", 1 }, { "乙丑", 2 }, { "丙寅", 3 }, { "丁卯", 4 }, { "戊辰", 5 },
            { "己巳", 6 }, { "庚午", 7 }, { "辛未", 8 }, { "壬申", 9 }, { "癸酉", 10 },
            { "甲戌", 11 }, { "乙亥", 12 }, { "丙子", 13 }, { "丁丑", 14 }, { "戊寅", 15 },
            { "己卯", 16 }, { "庚辰", 17 }, { "辛巳", 18 }, { "壬午", 19 }, { "癸未", 20 },
            { "甲申", 21 }, { "乙酉", 22 }, { "丙戌", 23 }, { "丁亥", 24 }, { "戊子", 25 },
            { "己丑", 26 }, { "庚寅", 27 }, { "辛卯", 28 }, { "壬辰", 29 }, { "癸巳", 30 },
            { "甲午", 31 }, { "乙未", 32 }, { "丙申", 33 }, { "丁酉", 34 }, { "戊戌", 35 },
            { "己亥", 36 }, { "庚子", 37 }, { "辛丑", 38 }, { "壬寅", 39 }, { "癸卯", 40 },
            { "甲辰", 41 }, { "乙巳", 42 }, { "丙午", 43 }, { "丁未", 44 }, { "戊申", 45 },
            { "己酉", 46 }, { "庚戌", 47 }, { "辛亥", 48 }, { "壬子", 49 }, { "癸丑", 50 },
            { "甲寅", 51 }, { "乙卯", 52 }, { "丙辰", 53 }, { "丁巳", 54 }, { "戊午", 55 },
            { "己未", 56 }, { "庚申", 57 }, { "辛酉", 58 }, { "壬戌", 59 }, { "癸亥", 60 }
        };

        // 主方法：計算年數
        public static string CalculateAge(string currentYear, string inputYear)
        {
            // Both arguments must be keys of AgeMap, whose 60 names map to positions 1 to 60. Any
            // other string makes the indexer throw KeyNotFoundException, and null throws
            // ArgumentNullException.
            int currentAge = AgeMap[currentYear]; // 當前年數
            int inputAge = AgeMap[inputYear];     // 期望年數

            // 計算年數差距
            int ageDifference = currentAge - inputAge + 1;

            // 如果年數差距為負數或0，則加上60（從天干地支的60年周期）
            if (ageDifference < 1)
            {
                // The +1 counts the input year itself, so equal names give 1, and the wrap keeps
                // the result in 1 to 60. For positions 41 and 42 the difference is 0, which
                // becomes 60.
                ageDifference += 60;
            }

            // 判斷是否需要顯示兩種年齡
            if (ageDifference <= 40) //40歲以下會同時顯示多一個六十年週期的年齡
            {
                // For positions 41 and 2 the difference is 40, so the text is " 40歲 100歲". From 41
                // up only one number is returned, and every result starts with a space.
                int alternativeAge = ageDifference + 60;
                return $" {ageDifference}歲 {alternativeAge}歲";
            }
            else
            {
                return $" {ageDifference}歲";
            }
        }
    }
    void Start()
    {
    }
    public static void change_Secen(int _screenNum) //(場景名稱) --- 用於切換場景
    {
        // The int overload loads by build index and replaces the current scene.
        SceneManager.LoadScene(_screenNum);
    }
    public static void 截圖() // 擷取螢幕畫面並存檔
    {
        // The file name has one-second resolution, so two captures in the same second write to the
        // same path.
        ScreenCapture.CaptureScreenshot($"{Application.persistentDataPath}/screenshot_{System.DateTime.Now.ToString("yyyyMMdd_HHmmss")}.png");
    }
}
