// Stand-in for the Dial.Data.OleDatabases library (OLE DB access to the product database). It is a
// working replacement over SQLite (Mono.Data.Sqlite): a .dxb file here is an SQLite database. The
// Access-style SQL the code gives is run as written, rewriting only what SQLite lacks: "TOP n"
// becomes "LIMIT n", and "[Name:]" markers become parameters bound by position, in collection
// order, as OLE DB binds them.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Dial.Data.OleDatabases
{
	public class OleDatabaseCommandParameter
	{
		public string Name { get; private set; }
		public OleDbType Type { get; private set; }
		public object Value { get; private set; }

		public OleDatabaseCommandParameter(string name, OleDbType type, object value)
		{
			Name = name;
			Type = type;
			Value = value;
		}
	}

	public class OleDatabaseCommandParameterCollection<T> : List<T> where T : OleDatabaseCommandParameter
	{
	}

	/// <summary>
	/// One connection to a database file, with at most one open transaction.
	/// </summary>
	public class OleDatabase : IDisposable
	{
		private static readonly Regex Marker = new Regex(@"\[[^\[\]]*:\]");
		private static readonly Regex Top = new Regex(@"^(\s*SELECT\s+(?:DISTINCT\s+)?)TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);

		private readonly string _path;
		private SqliteConnection _connection;
		private SqliteTransaction _transaction;

		public OleDatabase(string path)
		{
			_path = path;
		}

		public ConnectionState State
		{
			get { return _connection == null ? ConnectionState.Closed : _connection.State; }
		}

		public void Open()
		{
			if (!System.IO.File.Exists(_path))
			{
				throw new System.IO.FileNotFoundException("Database not found.", _path);
			}
			_connection = new SqliteConnection("Data Source=" + _path + ";FailIfMissing=True");
			_connection.Open();
		}

		public void Close()
		{
			if (_connection == null)
			{
				return;
			}
			RollbackTransaction();
			_connection.Close();
			_connection.Dispose();
			_connection = null;
		}

		public void BeginTransaction()
		{
			_transaction = _connection.BeginTransaction();
		}

		public void CommitTransaction()
		{
			_transaction.Commit();
			_transaction.Dispose();
			_transaction = null;
		}

		public void RollbackTransaction()
		{
			if (_transaction == null)
			{
				return;
			}
			_transaction.Rollback();
			_transaction.Dispose();
			_transaction = null;
		}

		/// <summary>
		/// Runs a query; the table carries the result's columns even when it has no rows. Integer
		/// columns come as Int32, BIT columns as Boolean.
		/// </summary>
		public DataTable ExecuteQuery(string sql, IEnumerable<OleDatabaseCommandParameter> parameters)
		{
			using (var command = CreateCommand(sql, parameters))
			using (var reader = command.ExecuteReader())
			{
				var table = new DataTable();
				var rows = new List<object[]>();
				while (reader.Read())
				{
					var values = new object[reader.FieldCount];
					reader.GetValues(values);
					rows.Add(values);
				}
				for (int i = 0; i < reader.FieldCount; i++)
				{
					string name = reader.GetName(i);
					for (int n = 1; table.Columns.Contains(name); n++)
					{
						name = reader.GetName(i) + n;
					}
					table.Columns.Add(name, ColumnType(reader.GetDataTypeName(i), rows.Select(r => r[i])));
				}
				foreach (var values in rows)
				{
					var row = table.NewRow();
					for (int i = 0; i < values.Length; i++)
					{
						row[i] = values[i] == null || values[i] is DBNull ? DBNull.Value : Convert.ChangeType(values[i], table.Columns[i].DataType, System.Globalization.CultureInfo.InvariantCulture);
					}
					table.Rows.Add(row);
				}
				return table;
			}
		}

		public int ExecuteNonQuery(string sql, IEnumerable<OleDatabaseCommandParameter> parameters)
		{
			using (var command = CreateCommand(sql, parameters))
			{
				return command.ExecuteNonQuery();
			}
		}

		public void Dispose()
		{
			Close();
		}

		private SqliteCommand CreateCommand(string sql, IEnumerable<OleDatabaseCommandParameter> parameters)
		{
			if (_connection == null)
			{
				throw new InvalidOperationException("The connection is not open.");
			}
			string text = Marker.Replace(sql, "?");
			var top = Top.Match(text);
			if (top.Success)
			{
				text = top.Groups[1].Value + text.Substring(top.Length).TrimEnd().TrimEnd(';') + " LIMIT " + top.Groups[2].Value;
			}
			var command = _connection.CreateCommand();
			command.CommandText = text;
			command.Transaction = _transaction;
			foreach (var parameter in parameters ?? Enumerable.Empty<OleDatabaseCommandParameter>())
			{
				command.Parameters.Add(new SqliteParameter { Value = parameter.Value ?? DBNull.Value });
			}
			return command;
		}

		private static Type ColumnType(string declaredType, IEnumerable<object> values)
		{
			string declared = (declaredType ?? string.Empty).ToUpperInvariant();
			if (declared.StartsWith("BIT") || declared.StartsWith("BOOL") || declared.StartsWith("YESNO"))
			{
				return typeof(bool);
			}
			if (declared.Contains("INT") || declared == "COUNTER" || declared == "LONG")
			{
				return typeof(int);
			}
			if (declared.Contains("DOUBLE") || declared.Contains("REAL") || declared.Contains("FLOAT") || declared.Contains("NUMERIC") || declared.Contains("DECIMAL"))
			{
				return typeof(double);
			}
			if (declared.Contains("CHAR") || declared.Contains("TEXT") || declared.Contains("MEMO"))
			{
				return typeof(string);
			}
			if (declared.Contains("BLOB") || declared.Contains("BINARY"))
			{
				return typeof(byte[]);
			}
			// An expression has no declared type: its values decide.
			var present = values.Where(v => v != null && !(v is DBNull)).ToList();
			if (present.Count > 0 && present.All(v => v is long || v is int))
			{
				return typeof(int);
			}
			if (present.Count > 0 && present.All(v => v is long || v is int || v is double))
			{
				return typeof(double);
			}
			if (present.Count > 0 && present.All(v => v is byte[]))
			{
				return typeof(byte[]);
			}
			return typeof(string);
		}
	}
}
