// Stand-in for the Lunar calendar library (namespace Lunar): lunar date from ChineseLunisolarCalendar, day stem-branch
// from a fixed epoch, solar terms and pentads from a low-precision sun longitude formula, 宜/忌 from 建除十二神.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Lunar
{
    public class JieQi
    {
        readonly string name;
        internal JieQi(string name) { this.name = name; }
        public override string ToString() => name;
    }

    public class Lunar
    {
        const string Gan = "甲乙丙丁戊己庚辛壬癸", Zhi = "子丑寅卯辰巳午未申酉戌亥", Xiao = "鼠牛虎兔龍蛇馬羊猴雞狗豬";
        const string Num = "一二三四五六七八九十", MonthNames = "正二三四五六七八九十冬臘";
        static readonly string[] Terms = "立春 雨水 驚蟄 春分 清明 穀雨 立夏 小滿 芒種 夏至 小暑 大暑 立秋 處暑 白露 秋分 寒露 霜降 立冬 小雪 大雪 冬至 小寒 大寒".Split(' ');
        static readonly string[] Pentads = ("東風解凍 蟄蟲始振 魚陟負冰 獺祭魚 候雁北 草木萌動 桃始華 倉庚鳴 鷹化為鳩 玄鳥至 雷乃發聲 始電 " +
            "桐始華 田鼠化為鴽 虹始見 萍始生 鳴鳩拂其羽 戴勝降于桑 螻蟈鳴 蚯蚓出 王瓜生 苦菜秀 靡草死 麥秋至 " +
            "螳螂生 鵙始鳴 反舌無聲 鹿角解 蜩始鳴 半夏生 溫風至 蟋蟀居壁 鷹始摯 腐草為螢 土潤溽暑 大雨時行 " +
            "涼風至 白露降 寒蟬鳴 鷹乃祭鳥 天地始肅 禾乃登 鴻雁來 玄鳥歸 群鳥養羞 雷始收聲 蟄蟲坯戶 水始涸 " +
            "鴻雁來賓 雀入大水為蛤 菊有黃華 豺乃祭獸 草木黃落 蟄蟲咸俯 水始冰 地始凍 雉入大水為蜃 虹藏不見 天氣上升地氣下降 閉塞而成冬 " +
            "鶡鴠不鳴 虎始交 荔挺出 蚯蚓結 麋角解 水泉動 雁北鄉 鵲始巢 雉始雊 雞始乳 征鳥厲疾 水澤腹堅").Split(' ');
        // 建 除 滿 平 定 執 破 危 成 收 開 閉: "宜 items/忌 items"
        static readonly string[] Officers = ("出行 上任 會友 求財/動土 開倉 嫁娶|祭祀 祈福 求醫 掃舍 除服/嫁娶 遠行|" +
            "祭祀 祈福 開市 交易 納財/栽種 上任 動土|修飾垣牆 平治道塗 塗泥/祈福 嫁娶 開市 栽種|" +
            "祭祀 嫁娶 納畜 立券 交易/訴訟 出行 求醫|捕捉 祭祀 栽種 納財/開市 移徙 出行|" +
            "求醫 治病 破屋壞垣/嫁娶 開市 出行 動土|祭祀 祈福 安床/登高 行船 出行|" +
            "嫁娶 開市 入學 上任 移徙/訴訟 安葬|納財 收穫 捕捉 納畜/出行 安葬 開市|" +
            "開市 祭祀 嫁娶 入學 出行/安葬 動土|築堤 補垣 安葬/開市 出行 上任").Split('|');
        static readonly ChineseLunisolarCalendar Cal = new ChineseLunisolarCalendar();

        readonly DateTime time;
        readonly int stem, branch;

        public string YearInGanZhi { get; }
        public string MonthInChinese { get; }
        public string DayInChinese { get; }
        public string DayChongGan => Gan[(stem + 4) % 10].ToString();
        public string DayChong => Zhi[(branch + 6) % 12].ToString();
        public string DayChongShengXiao => Xiao[(branch + 6) % 12].ToString();
        public string DaySha => "南東北西"[branch % 4].ToString();
        public string WuHou { get; }
        public string Hou { get; }
        public List<string> DayYi { get; }
        public List<string> DayJi { get; }

        Lunar(DateTime t)
        {
            time = t;
            int y = Cal.GetYear(t), m = Cal.GetMonth(t), d = Cal.GetDayOfMonth(t), leap = Cal.GetLeapMonth(y);
            int s = Cal.GetSexagenaryYear(t);
            YearInGanZhi = $"{Gan[Cal.GetCelestialStem(s) - 1]}{Zhi[Cal.GetTerrestrialBranch(s) - 1]}";
            MonthInChinese = (m == leap ? "閏" : "") + MonthNames[(leap > 0 && m >= leap ? m - 1 : m) - 1];
            DayInChinese = d % 10 == 0 ? (d == 10 ? "初十" : Num[d / 10 - 1] + "十") : "初十廿"[d / 10] + Num[d % 10 - 1].ToString();

            // 2000-01-01 is 戊午, index 54 of the sixty
            int g = (int)(((t.Date - new DateTime(2000, 1, 1)).Days % 60 + 60 + 54) % 60);
            stem = g % 10; branch = g % 12;

            double lon = SunLongitude(DayEnd());
            int p = ((int)(lon / 5) + 9) % 72;
            WuHou = Pentads[p];
            Hou = $"{Terms[p / 3]} {"初二三"[p % 3]}候";
            int monthBranch = ((int)(((lon - 315 + 360) % 360) / 30) + 2) % 12;
            // 宜 and 忌 here depend only on the 建除 officer, which is the day branch minus the month
            // branch taken from the sun's longitude, so each day gets one of twelve fixed pairs.
            // The Lunar library takes them from fuller tables whose lists vary more from day to
            // day.
            string[] o = Officers[((branch - monthBranch) % 12 + 12) % 12].Split('/');
            DayYi = new List<string>(o[0].Split(' '));
            DayJi = new List<string>(o[1].Split(' '));
        }

        public static Lunar FromDate(DateTime date) => new Lunar(date);

        public JieQi GetPrevJieQi(bool wholeDay)
        {
            double lon = SunLongitude(wholeDay ? DayEnd() : time);
            return new JieQi(Terms[((int)(lon / 15) + 3) % 24]);
        }

        DateTime DayEnd() => time.Date.AddDays(1);

        // Apparent ecliptic longitude of the sun (degrees) at a UTC+8 wall time; Meeus low-accuracy method.
        static double SunLongitude(DateTime local)
        {
            double jd = 2451545.0 + (local.AddHours(-8) - new DateTime(2000, 1, 1, 12, 0, 0)).TotalDays + 69.0 / 86400;
            double T = (jd - 2451545.0) / 36525, r = Math.PI / 180;
            double L0 = 280.46646 + 36000.76983 * T + 0.0003032 * T * T;
            double M = (357.52911 + 35999.05029 * T - 0.0001537 * T * T) * r;
            double C = (1.914602 - 0.004817 * T - 0.000014 * T * T) * Math.Sin(M) + (0.019993 - 0.000101 * T) * Math.Sin(2 * M) + 0.000289 * Math.Sin(3 * M);
            double om = (125.04 - 1934.136 * T) * r;
            double lon = (L0 + C - 0.00569 - 0.00478 * Math.Sin(om)) % 360;
            return lon < 0 ? lon + 360 : lon;
        }
    }
}
