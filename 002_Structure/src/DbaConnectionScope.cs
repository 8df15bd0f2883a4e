using System;

namespace Structure
{
	/// <summary>
	/// Opens a DBA's connection for the time of a using block; on leaving it rolls back a
	/// transaction still open and closes the connection.
	/// </summary>
	public class DbaConnectionScope : IDisposable
	{
		public DBA Dba { get; private set; }

		public DbaConnectionScope(DBA dba)
		{
			Dba = dba;
			Dba.OpenDBConnection();
		}

		public void Dispose()
		{
			Dba.RollBackTransaction();
			Dba.CloseDBConnection();
		}
	}
}
