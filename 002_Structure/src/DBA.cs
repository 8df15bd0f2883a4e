using System;
using System.Collections.Generic;
using System.Data;
using Dial.Data.OleDatabases;
using Structure.LumSearchDataAccess;
using Structure.Repositories;
using StructureEnums;

namespace Structure
{
	/// <summary>
	/// The door to a product database (.dxb): its connection, transaction, queries, links, and the
	/// nodes it loads and saves.
	/// </summary>
	public partial class DBA : Repositories.DBI
	{
		private readonly OleDatabase _database;
		private readonly Dictionary<int, byte[]> _fileContentCache = new Dictionary<int, byte[]>();
		private LumsearchAttributeDataAccess _lumsearchDataAccess;

		public DBA(string dbaPath)
		{
			_database = new OleDatabase(dbaPath);
		}

		/// <summary>
		/// The repair tools open their database with this form; their own connection does not ask
		/// for the run of the absolute-equipment repair.
		/// </summary>
		public DBA(string dbaPath, bool runAbsoluteEquipmentFixer) : this(dbaPath)
		{
			RunAbsoluteEquipmentFixer = runAbsoluteEquipmentFixer;
		}

		/// <summary>
		/// Set by the auto-updater when it is the program that opens the databases.
		/// </summary>
		public static bool IsRunningOnAutoUpdater { get; set; }

		/// <summary>
		/// Whether the absolute-equipment repair is asked for, as the last DBA created with the
		/// flag said.
		/// </summary>
		public static bool RunAbsoluteEquipmentFixer { get; private set; }

		public ConnectionState State
		{
			get { return _database.State; }
		}

		public LumsearchAttributeDataAccess LumsearchDataAccess
		{
			get { return _lumsearchDataAccess ?? (_lumsearchDataAccess = new LumsearchAttributeDataAccess(this)); }
		}

		/// <summary>
		/// Opens the connection and reads the program version that last opened the database into
		/// Helper.LastOpenendWithDmsVersion. Does nothing when it is open already.
		/// </summary>
		public void OpenDBConnection()
		{
			if (State == ConnectionState.Open)
			{
				return;
			}
			_database.Open();
			var version = _database.ExecuteQuery("SELECT LastOpenedWithDmsVersion FROM DatabaseInfo", null);
			Helper.LastOpenendWithDmsVersion = version.Rows.Count > 0 && !(version.Rows[0][0] is DBNull)
				? (string)version.Rows[0][0]
				: "0.0.0.0";
		}

		/// <summary>
		/// Closes the connection, rolling back a transaction still open. Closing a closed connection
		/// does nothing.
		/// </summary>
		public void CloseDBConnection()
		{
			_database.Close();
			_fileContentCache.Clear();
		}

		public void BeginTransaction()
		{
			_database.BeginTransaction();
		}

		public void EndTransaction()
		{
			_database.CommitTransaction();
		}

		/// <summary>
		/// Rolls back the open transaction; without one it does nothing.
		/// </summary>
		public void RollBackTransaction()
		{
			_database.RollbackTransaction();
		}

		public DataTable ExecuteDBQuery(string sql)
		{
			return ExecuteDBQuery(sql, null, false);
		}

		/// <summary>
		/// Runs a query; with a transaction open it runs inside it, whatever the flag says.
		/// </summary>
		public DataTable ExecuteDBQuery(string sql, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool transaction)
		{
			return _database.ExecuteQuery(sql, parameters);
		}

		public int ExecuteDBNonQuery(string sql)
		{
			return ExecuteDBNonQuery(sql, null, false);
		}

		public int ExecuteDBNonQuery(string sql, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool transaction)
		{
			return _database.ExecuteNonQuery(sql, parameters);
		}

		/// <summary>
		/// One more than the highest id of the table; rows written in the open transaction count.
		/// </summary>
		public int GetNextFreeID(string table, string idColumn, bool transaction)
		{
			var result = ExecuteDBQuery("SELECT MAX(" + idColumn + ") FROM " + table, null, transaction);
			return result.Rows[0][0] is DBNull ? 1 : Convert.ToInt32(result.Rows[0][0]) + 1;
		}

		/// <summary>
		/// Links a node to a node (NodeLink), to a language-dependent info (LanguageDependentInfoLink)
		/// or to a row of another table (Link, with the table's id).
		/// </summary>
		public void CreateLink(int parentId, TableNames parentTable, int childId, TableNames childTable, int linkType, bool transaction = false)
		{
			if (childTable == TableNames.Node)
			{
				ExecuteDBNonQuery("INSERT INTO NodeLink (ParentID, ChildID, LinkTypeID) VALUES ([ParentID:], [ChildID:], [LinkTypeID:])",
					StructureRepository.Parameters(parentId, childId, linkType), transaction);
			}
			else if (childTable == TableNames.LanguageDependentInfo)
			{
				ExecuteDBNonQuery("INSERT INTO LanguageDependentInfoLink (ParentID, ChildID) VALUES ([ParentID:], [ChildID:])",
					StructureRepository.Parameters(parentId, childId), transaction);
			}
			else
			{
				ExecuteDBNonQuery("INSERT INTO Link (ParentID, ChildID, ChildTableNameId, LinkTypeID) VALUES ([ParentID:], [ChildID:], [ChildTableNameId:], [LinkTypeID:])",
					StructureRepository.Parameters(parentId, childId, (int)childTable, linkType), transaction);
			}
		}

		public void DeleteLink(int parentId, TableNames parentTable, int childId, TableNames childTable, bool transaction)
		{
			if (childTable == TableNames.Node)
			{
				ExecuteDBNonQuery("DELETE FROM NodeLink WHERE ParentID = [ParentID:] AND ChildID = [ChildID:]",
					StructureRepository.Parameters(parentId, childId), transaction);
			}
			else if (childTable == TableNames.LanguageDependentInfo)
			{
				ExecuteDBNonQuery("DELETE FROM LanguageDependentInfoLink WHERE ParentID = [ParentID:] AND ChildID = [ChildID:]",
					StructureRepository.Parameters(parentId, childId), transaction);
			}
			else
			{
				ExecuteDBNonQuery("DELETE FROM Link WHERE ParentID = [ParentID:] AND ChildID = [ChildID:] AND ChildTableNameId = [ChildTableNameId:]",
					StructureRepository.Parameters(parentId, childId, (int)childTable), transaction);
			}
		}
	}
}
