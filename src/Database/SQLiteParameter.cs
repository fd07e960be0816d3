/*
 * Represents bound query arguments: SQLiteParameter pairs a name with a value and records the
 * value's runtime type when it is built, and SQLiteParameterCollection is a mutable list of these
 * parameters that passes its list operations straight to an inner List.
 */
using System.Collections.Generic;
using System.Windows;
using System;
using PCSpeedUp.Misc;

namespace PCSpeedUp.Database
{
	/// <summary>
	/// Holds one bound query argument. Values are stored unchanged; Utils.ParseSqlCommand quotes
	/// them when it merges them into the command text.
	/// </summary>
	public class SQLiteParameter
	{
		private string name;
		private object value;
		/// <summary>
		/// Set from the value's runtime type by the constructor. After that, the Value setter
		/// leaves it unchanged, and only the Type setter changes it.
		/// </summary>
		private System.Type type;

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public object Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public System.Type Type
		{
			get { return type; }
			set { type = value; }
		}

		public SQLiteParameter(string parameterName, object value)
		{
			this.name = parameterName;
			this.value = value;

			// A null value has no runtime type, so type stays null. For example, new
			// SQLiteParameter("@id", 5) records Int32, and new SQLiteParameter("@id", null)
			// records nothing.
			if (value != null)
			{
				this.type = this.value.GetType();
			}
		}
	}

	public sealed class SQLiteTransaction
		: IDisposable
	{
		public void Commit()
		{
		}

		void IDisposable.Dispose()
		{
		}

		public void Rollback()
		{
		}
	}

	public class SQLiteParameterCollection
		: IList<SQLiteParameter>
	{
		/// <summary>
		/// The capacity of 3 only presizes the list. Adding a fourth parameter grows it as usual.
		/// </summary>
		private List<SQLiteParameter> parameters = new List<SQLiteParameter>(3);

		public SQLiteParameterCollection()
			: base()
		{
		}

		#region IList<SQLiteParameter> implementation
		public int IndexOf(SQLiteParameter item)
		{
			return this.parameters.IndexOf(item);
		}

		public void Insert(int index, SQLiteParameter item)
		{
			this.parameters.Insert(index, item);
		}

		public void RemoveAt(int index)
		{
			this.parameters.RemoveAt(index);
		}

		public SQLiteParameter this[int index]
		{
			get
			{
				return this.parameters[index];
			}
			set
			{
				this.parameters[index] = value;
			}
		}

		public void Add(SQLiteParameter item)
		{
			this.parameters.Add(item);
		}

		public void Clear()
		{
			this.parameters.Clear();
		}

		public bool Contains(SQLiteParameter item)
		{
			return this.parameters.Contains(item);
		}

		public void CopyTo(SQLiteParameter[] array, int arrayIndex)
		{
			this.parameters.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get { return this.parameters.Count; }
		}

		public bool IsReadOnly
		{
			// Always false, since Add, Insert, Remove, Clear and the indexer setter all write
			// through to the inner list.
			get { return false; }
		}

		public bool Remove(SQLiteParameter item)
		{
			return this.parameters.Remove(item);
		}

		public IEnumerator<SQLiteParameter> GetEnumerator()
		{
			return this.parameters.GetEnumerator();
		}
		#endregion

		#region IEnumerable implementation
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.parameters.GetEnumerator();
		}
		#endregion
	}
}
