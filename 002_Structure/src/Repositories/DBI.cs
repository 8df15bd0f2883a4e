/*
 * Declares the four database operations the repositories need: a query that returns a DataTable, a
 * statement that returns a count, a lookup for the next free id, and a link insert. Each one takes
 * a transaction flag.
 */
using System.Data;
using Dial.Data.OleDatabases;
using StructureEnums;

namespace Structure.Repositories
{
    /// <summary>
    /// The database interface the repositories work through; DBA implements it.
    /// </summary>
    public interface DBI
    {
        DataTable ExecuteDBQuery(string sql, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool transaction);
        int ExecuteDBNonQuery(string sql, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool transaction);
        int GetNextFreeID(string table, string idColumn, bool transaction);
        void CreateLink(int parentId, TableNames parentTable, int childId, TableNames childTable, int linkType, bool transaction = false);
    }
}
