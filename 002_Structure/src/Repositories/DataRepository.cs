using System.Data;
using Dial.Data.OleDatabases;

namespace Structure.Repositories
{
    /// <summary>
    /// Base of the repositories of one database. Creating one makes that database's structure
    /// repository the one the locator hands out.
    /// </summary>
    public class DataRepository
    {
        private readonly DBI _dbi;

        public DataRepository(DBI dbi)
        {
            _dbi = dbi;
            Locator.Register(new StructureRepository(dbi));
        }

        protected DataTable ExecuteDBQuery(string sql, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool transaction)
        {
            return _dbi.ExecuteDBQuery(sql, parameters, transaction);
        }
    }
}
