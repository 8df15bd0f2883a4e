using System;
using System.Collections.Generic;
using Structure;

namespace PhotometryExport
{
	public enum PhotometryType
	{
		Eulumdat,
		Ies
	}

	/// <summary>
	/// Writes the photometry files of articles into a folder as LDT or IES.
	/// </summary>
	public class PhotometryExporter
	{
		private readonly DBA _dba;

		public PhotometryExporter(string dbPath)
		{
			_dba = new DBA(dbPath);
		}

		public void OpenCon()
		{
			_dba.OpenDBConnection();
		}

		public void CloseCon()
		{
			_dba.CloseDBConnection();
		}

		public void ExportPhotometries(List<int> articleNodeIds, int language, string folder, string manufacturerName, PhotometryType type, bool allowInvalidPhotometries)
		{
			throw new NotImplementedException();
		}
	}
}
