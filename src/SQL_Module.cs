/*
 * Shares one static connection, command, reader and adapter among all callers. A caller opens conn
 * against one of three connection strings, writes its statement into SQL1, then runs it through a
 * CmdSet method that leaves results in dr or builds an adapter in da. Each ConnOpen method
 * replaces conn, so opening the image or recording database ends the main connection, and only one
 * reader is in play at a time.
 */
using System.Data.SqlClient;
using UnityEngine;
using Text = UnityEngine.UI.Text;
using System.Data;

public class SQL_Module : MonoBehaviour
{
    //----------------------------------- 事前準備-------------------------------
    public static SqlConnection conn ;
    public static SqlCommand cmd ;
    public static SqlDataReader dr;
    public static SqlDataAdapter da;
    public static string ConString;
    public static string ConString圖;
    public static string ConString音;
    public static string SQL1;
    public static bool T_SQL;
    //-----------------           SQL各種函數             ---------------------
    public static void TestSQL(string TestConString)
    {
        // Opens a separate connection only to set T_SQL. Only SqlException is caught, so a
        // malformed connection string throws from the constructor instead.
        using (SqlConnection testConnection = new SqlConnection(TestConString))
        {
            try
            {
                testConnection.Open();
                Debug.Log("SQL Connection Successful");
                T_SQL = true;
            }
            catch (SqlException ex)
            {
                Debug.LogError("SQL Connection Error: " + ex.Message);
                T_SQL = false;
            }
            finally
            {
                testConnection.Close();
            }
        }
    }
    public static void ConnOpen_SQL() 
    {
        try
        {
            // On the first call conn is null, so Close throws and the catch creates the
            // connection. Otherwise, after Close the state is Closed and a fresh connection
            // replaces the old one, so any reader left in dr can no longer be read.
            conn.Close();
            if (conn.State == System.Data.ConnectionState.Closed)
            {
                conn = new SqlConnection(ConString);
                conn.Open();
            }
        }
        catch
        {
            conn = new SqlConnection(ConString);
            conn.Open();
        }
    }
    public static void ConnOpen_SQL圖()
    {
        try
        {
            conn.Close();
            if (conn.State == System.Data.ConnectionState.Closed)
            {
                conn = new SqlConnection(ConString圖);
                conn.Open();
            }
        }
        catch
        {
            conn = new SqlConnection(ConString圖);
            conn.Open();
        }
    }
    public static void ConnOpen_SQL音()
    {
        try
        {
            conn.Close();
            if (conn.State == System.Data.ConnectionState.Closed)
            {
                conn = new SqlConnection(ConString音);
                conn.Open();
            }
        }
        catch
        {
            conn = new SqlConnection(ConString音);
            conn.Open();
        }
    }
    public static void CmdSet_For_DGV(string conString )
    {
        try
        {
         
            // The adapter makes its own connection from conString when filled rather than using
            // conn. An exception here is swallowed, and da keeps its previous value.
            da = new SqlDataAdapter(SQL1, conString);
        }
        catch
        {
        }
    }//SQL語法，結果以表格顯示
    public static void CmdSet_For_DGV(string conString, params SqlParameter[] 參數)
    {
        try
        {
            da = new SqlDataAdapter(SQL1, conString);
            da.SelectCommand.Parameters.AddRange(參數);
        }
        catch
        {
        }
    }//SQL語法(帶參數)，結果以表格顯示
    public static void CmdSet_For_dr()
    {
        try
        {
            cmd = conn.CreateCommand();
            cmd.CommandText = SQL1;
            cmd.Connection = conn;
            // ExecuteReader also runs inserts, updates and deletes. The open reader left in dr
            // must be read or closed before another command runs on the same conn.
            dr = cmd.ExecuteReader();
        }
        catch
        {
            throw;
        }
    }//SQL語法，不顯示結果，需讀取 
    public static void CmdSet_For_dr(params SqlParameter[] 參數)
    {
        try
        {
            cmd = conn.CreateCommand();
            cmd.CommandText = SQL1;
            cmd.Connection = conn;
            // The parameter names must match the placeholders in SQL1.
            cmd.Parameters.AddRange(參數);
            dr = cmd.ExecuteReader();
        }
        catch
        {
            throw;
        }
    }//SQL語法(帶參數)，不顯示結果，需讀取 
    public static void CmdSet_For_pic(string 流水, byte[] 檔案,string 單號)
    {
        try
        {
            cmd = conn.CreateCommand();
            cmd.CommandText = SQL1;
            cmd.Connection = conn;
            // These fixed names must appear in SQL1. AddWithValue takes each type from its value,
            // so the byte[] is sent as binary.
            cmd.Parameters.AddWithValue("@流水號", 流水);
            cmd.Parameters.AddWithValue("@binary_file", 檔案);    //接收byte[]值打SQL
            cmd.Parameters.AddWithValue("@單號", 單號);
            dr = cmd.ExecuteReader();
        }
        catch
        {
            throw;
        }
    }//SQL語法，不顯示結果，需讀取 
    public static void CmdSet_For_post(string 內容)
    {
        try
        {
            cmd = conn.CreateCommand();
            cmd.CommandText = SQL1;
            cmd.Connection = conn;
            // SQL1 must contain an @內容 placeholder.
            cmd.Parameters.AddWithValue("@內容", 內容);
            dr = cmd.ExecuteReader();
        }
        catch
        {
            throw;
        }
    }//SQL語法，不顯示結果，需讀取 
}
