/*
 * Integer codes for SQLite's fundamental column datatypes; both text names share the code 3.
 */
namespace Community.CsharpSqlite {
	public class SqlTypes {
		public const int SQLITE_INTEGER = 1;
		public const int SQLITE_FLOAT = 2;
		public const int SQLITE_BLOB = 4;
		public const int SQLITE_NULL = 5;
		public const int SQLITE_TEXT = 3;
		public const int SQLITE3_TEXT = 3;
	}
}
