// Stand-in for SQL Server Compact (System.Data.SqlServerCe), which has no build for this platform:
// every call is handed on to SQLite through Mono.Data.Sqlite, so the .sdf file is a SQLite file.
using System;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public class SqlCeException : Exception
	{
		public SqlCeException(Exception inner) : base(inner.Message, inner) { }
	}

	public class SqlCeConnection : IDisposable
	{
		internal SqliteConnection _Connection;

		public SqlCeConnection(string sConnectionString)
		{
			_Connection = new SqliteConnection(sConnectionString);
		}

		public void Open()
		{
			try { _Connection.Open(); }
			catch (SqliteException ex) { throw new SqlCeException(ex); }
		}

		public void Close() { _Connection.Close(); }

		public void Dispose() { _Connection.Dispose(); }

		public SqlCeCommand CreateCommand() { return new SqlCeCommand(_Connection.CreateCommand()); }
	}

	public class SqlCeCommand
	{
		private SqliteCommand _Command;

		internal SqlCeCommand(SqliteCommand command) { _Command = command; }

		public string CommandText
		{
			get { return _Command.CommandText; }
			set { _Command.CommandText = value; }
		}

		public SqlCeParameterCollection Parameters { get { return new SqlCeParameterCollection(_Command.Parameters); } }

		public SqlCeDataReader ExecuteReader()
		{
			try { return new SqlCeDataReader(_Command.ExecuteReader()); }
			catch (SqliteException ex) { throw new SqlCeException(ex); }
		}

		public int ExecuteNonQuery()
		{
			// The whole text goes to SQLite, which runs every statement of a script in one call;
			// SQL Server Compact accepts only one statement per command.
			try { return _Command.ExecuteNonQuery(); }
			catch (SqliteException ex) { throw new SqlCeException(ex); }
		}
	}

	public class SqlCeParameterCollection
	{
		private SqliteParameterCollection _Parameters;

		internal SqlCeParameterCollection(SqliteParameterCollection parameters) { _Parameters = parameters; }

		public void AddWithValue(string sName, object value) { _Parameters.AddWithValue(sName, value); }

		public void Clear() { _Parameters.Clear(); }
	}

	public class SqlCeDataReader
	{
		private SqliteDataReader _Reader;

		internal SqlCeDataReader(SqliteDataReader reader) { _Reader = reader; }

		public bool Read() { return _Reader.Read(); }

		public object this[int i] { get { return _Reader[i]; } }

		public void Close() { _Reader.Close(); }
	}
}
