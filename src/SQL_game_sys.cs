/*
 * Wraps each user, post, image and recording operation as a fixed parameterized statement run
 * through SQL_Module. Every method opens the matching shared connection, sets SQL_Module.SQL1 and
 * calls a CmdSet method. Results come back only through SQL_Module.dr, or through SQL_Module.da
 * for the post, image and web lists, which the caller must read. Posts sit in the main database
 * and images and recordings in separate ones, matched by 控制表單號, so each database is cleared by its
 * own delete call.
 */
using System.Data.SqlClient;
using UnityEngine;
using Text = UnityEngine.UI.Text;

public class SQL_game_sys : MonoBehaviour
{
    private static SqlParameter 參數(string 名稱, string 值)
    {
        // Null becomes an empty string, so every placeholder is sent with a value instead of
        // failing as unsupplied.
        return new SqlParameter(名稱, 值 ?? string.Empty);
    }

    //使用者
    public static void SQL_使用者_新增(string UID, string 建立日期, string 暱稱, string ID, string AP, string APE, string PW, string GG)
    {
        SQL_Module.ConnOpen_SQL();
        // 電話 and 地址 start as empty strings rather than parameters.
        SQL_Module.SQL1 = "INSERT INTO 使用者資料表(使用者UID,建立日期,暱稱,驗證碼,APPLE登入,APPLE信箱,重設密碼,GOOGLE登入,電話,地址) VALUES (@UID,@建立日期,@暱稱,@ID,@AP,@APE,@PW,@GG,N'',N'')";
        SQL_Module.CmdSet_For_dr(參數("@UID", UID), 參數("@建立日期", 建立日期), 參數("@暱稱", 暱稱), 參數("@ID", ID), 參數("@AP", AP), 參數("@APE", APE), 參數("@PW", PW), 參數("@GG", GG));
    }
    public static void SQL_使用者_查詢暱稱(string UID)
    {
        SQL_Module.ConnOpen_SQL();
        // LIKE with no wildcard in UID matches as equality, while a % or _ inside UID would widen
        // the match.
        SQL_Module.SQL1 = "SELECT 使用者UID,暱稱,驗證碼,APPLE登入,APPLE信箱,重設密碼,GOOGLE登入,電話,地址 FROM 使用者資料表 WHERE(使用者UID LIKE @UID )";
        SQL_Module.CmdSet_For_dr(參數("@UID", UID));

    }
    public static void SQL_使用者_修改暱稱(string UID, string 暱稱, string 電話, string 地址)
    {
        SQL_Module.ConnOpen_SQL();
        SQL_Module.SQL1 = "UPDATE 使用者資料表 SET 暱稱=@暱稱,電話=@電話,地址=@地址 WHERE(使用者UID LIKE @UID )";
        SQL_Module.CmdSet_For_dr(參數("@暱稱", 暱稱), 參數("@電話", 電話), 參數("@地址", 地址), 參數("@UID", UID));
    }
    public static void SQL_使用者_重複搜尋(string 密碼)
    {
        SQL_Module.ConnOpen_SQL();
        SQL_Module.SQL1 = "SELECT * FROM 使用者資料表 WHERE(驗證碼 = @密碼 )";
        SQL_Module.CmdSet_For_dr(參數("@密碼", 密碼));
    }
    public static void SQL_使用者_刪除(string UID)
    {
        SQL_Module.ConnOpen_SQL();
        SQL_Module.SQL1 = "DELETE FROM 使用者資料表 WHERE(使用者UID LIKE @UID )";
        SQL_Module.CmdSet_For_dr(參數("@UID", UID));
    }
    public static void SQL_查詢貼文流水號(string 日期)
    {
        SQL_Module.ConnOpen_SQL();
        // TOP (1) with descending order returns the greatest 控制表單號 that contains 日期, or no row if
        // none does.
        SQL_Module.SQL1 = "SELECT TOP (1) 控制表單號  FROM  貼文控制表 WHERE 控制表單號 LIKE N'%' + @日期 + N'%' ORDER BY 控制表單號 DESC";
        SQL_Module.CmdSet_For_dr(參數("@日期", 日期));
    }
    public static void SQL_查詢圖片流水號()
    {
        // Reads ConString圖, so SQL_連線字串_圖片_SQL must have set it first.
        SQL_Module.ConnOpen_SQL圖();
        SQL_Module.SQL1 = "SELECT TOP (1) 圖片流水號  FROM  圖片資料庫  ORDER BY 圖片流水號 DESC";
        SQL_Module.CmdSet_For_dr();
    }
    public static void SQL_查詢錄音流水號()
    {
        SQL_Module.ConnOpen_SQL音();
        SQL_Module.SQL1 = "SELECT TOP (1) 錄音流水號  FROM  錄音資料庫  ORDER BY 錄音流水號 DESC";
        SQL_Module.CmdSet_For_dr();
    }
    public static void SQL_新增錄音(string 流水, byte[] 檔案, string 單號)
    {
        SQL_Module.ConnOpen_SQL音();
        // These placeholder names are the ones CmdSet_For_pic fills.
        SQL_Module.SQL1 = "INSERT INTO 錄音資料庫 (錄音流水號, 錄音檔,控制表單號) VALUES (@流水號, @binary_file, @單號)";
        SQL_Module.CmdSet_For_pic(流水, 檔案, 單號);
    }
    public static void SQL_新增圖片(string 流水, byte[] 檔案, string 單號)
    {
        SQL_Module.ConnOpen_SQL圖();
        SQL_Module.SQL1 = "INSERT INTO 圖片資料庫 (圖片流水號, 圖片,控制表單號) VALUES (@流水號, @binary_file, @單號)";
        SQL_Module.CmdSet_For_pic(流水, 檔案, 單號);
    }
    public static void SQL_新增貼文(string 單號, string 時間, string 內容, string 圖1, string 圖2, string 圖3, string 圖4, string 圖5, string 錄, string 地點1, string 地點2, string UID,string 圖伺服, string 音伺服)
    {
        SQL_Module.ConnOpen_SQL();
        // The values of 圖伺服 and 音伺服 go into the 圖片資料庫 and 錄音資料庫 columns of the post row.
        SQL_Module.SQL1 = "INSERT INTO 貼文控制表  (控制表單號, 時間,內容,圖片流水號1,圖片流水號2,圖片流水號3,圖片流水號4,圖片流水號5,錄音流水號,地點1,地點2,UID,圖片資料庫,錄音資料庫) VALUES (@單號, @時間,@內容,@圖1,@圖2,@圖3,@圖4,@圖5,@錄,@地點1,@地點2,@UID,@圖伺服,@音伺服)";
        SQL_Module.CmdSet_For_dr(參數("@單號", 單號), 參數("@時間", 時間), 參數("@內容", 內容), 參數("@圖1", 圖1), 參數("@圖2", 圖2), 參數("@圖3", 圖3), 參數("@圖4", 圖4), 參數("@圖5", 圖5), 參數("@錄", 錄), 參數("@地點1", 地點1), 參數("@地點2", 地點2), 參數("@UID", UID), 參數("@圖伺服", 圖伺服), 參數("@音伺服", 音伺服));
    }
    public static void SQL_使用者_查詢貼文(string UID)
    {
        SQL_Module.ConnOpen_SQL();
        SQL_Module.SQL1 = "SELECT 控制表單號, 時間, 內容, 圖片流水號1, 圖片流水號2, 圖片流水號3, 圖片流水號4, 圖片流水號5, 錄音流水號, 地點1, 地點2, UID,圖片資料庫,錄音資料庫 FROM   貼文控制表 WHERE ( UID LIKE @UID) ORDER BY  控制表單號 DESC";
        // The adapter reads with ConString directly, so rows come from SQL_Module.da after a Fill,
        // newest 控制表單號 first.
        SQL_Module.CmdSet_For_DGV(SQL_Module.ConString, 參數("@UID", UID));
    }
    public static void SQL_讀取圖片(string 單號)
    {
        SQL_Module.ConnOpen_SQL圖();
        SQL_Module.SQL1 = "SELECT  圖片流水號, 圖片, 控制表單號  FROM  圖片資料庫  WHERE  (控制表單號 LIKE @單號)";
        SQL_Module.CmdSet_For_DGV(SQL_Module.ConString圖, 參數("@單號", 單號));
    }
    public static void SQL_讀取錄音(string 單號)
    {
        SQL_Module.ConnOpen_SQL音();
        SQL_Module.SQL1 = "SELECT  錄音流水號, 錄音檔, 控制表單號  FROM  錄音資料庫  WHERE  (控制表單號 LIKE @單號)";
        // Recordings come back through SQL_Module.dr, while images above go through SQL_Module.da.
        SQL_Module.CmdSet_For_dr(參數("@單號", 單號));
    }

