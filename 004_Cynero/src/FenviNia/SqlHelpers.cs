/*
 * Builds SQL statements as concatenated text and runs them through AppHelper. ConditionBuilder
 * gathers equality and raw conditions that end up in one WHERE clause joined by AND. SelectBuilder
 * adds a column list or COUNT, then loads DataRecord objects or deletes. RecordBuilder keeps each
 * value twice, once for INSERT and once for UPDATE, and can hold extra rows and named parameters.
 * Save picks delete-then-insert, insert or update according to DocumentKind. SQL is built only
 * when a load, delete or save method runs, so every condition and value must be set before that
 * call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace FenviNia {
	internal class LiteralPair
	{
		internal string Key;
		internal string Value;
		/// <summary>
		/// Removes at most one trailing and then one leading single quote, and only when the text
		/// has two or more characters. For example, "'abc'" and "'abc" both become "abc", and "''"
		/// becomes empty after the second check. A lone "'" is returned unchanged, and null text
		/// throws on Length.
		/// </summary>
		internal static string TrimQuotes(string text)
		{
			if (text.Length >= 2)
				{
				if (text.Substring(text.Length - 1, 1) == "'")
					{
					text = text.Remove(text.Length - 1);
				}
				if (text.Substring(0, 1) == "'")
					{
					text = text.Remove(0, 1);
				}
			}
			return text;
		}
		/// <summary>
		/// Only Value is trimmed; Key is kept exactly as given.
		/// </summary>
		internal LiteralPair(string key,string value)
		{
			Key = key;
			Value = TrimQuotes(value);
		}
	}
	internal class ConditionBuilder
	{
		internal string TableName;
		/// <summary>
		/// Conditions appear in the WHERE clause in the order they were added, and duplicates are
		/// kept.
		/// </summary>
		List<string> conditions = new List<string>();
		internal ConditionBuilder(string tableName)
		{
			TableName = tableName;
		}
		/// <summary>
		/// String values pass through AppHelper.ToSqlLiteral before being stored, while the int and
		/// decimal overloads write the number as bare text.
		/// </summary>
		internal ConditionBuilder WhereEquals(string column,string value)
		{
			AddEquality(column,AppHelper.ToSqlLiteral(value));
			return this;
		}
		internal ConditionBuilder WhereEquals(string column,int value)
		{
			AddEquality(column,Convert.ToString(value));
			return this;
		}
		internal ConditionBuilder WhereEquals(string column,decimal value)
		{
			// Invariant culture makes 1.5m come out as "1.5" whatever the current culture's
			// decimal separator is.
			AddEquality(column,Convert.ToString(value,System.Globalization.CultureInfo.InvariantCulture));
			return this;
		}
		/// <summary>
		/// The column-typed overloads take only the column's Name and forward to the string-keyed
		/// versions, so the value's C# type decides its formatting.
		/// </summary>
		internal ConditionBuilder WhereEquals(TextColumn column,string value)
		{
			return WhereEquals(column.Name,value);
		}
		/// <summary>
		/// A RegistryEntry is compared by its GetKey() string, which goes through the string
		/// overload.
		/// </summary>
		internal ConditionBuilder WhereEquals(EnumMember column,RegistryEntry value)
		{
			return WhereEquals(column.Name,value.GetKey());
		}
		internal ConditionBuilder WhereEquals(IntColumn column,int value)
		{
			return WhereEquals(column.Name,value);
		}
		internal ConditionBuilder WhereEquals(DecimalColumn column,decimal value)
		{
			return WhereEquals(column.Name,value);
		}
		/// <summary>
		/// Stores "column = value" with the value inserted verbatim. WhereEquals("Id", 5) therefore
		/// adds "Id = 5", and raw text passed here must already be valid SQL.
		/// </summary>
		internal ConditionBuilder AddEquality(string column,string value)
		{
			conditions.Add(column + " = " + value);
			return this;
		}
		internal ConditionBuilder WhereRaw(string condition)
		{
			conditions.Add(condition);
			return this;
		}
		/// <summary>
		/// With no conditions the result is empty, so a DELETE or UPDATE built from it covers every
		/// row of the table. With "A = 1" and "B = 2" it gives " WHERE A = 1 AND B = 2".
		/// </summary>
		protected string BuildWhereClause()
		{
			if (conditions.Count==0)
			{
				return "";
			}
			return " WHERE " + AppHelper.JoinStrings(conditions," AND ");
		}
	}
	internal class SelectBuilder:ConditionBuilder
	{
		/// <summary>
		/// DefaultTable is shared by every SelectBuilder. CountColumn ties a column named Count to
		/// it, matching the alias that SelectCount adds.
		/// </summary>
		internal static TableDefinition DefaultTable = new TableDefinition();
		internal static IntColumn CountColumn = new IntColumn(DefaultTable,"Count");
		/// <summary>
		/// Set by SelectCount. It makes FromRow describe rows with DefaultTable instead of the
		/// caller's table.
		/// </summary>
		bool isCount;
		List<string> columns = new List<string>();
		internal SelectBuilder(string tableName):base(tableName)
		{
		}
		internal static SelectBuilder Create(string tableName)
		{
			return new SelectBuilder(tableName);
		}
		/// <summary>
		/// Each call appends names, so repeated calls accumulate, and nothing is deduplicated.
		/// </summary>
		internal SelectBuilder SelectColumns(params FormField[] fields)
		{
			foreach (FormField field in fields)
			{
				columns.Add(field.Name);
			}
			return this;
		}
		internal SelectBuilder SelectColumns(TableDefinition table)
		{
			foreach (FormField field in table.Fields)
			{
				columns.Add(field.Name);
			}
			return this;
		}
		/// <summary>
		/// Appends to the column list rather than replacing it, so columns chosen earlier stay
		/// ahead of COUNT.
		/// </summary>
		internal SelectBuilder SelectCount()
		{
			isCount = true;
			columns.Add("COUNT(*) as Count");
			return this;
		}
		string BuildSelect()
		{
			// Columns Id and Name on table T with condition Id = 1 give "SELECT Id, Name FROM T
			// WHERE Id = 1".
			return "SELECT " + AppHelper.JoinStrings(columns,", ") + " FROM " + TableName + " " + BuildWhereClause();
		}
		string BuildDelete()
		{
			return "DELETE FROM " + TableName + " " + BuildWhereClause();
		}
		internal DataRecord LoadFirst(DbConnection connection,TableDefinition table)
		{
			return LoadFirst(connection,table,false);
		}
        /// <summary>
        /// Runs the DELETE with the current conditions; the result of ExecuteQuery is not returned
        /// to the caller.
        /// </summary>
        internal void Delete(DbConnection connection)
        {
            AppHelper.ExecuteQuery(connection, BuildDelete() + " ");
        }
		/// <summary>
		/// Uses only the first row AppHelper returns and yields null when there is none, so callers
		/// must check for null.
		/// </summary>
		internal DataRecord LoadFirst(DbConnection connection,TableDefinition table,bool flag)
		{
            DataRow row = AppHelper.GetFirstRow(connection, BuildSelect() + " ");
			if (row!=null)
			{
				return FromRow(row,table,flag);
			}
			return null;
		}
		internal DataRecord FromRow(DataRow row,TableDefinition table,bool flag)
		{
			return new DataRecord(isCount ? DefaultTable : table,row,flag);
		}
		/// <summary>
		/// Always returns a list, which is empty when GetTable gives null or no rows. Unlike
		/// FromRow, it keeps the given table even after SelectCount and always passes false.
		/// </summary>
		internal List<DataRecord> LoadAll(DbConnection connection,TableDefinition table)
		{
            DataTable result =AppHelper.GetTable(connection,BuildSelect() + " ");
            List<DataRecord> records = new List<DataRecord>();
			if (result != null)
			{
                foreach( DataRow row in result.Rows)
				{
					records.Add(new DataRecord(table,row,false));
				}
			}
			return records;
		}
	}
	internal class RecordBuilder:ConditionBuilder
	{
		/// <summary>
		/// When true, Save deletes the rows matching the conditions before inserting, and
		/// BuildInsert leaves this builder out once other rows exist.
		/// </summary>
		internal bool replaceExisting;
		List<string> columnNames = new List<string>();
		/// <summary>
		/// columnValues is index-aligned with columnNames; SetColumn keeps the two aligned by
		/// replacing values in place.
		/// </summary>
		List<string> columnValues = new List<string>();
		/// <summary>
		/// assignments is aligned with assignmentColumns. Each entry is either "column = value" or
		/// a raw fragment copied from another builder.
		/// </summary>
		List<string> assignments = new List<string>();
		List<string> assignmentColumns = new List<string>();
		/// <summary>
		/// Filled with Dictionary.Add, so calling SetParameter twice for the same column throws
		/// ArgumentException.
		/// </summary>
		Dictionary<string,string> parameters = new Dictionary<string,string>();
        /// <summary>
        /// Extra builders for a multi-row INSERT. AddRow fills it, and BuildInsert may append this
        /// builder as well.
        /// </summary>
        List<RecordBuilder> rows = new List<RecordBuilder>();
		internal RecordBuilder(string tableName):base(tableName)
		{
		}
		internal static RecordBuilder Create(string tableName)
		{
			return new RecordBuilder(tableName);
		}
		internal RecordBuilder Set(string column, string value)
		{
			SetValue(column, AppHelper.ToSqlLiteral(value));
			return this;
		}
		internal RecordBuilder SetParameter(string column, string value)
		{
			SetValue(column,"@" + column);
			parameters.Add(column,value);
			return this;
		}
		internal RecordBuilder Set(IntColumn column,int value)
		{
			return Set(column.Name,value);
		}
		internal RecordBuilder Set(DateColumn column,DateTime value)
		{
            return Set(column.Name,value);
		}
		internal RecordBuilder Set(TextColumn column,string value)
		{
			return Set(column.Name,value);
		}
		internal RecordBuilder SetParameter(ParameterColumn column,string value)
		{
			return SetParameter(column.Name,value);
		}
		internal RecordBuilder Set(EnumMember column,RegistryEntry value)
		{
			return Set(column.Name, value.GetKey());
		}
		/// <summary>
		/// Copies the source's column values, and its assignments as raw text, overwriting
		/// same-named columns here. Parameters, conditions and extra rows are not copied.
		/// </summary>
		internal RecordBuilder CopyFrom(RecordBuilder source)
		{
			for (int i = 0; i < source.columnNames.Count; i++)
			{
				SetColumn(source.columnNames[i],source.columnValues[i]);
			}
			for (int j = 0; j < source.assignmentColumns.Count; j++)
			{
				SetAssignment(source.assignmentColumns[j],source.assignments[j],true);
			}
			return this;
		}
		/// <summary>
		/// Skips DBNull values and routes each field by FieldType to the matching Set overload. A
		/// field whose Column is -1 goes through SetParameter instead of the text Set.
		/// </summary>
		internal RecordBuilder SetFromRecord(DataRecord record)
		{
			foreach (FormField field in record.Fields)
			{
				object value = field.GetValue(record);
                string column = field.Name;
				if (value !=System.DBNull.Value)
				{
					if (field.FieldType == ServiceMode.Date)
					{
                        Set(column,(DateTime)value);
					}
					if (field.FieldType == ServiceMode.Decimal)
					{
                        Set(column,(decimal)value);
					}
					if (field.FieldType == ServiceMode.Integer)
					{
                        Set(column,(int)value);
					}
					if (field.Column == -1)
					{
                        SetParameter(column,(string)value);
					}
					else if (field.FieldType == ServiceMode.Text)
					{
                        Set(column,(string)value);
					}
				}
			}
			return this;
		}
		internal RecordBuilder Set(DecimalColumn column,decimal value)
		{
			return Set(column.Name,value);
		}
		internal RecordBuilder Set(string column,int value)
		{
			SetValue(column,Convert.ToString(value));
			return this;
		}
		internal RecordBuilder Set(string column,decimal value)
		{
			SetValue(column,Convert.ToString(value,System.Globalization.CultureInfo.InvariantCulture));
			return this;
		}
		internal RecordBuilder Set(string column,DateTime value)
		{
			// The date is formatted without fractional seconds or offset, then passed as a string,
			// so it is quoted by ToSqlLiteral.
			Set(column,value.ToString("yyyy-MM-ddTHH:mm:ss"));
			return this;
		}
		/// <summary>
		/// Writes to both lists, so one value serves the INSERT and the UPDATE.
		/// </summary>
		internal RecordBuilder SetValue(string column,string value)
		{
			SetColumn(column,value);
			SetAssignment(column,value,false);
			return this;
		}
		/// <summary>
		/// Setting a column again replaces its value rather than adding a second entry. Set("A",1)
		/// followed by Set("A",2) leaves a single column A with "2".
		/// </summary>
		internal RecordBuilder SetColumn(string column,string value)
		{
			int index = columnNames.IndexOf(column);
			if (index >= 0)
			{
				columnValues[index] = value;
			}
			else
			{
				columnNames.Add(column);
				columnValues.Add(value);
			}
			return this;
		}
		/// <summary>
		/// With isRaw the value is stored as the whole fragment; otherwise it is prefixed with
		/// "column = ".
		/// </summary>
		internal RecordBuilder SetAssignment(string column,string value,bool isRaw)
		{
			int index = assignmentColumns.IndexOf(column);
			if (index >= 0)
			{
				assignments[index] = isRaw ? value : column + " = " + value;
			}
			else
			{
				assignmentColumns.Add(column);
				if (isRaw)
				{
					assignments.Add(value);
				}
				else
				{
					assignments.Add(column + " = " + value);
				}
			}
			return this;
		}
		/// <summary>
		/// Column names come from rows[0] alone, so every row must set the same columns in the same
		/// order. Suppose this builder has A=1, AddRow() is called, and the new row gets
		/// Set("A",2). Then rows becomes [row, this] and the result is "INSERT INTO T (A) VALUES
		/// (2), (1)". With replaceExisting, only "(2)" is inserted.
		/// </summary>
		string BuildInsert()
		{
            if (!rows.Contains(this) && (!replaceExisting || rows.Count == 0))
			{
                rows.Add(this);
			}
            if (rows.Count == 0)
			{
				return "";
			}
            string sql = "INSERT INTO " + TableName + " (" + AppHelper.JoinStrings(rows[0].columnNames,", ") + ") VALUES ";
			List<string> valueLists = new List<string>();
            foreach (RecordBuilder row in rows)
			{
				valueLists.Add("(" + AppHelper.JoinStrings(row.columnValues,", ") + ")");
			}
			sql += AppHelper.JoinStrings(valueLists,", ");
			return sql;
		}
		/// <summary>
		/// Uses only this builder's assignments; extra rows are ignored. BuildWhereClause supplies
		/// its own leading space.
		/// </summary>
		string BuildUpdate()
		{
			return "UPDATE " + TableName + " SET " + AppHelper.JoinStrings(assignments,", ") + BuildWhereClause();
		}
		string BuildDelete()
		{
			return "DELETE FROM " + TableName + BuildWhereClause();
		}
		internal bool Save(DbConnection connection,DocumentKind kind)
		{
			return Save(connection,kind,false);
		}
		internal bool Save(DbConnection connection,DocumentKind kind,bool dryRun)
		{
			return Save(connection,null,kind,dryRun);
		}
		/// <summary>
		/// In a dry run nothing executes. Insert then returns false, while Update and
		/// InsertOrUpdate return true through the update branch.
		/// </summary>
		internal bool Save(DbConnection connection,DbTransaction transaction,DocumentKind kind,bool dryRun)
		{
			bool saved = false;
            // Parameters cannot be reported in a dry run, so the method reports through
            // ReportMessage and stops before any SQL is built.
            if (dryRun && parameters.Count > 0)
			{
				AppHelper.ReportMessage("",true);
				return false;
			}
			if (kind == DocumentKind.Insert || kind == DocumentKind.InsertOrUpdate)
			{
				bool deleteFailed = false;
				if (replaceExisting)
				{
					string deleteSql = BuildDelete();
					if (!dryRun)
					{
						if (transaction == null)
						{
							deleteFailed = !AppHelper.ExecuteQuerySafe(connection,deleteSql);
						}
						else
						{
							deleteFailed = !AppHelper.ExecuteCommand(connection,transaction,deleteSql,false);
						}
					}
				}
				// A failed delete skips the insert, which leaves saved false and lets
				// InsertOrUpdate try an UPDATE.
				if (deleteFailed)
				{
					saved = false;
				}
				else
				{
					string insertSql = BuildInsert();
					if (insertSql == "")
					{
						// An empty INSERT counts as success and nothing runs.
						return true;
					}
					if (!dryRun)
					{
						if (transaction == null)
						{
                            saved = AppHelper.ExecuteQueryWithParams(connection, insertSql, parameters);
						}
						else
						{
							saved = AppHelper.ExecuteCommand(connection,transaction,insertSql,false,parameters);
						}
					}
				}
			}
			// A failed or skipped insert falls back to UPDATE for Update and InsertOrUpdate.
			if (!saved)
			{
				if (kind == DocumentKind.Update || kind == DocumentKind.InsertOrUpdate)
				{
					string updateSql = BuildUpdate();
					if (!dryRun)
					{
						if (transaction == null)
						{
							saved = AppHelper.ExecuteQueryWithParams(connection,updateSql, parameters);
						}
						else
						{
							saved = AppHelper.ExecuteCommand(connection,transaction,updateSql,true,parameters);
						}
					}
					else
					{
						saved = true;
					}
				}
			}
			return saved;
		}
		/// <summary>
		/// The new row starts with this builder's current column values and is returned so the
		/// caller can change it. Conditions, parameters and later changes to this builder are not
		/// copied.
		/// </summary>
		internal RecordBuilder AddRow()
		{
			RecordBuilder row = new RecordBuilder(TableName);
			for (int i = 0; i < columnValues.Count; i++)
			{
				row.SetValue(columnNames[i],columnValues[i]);
			}
			rows.Add(row);
			return row;
		}
		/// <summary>
		/// Turns every current column value into an equality condition and then saves as Insert
		/// with replaceExisting on. For A=1 and B=2 it runs "DELETE FROM T WHERE A = 1 AND B = 2"
		/// and then the INSERT. The result of Save is discarded.
		/// </summary>
		internal void Insert(DbConnection connection)
		{
            for (int i = 0; i < columnValues.Count; i++)
            {
                AddEquality(columnNames[i],columnValues[i]);
            }
            replaceExisting = true;
            Save(connection, DocumentKind.Insert);
        }
    }
}
