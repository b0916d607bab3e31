// Part of the SQL Server stand-in (see Program.cs): the SQLite database behind it, and the few
// rewrites that the providers' T-SQL needs there.
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    public class Database
    {
        private readonly SqliteConnection connection = new SqliteConnection("Data Source=:memory:");

        public Database()
        {
            connection.Open();
            connection.CreateFunction("GETDATE", () => FormatDate(DateTime.Now));
            connection.CreateFunction("CHARINDEX", (string find, string text) =>
                find == null || text == null ? (int?)null : text.IndexOf(find, StringComparison.OrdinalIgnoreCase) + 1);
        }

        /// <summary>
        /// Runs a T-SQL file batch by batch (GO separates them). Procedures are skipped: SQLite has
        /// none, and P_GetNewTaskNo is carried out by GetNewTaskNo. UNIQUEIDENTIFIER columns
        /// compare regardless of case, as on SQL Server.
        /// </summary>
        public void RunFile(string path)
        {
            foreach (var batch in Regex.Split(File.ReadAllText(path), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                if (batch.Trim().Length == 0 || Regex.IsMatch(batch, @"^\s*(--[^\n]*\n\s*)*CREATE\s+PROC", RegexOptions.IgnoreCase))
                {
                    continue;
                }
                using (var command = Command(Regex.Replace(batch, @"\bUNIQUEIDENTIFIER\b", "UNIQUEIDENTIFIER COLLATE NOCASE", RegexOptions.IgnoreCase)))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// A command for T-SQL text: SELECT TOP n becomes LIMIT n, and + next to a string literal
        /// becomes ||. GETDATE() and CHARINDEX() are functions of the connection.
        /// </summary>
        public SqliteCommand Command(string sql)
        {
            var parts = Regex.Split(sql, "('(?:[^']|'')*')");
            string limit = null;
            for (int i = 0; i < parts.Length; i += 2)
            {
                parts[i] = Regex.Replace(parts[i], @"\bTOP\s+(\d+)\s", m =>
                {
                    limit = m.Groups[1].Value;
                    return string.Empty;
                }, RegexOptions.IgnoreCase);
                if (i > 0)
                {
                    parts[i] = Regex.Replace(parts[i], @"^\s*\+", " || ");
                }
                if (i < parts.Length - 1)
                {
                    parts[i] = Regex.Replace(parts[i], @"\+\s*$", " || ");
                }
            }
            var command = connection.CreateCommand();
            command.CommandText = string.Concat(parts);
            if (limit != null)
            {
                command.CommandText = command.CommandText.TrimEnd().TrimEnd(';') + " LIMIT " + limit;
            }
            return command;
        }

        /// <summary>
        /// P_GetNewTaskNo: adds 1 to CODE_SEQ of the row of codeId and organId and returns
        /// CODE_PREFIX followed by CODE_SEQ in four digits; DBNull when there is no such row.
        /// </summary>
        public object GetNewTaskNo(object codeId, object organId)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "UPDATE S_CODE SET CODE_SEQ = CODE_SEQ + 1 WHERE CODE_ID = @CodeId AND ORGAN_ID = @OrganId;"
                    + " SELECT CODE_PREFIX || substr('0000' || CODE_SEQ, -4) FROM S_CODE WHERE CODE_ID = @CodeId AND ORGAN_ID = @OrganId";
                command.Parameters.AddWithValue("@CodeId", codeId);
                command.Parameters.AddWithValue("@OrganId", organId);
                return command.ExecuteScalar() ?? DBNull.Value;
            }
        }

        public static string FormatDate(DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }
    }
}
