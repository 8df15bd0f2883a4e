using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Dial.Data.OleDatabases;
using Structure;

namespace NewDatabaseSupport
{
	/// <summary>
	/// Builds the catalogue's search table from a product database with the SELECT of the database
	/// profile, whose [Language:] markers take the requested language. Reading opens and closes its
	/// own connection; Dba is a DBA on the same file for the caller to open and close.
	/// </summary>
	public class NewDbSupporter
	{
		private readonly DBA _reader;
		private readonly string _searchTableSelect;

		public NewDbSupporter(string dataBasePath, string databasePassword, byte[] databaseProfile)
		{
			_reader = new DBA(dataBasePath);
			_searchTableSelect = Encoding.UTF8.GetString(databaseProfile);
			Dba = new DBA(dataBasePath);
		}

		public DBA Dba { get; private set; }

		/// <summary>
		/// True when the search table has texts in that language; language 0 always works.
		/// </summary>
		public bool IsLanguageInSearchTable(int language)
		{
			return language == 0 || GetDataBaseSearchTable(language).Rows.Cast<DataRow>().Any(row => (int)row["Language"] == language);
		}

		/// <summary>
		/// The search table with its texts in the given language, falling back to the untranslated
		/// text.
		/// </summary>
		public DataTable GetDataBaseSearchTable(int language)
		{
			var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
			foreach (Match marker in Regex.Matches(_searchTableSelect, @"\[Language:\]"))
			{
				parameters.Add(new OleDatabaseCommandParameter("[Language:]", OleDbType.Integer, language));
			}
			_reader.OpenDBConnection();
			try
			{
				return _reader.ExecuteDBQuery(_searchTableSelect, parameters, false);
			}
			finally
			{
				_reader.CloseDBConnection();
			}
		}

		public void CloseCon()
		{
			_reader.CloseDBConnection();
			Dba.CloseDBConnection();
		}
	}
}
