/*
 * Sends SQL text through PCSpeedUpSvcProxy and decodes the byte buffer that comes back. Every
 * reply starts with a 32-bit status. Any status other than 1 is followed by a byte length and a
 * UTF-16 error message, and each public method turns that into an exception that includes the
 * query. ExecuteReader walks length-prefixed column names and row values into a SQLiteResultSet.
 * That set keeps them in flat lists and rebuilds one row as a name-to-value dictionary on request.
 */
using System;
using System.Collections.Generic;
using PCSpeedUp.Misc;

namespace Community.CsharpSqlite {
	public class SQLiteDatabase {

		public SQLiteDatabase() {
		}

		/// <summary>
		/// Passes the query as the single argument of the "DB.ExecuteNonQuery" call and returns
		/// nothing on success. A false return from Execute, or any status other than 1, throws.
		/// </summary>
		public void ExecuteNonQuery(string query) {
            byte[] result = null;
            if (!PCSpeedUpSvcProxy.Instance.Execute("DB.ExecuteNonQuery", out result, new object[] { query }))
            {
                throw new Exception("ERROR: DB.ExecuteNonQuery: Execute(): " + query);
            }

            // Check for errors.

            int resultCode = BitConverter.ToInt32(result, 0);

            if (resultCode != 1)
            {
                // Error layout is the status at byte 0, the message length in bytes at 4, and
                // UTF-16 text from byte 8. A length of 10 decodes as 5 characters.
                int errorLength = BitConverter.ToInt32(result, 4);
                string strError = System.Text.Encoding.Unicode.GetString(result, 8, errorLength);
                throw new Exception("ERROR: DB.ExecuteNonQuery: RetVal=" + resultCode + ": " + strError + ": " + query);
            }
		}

		/// <summary>
		/// On success the buffer holds the status at 0, a value type at 4, a byte length at 8 and
		/// UTF-16 text from byte 12. Only a text value is accepted.
		/// </summary>
		public string ExecuteScalar(string query) {
            byte[] result = null;
            if (!PCSpeedUpSvcProxy.Instance.Execute("DB.ExecuteScalar", out result, new object[] { query }))
            {
                throw new Exception("ERROR: DB.ExecuteScalar: Execute(): " + query);
            }

            // Check that RetVal is 1.  If not then an invalid sql query was made.
            int resultCode = BitConverter.ToInt32(result, 0);

            if (resultCode != 1)
            {
                int errorLength = BitConverter.ToInt32(result, 4);
                string strError = System.Text.Encoding.Unicode.GetString(result, 8, errorLength);
                throw new Exception("ERROR: DB.ExecuteScalar: RetVal=" + resultCode + ": " + strError + ": " + query);
            }

			string   retvalStr  = null;

			// Offset 4 holds the value type on success but the error length on failure, so it is
			// read only after the status check.
			int valueType = BitConverter.ToInt32(result, 4);

			switch (valueType) {
			case SqlTypes.SQLITE_TEXT:
				int TextLength = BitConverter.ToInt32(result, 8);
				retvalStr = System.Text.Encoding.Unicode.GetString(result, 12, TextLength);
				break;

			// Any type other than text throws, so this method never returns null.
			default:
				throw new Exception("ERROR: DB.ExecuteScalar: ValueType=" + valueType + ": " + query);

			}

			return retvalStr;
		}

