using System;
using System.Runtime.InteropServices;

namespace Common.Interop
{
	/// <summary>
	/// The native SQLite library ("sqlite3": sqlite3.dll beside the program on Windows; Mono maps
	/// it to libsqlite3.so.0).
	/// </summary>
	public sealed class SqLiteLibrary
	{
		/// <summary>
		/// The name has no extension: on Windows the loader adds .dll, and under Mono the mapping
		/// picks the shared object.
		/// </summary>
		private const string Dll = "sqlite3";

		/// <summary>
		/// SQLite result codes. sqlite3_step returns ROW (100) while a row is ready and DONE (101)
		/// when the statement has finished; anything else is an error.
		/// </summary>
		internal const int OK = 0;
		internal const int ROW = 100;
		internal const int DONE = 101;
		/// <summary>
		/// Storage classes returned by sqlite3_column_type. The values must match SQLite's own
		/// codes.
		/// </summary>
		internal const int INTEGER = 1;
		internal const int FLOAT = 2;
		internal const int TEXT = 3;
		internal const int BLOB = 4;
		internal const int NULL = 5;

		/// <summary>
		/// SQLite reads the file name as a C string, so the UTF-8 bytes must end with a zero byte.
		/// </summary>
		[DllImport(Dll, EntryPoint = "sqlite3_open_v2", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int Open(byte[] fileNameUtf8, out IntPtr db, int flags, IntPtr vfs);

		[DllImport(Dll, EntryPoint = "sqlite3_close_v2", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int Close(IntPtr db);

		/// <summary>
		/// The returned UTF-8 text belongs to SQLite. It must be copied before the next call on the
		/// same connection and never freed here.
		/// </summary>
		[DllImport(Dll, EntryPoint = "sqlite3_errmsg", CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr ErrorMessage(IntPtr db);

		/// <summary>
		/// The length is in bytes. A negative length makes SQLite read up to the first zero byte.
		/// </summary>
		[DllImport(Dll, EntryPoint = "sqlite3_prepare_v2", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int Prepare(IntPtr db, byte[] sqlUtf8, int length, out IntPtr statement, out IntPtr tail);

		[DllImport(Dll, EntryPoint = "sqlite3_step", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int Step(IntPtr statement);

		[DllImport(Dll, EntryPoint = "sqlite3_finalize", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int FinalizeStatement(IntPtr statement);

		[DllImport(Dll, EntryPoint = "sqlite3_column_count", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int ColumnCount(IntPtr statement);

		[DllImport(Dll, EntryPoint = "sqlite3_column_name", CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr ColumnName(IntPtr statement, int column);

		[DllImport(Dll, EntryPoint = "sqlite3_column_decltype", CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr ColumnDeclaredType(IntPtr statement, int column);

		[DllImport(Dll, EntryPoint = "sqlite3_column_type", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int ColumnType(IntPtr statement, int column);

		[DllImport(Dll, EntryPoint = "sqlite3_column_int64", CallingConvention = CallingConvention.Cdecl)]
		internal static extern long ColumnInt64(IntPtr statement, int column);

		[DllImport(Dll, EntryPoint = "sqlite3_column_double", CallingConvention = CallingConvention.Cdecl)]
		internal static extern double ColumnDouble(IntPtr statement, int column);

		/// <summary>
		/// The pointers from column_name, column_text and column_blob belong to the statement. They
		/// stay valid only until the next Step or FinalizeStatement.
		/// </summary>
		[DllImport(Dll, EntryPoint = "sqlite3_column_text", CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr ColumnText(IntPtr statement, int column);

		[DllImport(Dll, EntryPoint = "sqlite3_column_blob", CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr ColumnBlob(IntPtr statement, int column);

		/// <summary>
		/// Gives the size of the value last fetched by ColumnText or ColumnBlob; for text, the
		/// count leaves out the terminating zero.
		/// </summary>
		[DllImport(Dll, EntryPoint = "sqlite3_column_bytes", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int ColumnBytes(IntPtr statement, int column);
	}
}