    public static void SQL_使用者_刪除貼文(string 單號)
    {
        SQL_Module.ConnOpen_SQL();
        // Removes only the main table row; its images and recordings need SQL_使用者_刪除圖片 and
        // SQL_使用者_刪除錄音.
        SQL_Module.SQL1 = "DELETE FROM 貼文控制表 WHERE ( 控制表單號 LIKE @單號) ";
        SQL_Module.CmdSet_For_dr(參數("@單號", 單號));
    }
    public static void SQL_使用者_刪除圖片(string 單號)
    {
        SQL_Module.ConnOpen_SQL圖();
        SQL_Module.SQL1 = "DELETE FROM 圖片資料庫 WHERE ( 控制表單號 LIKE @單號) ";
        SQL_Module.CmdSet_For_dr(參數("@單號", 單號));
    }
    public static void SQL_使用者_刪除錄音(string 單號)
    {
        SQL_Module.ConnOpen_SQL音();
        SQL_Module.SQL1 = "DELETE FROM 錄音資料庫 WHERE ( 控制表單號 LIKE @單號) ";
        SQL_Module.CmdSet_For_dr(參數("@單號", 單號));
    }
    public static void SQL_使用者_刪除所有貼文(string UID)
    {
        SQL_Module.ConnOpen_SQL();
        // Removes every post row for UID but no image or recording rows.
        SQL_Module.SQL1 = "DELETE FROM 貼文控制表 WHERE ( UID LIKE @UID) ";
        SQL_Module.CmdSet_For_dr(參數("@UID", UID));
    }
    //其他
    public static void SQL_使用者_是否APPLE登入(string 驗證碼)
    {
        SQL_Module.ConnOpen_SQL();
        SQL_Module.SQL1 = "SELECT APPLE登入,APPLE信箱 FROM 使用者資料表  WHERE ( 驗證碼 = @驗證碼) ";
        SQL_Module.CmdSet_For_dr(參數("@驗證碼", 驗證碼));
    }
    public static void SQL_使用者重設密碼(string UID)
    {
        SQL_Module.ConnOpen_SQL();
        SQL_Module.SQL1 = "SELECT 重設密碼 FROM 使用者資料表  WHERE ( 使用者UID LIKE @UID) ";
        SQL_Module.CmdSet_For_dr(參數("@UID", UID));
    }
    public static void SQL_使用者重設密碼完畢(string UID)
    {
        SQL_Module.ConnOpen_SQL();
        // Sets 重設密碼 to N'1' for the matching rows.
        SQL_Module.SQL1 = "UPDATE  使用者資料表 SET 重設密碼=N'1' WHERE ( 使用者UID LIKE @UID) ";
        SQL_Module.CmdSet_For_dr(參數("@UID", UID));
    }
    public static void SQL_讀取資料庫名稱(string 區)
    {
        SQL_Module.ConnOpen_SQL();
        // Returns the first name in ascending order among rows with 資料庫鎖定 = 0 whose 資料庫名稱 contains
        // 區.
        SQL_Module.SQL1 = "SELECT  TOP (1) 資料庫名稱  FROM  資料庫控制表  WHERE  (資料庫鎖定 = 0)  AND (資料庫名稱 LIKE '%' + @區 + '%') ORDER BY  資料庫名稱 ";
        SQL_Module.CmdSet_For_dr(參數("@區", 區));
    }
    public static void SQL_網頁讀取()
    {
        SQL_Module.ConnOpen_SQL();
        SQL_Module.SQL1 = "SELECT  名稱, 網址 FROM 網頁讀取 ";
        SQL_Module.CmdSet_For_DGV(SQL_Module.ConString);
    }
    public static void SQL_版本號()
    {
        SQL_Module.ConnOpen_SQL();
        SQL_Module.SQL1 = "SELECT  安卓系統版本號, 安卓送審版本號 FROM 版本號管理";
        // The reader covers every row of 版本號管理, since the query has no filter.
        SQL_Module.CmdSet_For_dr();
    }
}
