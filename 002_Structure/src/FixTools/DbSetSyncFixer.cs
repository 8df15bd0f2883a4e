/*
 * Base class for fixers that copy rows from a template database that are missing in a target
 * database. The shorter overloads fill in "ID" as the id column and reuse the inserted columns as
 * check columns. They then delegate to the six-argument version, which does all the querying and
 * inserting.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
    internal abstract class DbSetSyncFixer: IIssueFixer
    {
        public abstract void FixIssue(string pathToDatabaseToUpdate);

        public abstract bool UpdateRequired();

        protected void SyncTableIfDbSetsAreMissing(DBA prod, DBA tpl, string table, string idColumn, string[] insertColumns)
        {
            SyncTableIfDbSetsAreMissing(prod, tpl, table, idColumn, insertColumns, insertColumns);
        }

        protected void SyncTableIfDbSetsAreMissing(DBA prod, DBA tpl, string table, string[] insertColumns)
        {
            SyncTableIfDbSetsAreMissing(prod, tpl, table, "ID", insertColumns, insertColumns);
        }

        protected void SyncTableIfDbSetsAreMissing(DBA prod, DBA tpl, string table, string[] checkColumns, string[] insertColumns)
        {
            SyncTableIfDbSetsAreMissing(prod, tpl, table, "ID", checkColumns, insertColumns);
        }

        /// <summary>
        /// For each template row, builds a parameterized existence query over the check columns and
        /// an insert over the insert columns. The row is inserted only if the query finds nothing.
        /// Example: with columns {ID, Name} and template row (5, "X"), the check query is "WHERE
        /// ID=[ID:] AND Name=[Name:] AND  1;" and the insert is "INSERT INTO T(ID, Name) VALUES
        /// ([ID:], [Name:]);".
        /// </summary>
        protected void SyncTableIfDbSetsAreMissing(DBA prod, DBA tpl, string table, string idColumn, string[] checkColumns, string[] insertColumns)
        {
            var insertColumn = string.Join(", ", insertColumns);
            var selectStatement = "SELECT " + insertColumn + " FROM " + table;
            var templateTable = tpl.ExecuteDBQuery(selectStatement, null, false);
            foreach (DataRow templateRow in templateTable.Rows)
            {
                var statement = "INSERT INTO " + table + "(" + insertColumn + ") VALUES (";
                var checkQuery = "SELECT * FROM " + table + " WHERE ";
                var dbParam = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                var checkParam = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                var values = new string[insertColumns.Length];
                for (int i = 0; i < insertColumns.Length; i++)
                {
                    var colName = insertColumns[i];
                    var obj = templateRow[colName];
                    // Values that are neither string nor int, such as `DBNull`, are passed as
                    // `Variant`.
                    var type = OleDbType.Variant;
                    values[i] = "[" + colName + ":]";
                    if (obj is string)
                    {
                        type = OleDbType.VarWChar;
                    }
                    else if (obj is int)
                    {
                        type = OleDbType.Integer;
                    }

                    dbParam.Add(new OleDatabaseCommandParameter(values[i], type, obj));
                    if (checkColumns.Contains(insertColumns[i]))
                    {
                        checkQuery = checkQuery + insertColumns[i] + "=" + values[i] + " AND ";
                        // The check query gets its own parameter collection holding only the check
                        // columns, matching its placeholders.
                        checkParam.Add(new OleDatabaseCommandParameter(values[i], type, obj));
                    }
                }

                // The trailing " 1" closes the last "AND". With no check columns the clause is
                // just "WHERE  1", which matches any existing row, so the insert is skipped
                // whenever the table has rows.
                checkQuery = checkQuery + " 1;";
                statement = statement + string.Join(", ", values) + ");";
                var any = prod.ExecuteDBQuery(checkQuery, checkParam, true);
                if (any.Rows.Count > 0)
                {
                    continue;
                }

                // A new ID is generated only when `ID` is not among the inserted columns and the
                // id column is "ID". With any other id column, the row is inserted without an ID
                // value.
                if (!insertColumns.Any(x => x.Equals("ID")) && idColumn == "ID")
                {
                    // Asked per row after the earlier inserts, so rows added in one call get
                    // distinct IDs.
                    var nextId = prod.GetNextFreeID(table, idColumn, true);
                    dbParam.Add(new OleDatabaseCommandParameter("[ID:]", OleDbType.Integer, nextId));
                    statement = "INSERT INTO " + table + "(" + insertColumn + ", ID) VALUES (";
                    statement = statement + string.Join(", ", values) + ", [ID:]);";
                }

                prod.ExecuteDBNonQuery(statement, dbParam, true);
            }
        }
    }
}
