using System;
using System.Data;
using Structure;

namespace NewDatabaseSupport
{
	/// <summary>
	/// Builds the catalogue's search table from a product database, with the SELECT of the
	/// database profile.
	/// </summary>
	public class NewDbSupporter
	{
		public NewDbSupporter(string dataBasePath, string databasePassword, byte[] databaseProfile)
		{
			Dba = new DBA(dataBasePath);
		}

		public DBA Dba { get; private set; }

		public bool IsLanguageInSearchTable(int language)
		{
			throw new NotImplementedException();
		}

		public DataTable GetDataBaseSearchTable(int language)
		{
			throw new NotImplementedException();
		}

		public void CloseCon()
		{
			Dba.CloseDBConnection();
		}
	}
}