		/// <summary>
		/// Decodes a whole result set. Names and values are read with one byte cursor that must end
		/// exactly at the size the buffer declares.
		/// </summary>
		public SQLiteResultSet ExecuteReader(string query)
		{
            byte[] result = null;
            if (!PCSpeedUpSvcProxy.Instance.Execute("DB.ExecuteReader", out result, new object[] { query }))
            {
                throw new Exception("ERROR: DB.ExecuteReader: Execute(): " + query);
            }

            // Check that RetVal is 1.  If not then an invalid sql query was made.
            int resultCode = BitConverter.ToInt32(result, 0);

            if (resultCode != 1)
            {
                int errorLength = BitConverter.ToInt32(result, 4);
                string strError = System.Text.Encoding.Unicode.GetString(result, 8, errorLength);
                throw new Exception("ERROR: DB.ExecuteReader: RetVal=" + resultCode + ": " + strError + ": " + query);
            }

			/*
				[int retVal] = 1
				[int numOfRows]
				[int numOfColumns]
				[int totalSize]
				+ for each column: [int len] [string name]
				+ for each row and column: [int len] [string value]
			*/

			int rowCount = BitConverter.ToInt32(result, 4);
			// After the status come the row count at 4, the column count at 8, and at 12 the total
			// size. That total equals the byte offset just past the last value.
			int colCount = BitConverter.ToInt32(result, 8);

			SQLiteResultSet retval = new SQLiteResultSet( rowCount, colCount );

			// With no rows the buffer is not read further, so the returned set has no column
			// names. GetRow then throws for every index because RowCount is 0.
			if ( rowCount == 0 ) {
				return retval;
			}

			int length = BitConverter.ToInt32( result, 12 );
			int index = 16;

			// Reads the columns/attributes

			for ( int i = 0; i < colCount; i++ ) {
				int attrLength = BitConverter.ToInt32( result, index );
				string attr = System.Text.Encoding.Unicode.GetString( result, index + 4, attrLength );

				retval.AddColumn(attr);
				// Each column name is a 4-byte byte length followed by that many UTF-16 bytes, so
				// the cursor advances by 4 plus the length.
				index += 4 + attrLength;
			}
			
			// For each value in the row, extract its size.
			int totalColCount = rowCount * colCount;

			// Values arrive row by row, each row in column order, which matches the row-major
			// indexing that GetRow uses.
			for ( int i = 0; i < totalColCount; i++ ) {
				int attrLength = BitConverter.ToInt32( result, index );

				// A length of -1 marks a null value. Only the 4-byte prefix is consumed and null
				// is stored.
				if (attrLength == -1)
				{
					retval.AddValue(null);
					index += 4;
				}
				else
				{
					try
					{
						string attr = System.Text.Encoding.Unicode.GetString(result, index + 4, attrLength);

						retval.AddValue(attr);
						index += 4 + attrLength;
					}
					catch (Exception e)
					{
						// A decode that runs past the buffer is rethrown with the loop position,
						// value length, cursor and declared size, to show where the layout
						// diverged.
						throw new Exception("error i=" + i + " vallen=" + attrLength + " index=" + index + " totalsize=" + length);
					}
				}
			}
			
			// Are we at the end of the buffer?
			if ( length != index ) {
				// Example with 2 rows and 1 column named "id" (4 bytes), holding values "7" (2
				// bytes) and null. The cursor goes 16, 24, 30, 34, so the declared size must be
				// 34.
				throw new Exception("ERROR: DB.ExecuteReader: sizes don't match: expected " + length + " and got " + index + ".");
			}

			return retval;

		}


		// Obsolete methods, New ExecuteReader used instead
		// Keeping this one here for a little longer "just in case"
		private void PopulateTable(DataTable table, byte[] stream, string query) {


			int streamIdx=4;

			//read result,
			int result = BitConverter.ToInt32(stream, streamIdx); streamIdx=streamIdx+4;

			//if 0 , then return
			if (result==0)
				return;

			//numofcolumns
			int columnCountInt = BitConverter.ToInt32(stream, streamIdx); streamIdx=streamIdx+4;

			//numofresult rows
			int nrofRows = BitConverter.ToInt32(stream, streamIdx); streamIdx=streamIdx+4;

			// read the column names
			this.ReadColumnNames(table, stream, ref streamIdx, columnCountInt);

			object[] row = new object[columnCountInt];

			for (int j=0; j<nrofRows; j++)
			{
				//read total columns
				int columns = BitConverter.ToInt32(stream, streamIdx); streamIdx=streamIdx+4;

				for (int i=0; i<columnCountInt; i++ )
				{
					//read value type
					int valueInt = BitConverter.ToInt32(stream, streamIdx); streamIdx=streamIdx+4;

					//read value length
					int valueStrLen = BitConverter.ToInt32(stream, streamIdx); streamIdx=streamIdx+4;

					//read value
					string valueStr = System.Text.Encoding.Unicode.GetString(stream, streamIdx, valueStrLen-2);
					streamIdx=streamIdx+valueStrLen;

					if (valueStr == "NULL" || valueInt == SqlTypes.SQLITE_NULL) // If we receive a null value from the db we set it as type NULL and value DBNull
					{
						if (valueStr != "NULL" || valueInt != SqlTypes.SQLITE_NULL)
						{
							Logger.Instance.LogMessage(String.Format("Field value is {0} and field sqltype is {1} (5 is SQLITE_NULL)", valueStr, valueInt), Logger.MessageType.Error);
						}
						row[i] = DBNull.Value;
						table.Columns[i].SqlType = SqlTypes.SQLITE_NULL;
						table.Columns[i].DataType = typeof( DBNull );

					} else
					{
						switch (valueInt)
						{
							case SqlTypes.SQLITE_INTEGER:
								Int64 number;
								if (Int64.TryParse(valueStr, out number))
								{
									row[i] = number;
								}
								else
								{
									row[i] = 0;
                                    Logger.Instance.LogMessage(String.Format("Error converting Int64 value ({0}). Query: {1}", valueStr, query), Logger.MessageType.Error);
								}
								table.Columns[i].SqlType = SqlTypes.SQLITE_INTEGER;
								table.Columns[i].DataType = typeof( Int64 );
								break;

							case SqlTypes.SQLITE_FLOAT:
								row[i] = Double.Parse(valueStr);
								table.Columns[i].SqlType = SqlTypes.SQLITE_FLOAT;
								table.Columns[i].DataType = typeof( Double );
								break;

							case SqlTypes.SQLITE_TEXT:
								row[i] = valueStr;
								break;

							case SqlTypes.SQLITE_BLOB:
								row[i] = valueStr.ToCharArray();
								table.Columns[i].SqlType = SqlTypes.SQLITE_BLOB;
								table.Columns[i].DataType = typeof( char[] );
								break;
							default: //Unknown
								row[i] = "";
								break;
						}
					}
				}

				table.Rows.Add(row);
				row = new object[columnCountInt];

			}

		}


