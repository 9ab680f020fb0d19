using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;

namespace Common.Interop
{
	/// <summary>
	/// One open SQLite database file. Use it inside SqLiteInvoker.Invoke, which hands over the
	/// library.
	/// </summary>
	public class SqLiteWrapper : IDisposable
	{
		private const int OpenReadWriteCreate = 0x2 | 0x4;
		private IntPtr db;

		public SqLiteWrapper(string databasePath, SqLiteLibrary library)
		{
			var result = SqLiteLibrary.Open(ToUtf8(databasePath), out db, OpenReadWriteCreate, IntPtr.Zero);
			if (result != SqLiteLibrary.OK)
			{
				var error = db == IntPtr.Zero ? "Unable to open database (" + result + ")." : FromUtf8(SqLiteLibrary.ErrorMessage(db), -1);
				Dispose();
				throw new InvalidOperationException(error);
			}
		}

		/// <summary>
		/// Runs the query and returns its rows; each column is typed by the affinity of its
		/// declared type, and NULL becomes DBNull.
		/// </summary>
		public DataTable ExecuteQuery(string sql)
		{
			var table = new DataTable();
			Execute(sql, statement =>
			{
				var count = SqLiteLibrary.ColumnCount(statement);
				for (int i = 0; i < count; i++)
				{
					var declaredType = FromUtf8(SqLiteLibrary.ColumnDeclaredType(statement, i), -1);
					table.Columns.Add(FromUtf8(SqLiteLibrary.ColumnName(statement, i), -1), GetAffinityType(declaredType));
				}
			}, statement =>
			{
				var row = table.NewRow();
				for (int i = 0; i < table.Columns.Count; i++)
				{
					row[i] = GetValue(statement, i);
				}
				table.Rows.Add(row);
			});
			return table;
		}

		public void ExecuteNonQuery(string sql)
		{
			Execute(sql, statement => { }, statement => { });
		}

		public void Dispose()
		{
			if (db != IntPtr.Zero)
			{
				SqLiteLibrary.Close(db);
				db = IntPtr.Zero;
			}
		}

		private void Execute(string sql, Action<IntPtr> prepared, Action<IntPtr> readRow)
		{
			IntPtr statement, tail;
			Check(SqLiteLibrary.Prepare(db, ToUtf8(sql), -1, out statement, out tail));
			try
			{
				prepared(statement);
				int result;
				while ((result = SqLiteLibrary.Step(statement)) == SqLiteLibrary.ROW)
				{
					readRow(statement);
				}
				if (result != SqLiteLibrary.DONE)
				{
					Check(result);
				}
			}
			finally
			{
				SqLiteLibrary.FinalizeStatement(statement);
			}
		}

		private void Check(int result)
		{
			if (result != SqLiteLibrary.OK)
			{
				throw new InvalidOperationException(FromUtf8(SqLiteLibrary.ErrorMessage(db), -1));
			}
		}

		/// <summary>
		/// SQLite's affinity rules: INT gives INTEGER; CHAR, CLOB or TEXT give TEXT; BLOB gives
		/// BLOB; REAL, FLOA or DOUB give REAL. Anything else keeps each value's own type.
		/// </summary>
		private static Type GetAffinityType(string declaredType)
		{
			var type = (declaredType ?? String.Empty).ToUpperInvariant();
			if (type.Contains("INT")) return typeof(long);
			if (type.Contains("CHAR") || type.Contains("CLOB") || type.Contains("TEXT")) return typeof(string);
			if (type.Contains("BLOB")) return typeof(byte[]);
			if (type.Contains("REAL") || type.Contains("FLOA") || type.Contains("DOUB")) return typeof(double);
			return typeof(object);
		}

		private static object GetValue(IntPtr statement, int column)
		{
			switch (SqLiteLibrary.ColumnType(statement, column))
			{
				case SqLiteLibrary.INTEGER:
					return SqLiteLibrary.ColumnInt64(statement, column);
				case SqLiteLibrary.FLOAT:
					return SqLiteLibrary.ColumnDouble(statement, column);
				case SqLiteLibrary.TEXT:
					return FromUtf8(SqLiteLibrary.ColumnText(statement, column), SqLiteLibrary.ColumnBytes(statement, column));
				case SqLiteLibrary.BLOB:
					var blob = new byte[SqLiteLibrary.ColumnBytes(statement, column)];
					if (blob.Length > 0) Marshal.Copy(SqLiteLibrary.ColumnBlob(statement, column), blob, 0, blob.Length);
					return blob;
				default:
					return DBNull.Value;
			}
		}

		private static byte[] ToUtf8(string text)
		{
			return Encoding.UTF8.GetBytes(text + "\0");
		}

		/// <summary>
		/// Reads UTF-8 text of the given length in bytes, or up to its terminating zero when the
		/// length is -1; a null pointer gives null.
		/// </summary>
		private static string FromUtf8(IntPtr text, int length)
		{
			if (text == IntPtr.Zero) return null;
			if (length < 0)
			{
				length = 0;
				while (Marshal.ReadByte(text, length) != 0) length++;
			}
			var bytes = new byte[length];
			Marshal.Copy(text, bytes, 0, length);
			return Encoding.UTF8.GetString(bytes);
		}
	}
}
