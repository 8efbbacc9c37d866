/*
 * Writes the SQL Server connection strings that SQL_Module's ConnOpen methods read. The main one
 * has a fixed database, while the image and recording ones take their database name from ser; each
 * uses a 5-second connect timeout.
 */
using System.Data.SqlClient;
using UnityEngine;
using Text = UnityEngine.UI.Text;

public class SQL_CommString : MonoBehaviour
{
    #region  連線
    //----------------------------------- 連線設定-------------------------------
    //-----------------           SQL各種函數             ---------------------
    public static void SQL_連線字串_正式_SQL()
    {
        SQL_Module.ConString = "server=203.0.113.10,4567;database=小農日記;uid=YOUR_DB_USER;pwd=YOUR_DB_PASSWORD;Connect Timeout=5";
    }
    public static void SQL_連線字串_圖片_SQL(string ser)
    {
        // ser is put into the string as given, and this must run before ConnOpen_SQL圖 reads
        // ConString圖.
        SQL_Module.ConString圖 = "server=203.0.113.10,4567;database="+ ser + ";uid=YOUR_DB_USER;pwd=YOUR_DB_PASSWORD;Connect Timeout=5";
    }
    public static void SQL_連線字串_錄音_SQL(string ser)
    {
        SQL_Module.ConString音 = "server=203.0.113.10,4567;database=" + ser + ";uid=YOUR_DB_USER;pwd=YOUR_DB_PASSWORD;Connect Timeout=5";
    }
    //-------------------------------------------------------
    #endregion
}