		private int ReadColumnNames(DataTable table, byte[] stream, ref int streamIdx, int columnCount) {
			string columnName = "";
			try
			{
				for (int i=0; i<columnCount; i++)
				{
					int colNameStrLen = System.BitConverter.ToInt32(stream, streamIdx); streamIdx=streamIdx+4;
					columnName = System.Text.Encoding.Unicode.GetString(stream, streamIdx, colNameStrLen-2); streamIdx=streamIdx+colNameStrLen;

					table.Columns.Add(new DataColumn(columnName, Type.GetType( "System.String" ), SqlTypes.SQLITE_TEXT));
				}
			}catch{return 0;}
			return table.Columns.Count;
		}

	}

	/// <summary>
	/// Holds a column name, a CLR type and a SQLite type code. The field initializers are always
	/// overwritten, because the only constructor sets all three.
	/// </summary>
	public class DataColumn {

		public String Name {
			get { return name; }
			set { name = value; }
		}

		public Type DataType {
			get { return dataType; }
			set { dataType = value; }
		}

		public int SqlType {
			get { return sqlType; }
			set { sqlType = value; }
		}

		private Type dataType = typeof( int );
		private String name = String.Empty;
		private int sqlType = SqlTypes.SQLITE_INTEGER;

		public DataColumn(String name, Type dataType, int sqlType) {
			this.name = name;
			this.dataType = dataType;
			this.sqlType = sqlType;
		}

		
	}

	/// <summary>
	/// Columns and Rows hand out the live lists, so callers build and read the table through them.
	/// Each row is an object array in column order.
	/// </summary>
	public class DataTable {

		private String name = String.Empty;
		private IList<DataColumn> columns = new List<DataColumn>(3);
		private IList<object[]> rows = new List<object[]>(5);

		public DataTable() {
		}

		public DataTable(String name) {
			this.name = name;
		}

		public IList<DataColumn> Columns {
			get { return columns; }
		}

		public IList<object[]> Rows {
			get { return rows; }
		}
	}

	/// <summary>
	/// Keeps column names and values in two flat lists, with values stored row-major. The counts
	/// are fixed at construction and are not checked against what AddColumn and AddValue append.
	/// </summary>
	public class SQLiteResultSet {

		private int rowCount;
		private int columnCount;
		private List<string> lColumns;
		private List<string> lValues;

		public int RowCount {
			get { return rowCount; }
		}

		public int ColumnCount {
			get { return columnCount; }
		}

		public SQLiteResultSet(int rows, int columns) {
			rowCount = rows;
			columnCount = columns;
			lColumns = new List<string>(columns);
			lValues = new List<string>(rows * columns);
		}

		public void AddColumn(string columnName) {
			lColumns.Add(columnName);
		}

		public void AddValue(string value) {
			lValues.Add(value);
		}

		public Dictionary<string, string> GetRow(int index) {
			// Bounds come from the row count given to the constructor, not from how many values
			// were actually added.
			if (index < 0 || index >= rowCount) {
				throw new ArgumentOutOfRangeException("index", "Index == " + index + ", RowCount == " + rowCount);
			}

			Dictionary<string, string> row = new Dictionary<string, string>(columnCount);

			for (int col = 0; col < columnCount; col++) {
				// The value for row index and column col sits at index*columnCount+col. With 3
				// columns, row 2 column 1 is item 7. Duplicate column names make Dictionary.Add
				// throw.
				row.Add(lColumns[col], lValues[index * columnCount + col]);
			}

			return row;
		}
	}
	
}
