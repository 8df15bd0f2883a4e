using System;
using System.IO;
using Dial.Data.OleDatabases;
using Structure;

namespace Tests
{
	/// <summary>
	/// Makes a product database from the schema file and the test's own rows.
	/// </summary>
	internal static class TestDatabase
	{
		public static string Create(string rows = "")
		{
			string path = Path.Combine(Path.GetTempPath(), "evreza-test-" + Guid.NewGuid().ToString("N") + ".dxb");
			System.IO.File.WriteAllBytes(path, new byte[0]);
			using (var database = new OleDatabase(path))
			{
				database.Open();
				database.ExecuteNonQuery(System.IO.File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema.sql")) + rows, null);
			}
			return path;
		}

		/// <summary>
		/// The sample catalogue (article 100) and the test's own rows.
		/// </summary>
		public static string CreateSample(string rows = "")
		{
			return Create(System.IO.File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleCatalogue.sql")) + rows);
		}

		/// <summary>
		/// Loads an article of the database as the program does.
		/// </summary>
		public static Article LoadArticle(string path, int articleNodeId, int language = 0)
		{
			var dba = new DBA(path);
			dba.OpenDBConnection();
			try
			{
				return dba.GetLuminaireUsingFileCache(articleNodeId, language);
			}
			finally
			{
				dba.CloseDBConnection();
			}
		}
	}
}
