/*
 * Keeps one lazily opened SQLite connection to LocalData.db in the persistent data folder and runs
 * small table, insert, select, update and delete helpers on it. Each public method builds its SQL
 * through Command, which gets the connection from the Connection property and binds values as
 * parameters. Table and column names are put straight into the SQL text; only values are bound.
 * CloseSqlConnection releases the file, and the next call opens it again.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Data.Sqlite;
using UnityEngine;

/// <summary>
/// 本地帐号数据库（SQLite），文件保存在 Application.persistentDataPath 下
/// </summary>
public class DbSqliteAccess
{
    private const string DB_FILE = "LocalData.db";

    private static DbSqliteAccess _instance = null;
    public static DbSqliteAccess getInstance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DbSqliteAccess();
            }
            return _instance;
        }
    }

    private SqliteConnection connection = null;
    private string openedPath = null;

    /// <summary>
    /// 取得数据库连接：未打开或 persistentDataPath 变了就（重新）打开
    /// </summary>
    private SqliteConnection Connection
    {
        get
        {
            string folder = Application.persistentDataPath;
            // If the persistent data folder has changed since the connection was opened, the old
            // connection is closed first so that the block below opens the file in the new folder.
            if (connection != null && openedPath != folder)
            {
                CloseSqlConnection();
            }
            if (connection == null)
            {
                Directory.CreateDirectory(folder);
                string file = Path.Combine(folder, DB_FILE);
                // 不用连接池，关闭后文件即被释放
                SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder { DataSource = file, Pooling = false };
                connection = new SqliteConnection(builder.ToString());
                connection.Open();
                openedPath = folder;
                Debug.Log("打开数据库：" + file);
            }
            return connection;
        }
    }

    /// <summary>
    /// 生成命令：sql 中的每个 ? 依次绑定 values（null 存为 NULL）
    /// </summary>
    private SqliteCommand Command(string sql, params string[] values)
    {
        SqliteCommand cmd = Connection.CreateCommand();
        StringBuilder text = new StringBuilder();
        // quoted flips at every single quote, so a ? inside a string literal such as 'a?b' is kept
        // as text; a doubled quote '' flips twice and leaves the state unchanged.
        bool quoted = false;
        int n = 0;
        foreach (char c in sql)
        {
            if (c == '\'')
            {
                quoted = !quoted;
            }
            if (c == '?' && !quoted)
            {
                // Placeholders are numbered from zero in order of appearance: "INSERT INTO t
                // VALUES (?, ?)" becomes "INSERT INTO t VALUES (@p0, @p1)", and values[0] and
                // values[1] are bound to them below.
                text.Append("@p").Append(n++);
            }
            else
            {
                text.Append(c);
            }
        }
        cmd.CommandText = text.ToString();
        for (int i = 0; i < values.Length; i++)
        {
            cmd.Parameters.AddWithValue("@p" + i, (object)values[i] ?? DBNull.Value);
        }
        return cmd;
    }

    /// <summary>
    /// 建表（已存在则不建）
    /// </summary>
    public void CreateTable(string name, string[] cols, string[] types)
    {
        // cols and types are paired by index, so types needs at least as many entries as cols;
        // cols {uid, name} with types {TEXT, TEXT} gives "uid TEXT, name TEXT".
        string[] defs = new string[cols.Length];
        for (int i = 0; i < cols.Length; i++)
        {
            defs[i] = cols[i] + " " + types[i];
        }
        // IF NOT EXISTS makes repeated calls harmless, but a table that already exists keeps its
        // old columns even when cols differ.
        using (SqliteCommand cmd = Command("CREATE TABLE IF NOT EXISTS " + name + " (" + string.Join(", ", defs) + ");"))
        {
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// 插入一行，sql 用 ? 作占位符
    /// </summary>
    public void InsertInto(string sql, string[] values)
    {
        using (SqliteCommand cmd = Command(sql, values))
        {
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// 删除表中所有行
    /// </summary>
    public void deleteCols(string table)
    {
        using (SqliteCommand cmd = Command("DELETE FROM " + table + ";"))
        {
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// 查询 uid 对应行某一列的值（文本），没有该行或值为 NULL 时返回 null
    /// </summary>
    public string Select(string table, string column, string uid)
    {
        using (SqliteCommand cmd = Command("SELECT " + column + " FROM " + table + " WHERE uid = ? LIMIT 1;", uid))
        {
            // ExecuteScalar gives null when no row matches and DBNull when the column is NULL;
            // both become null here.
            object value = cmd.ExecuteScalar();
            if (value == null || value is DBNull)
            {
                return null;
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// 把表中所有行的某一列设为 value
    /// </summary>
    public void Update(string table, string value, string column)
    {
        using (SqliteCommand cmd = Command("UPDATE " + table + " SET " + column + " = ?;", value))
        {
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// 取 Account 表中的 uid，没有（或表还未建）时返回 string.Empty
    /// </summary>
    public string GetOneUid()
    {
        // Checking sqlite_master first avoids a no-such-table error on a fresh database where
        // Account has not been created yet.
        if (ExecuteQueryNoParas("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = 'Account';") == 0)
        {
            return string.Empty;
        }
        // There is no ORDER BY, so if there are several rows, the uid returned is from whichever
        // row SQLite reads first.
        using (SqliteCommand cmd = Command("SELECT uid FROM Account LIMIT 1;"))
        {
            object value = cmd.ExecuteScalar();
            if (value == null || value is DBNull)
            {
                return string.Empty;
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// 执行无参数查询，返回第一行第一列（整数）
    /// </summary>
    public int ExecuteQueryNoParas(string sql)
    {
        using (SqliteCommand cmd = Command(sql))
        {
            object value = cmd.ExecuteScalar();
            // An empty result and NULL both give 0, so the caller cannot tell them apart from a
            // real count of 0.
            if (value == null || value is DBNull)
            {
                return 0;
            }
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// 关闭数据库连接（之后再用时会重新打开）
    /// </summary>
    public void CloseSqlConnection()
    {
        if (connection != null)
        {
            connection.Close();
            connection.Dispose();
            connection = null;
            openedPath = null;
        }
    }
}
