/*
 * Two small name/value holder classes, plus static helpers that build SqlClient objects from
 * general DbConnection, DbCommand and DbTransaction arguments. The helpers cast those arguments,
 * so callers must pass the SqlClient types or the cast throws InvalidCastException.
 */
using Norletia;
using FenviNia;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace FenviNia
{
	class NamedValue {
		internal string Alias, Value;

		internal NamedValue(string _alias, string value)
		{
			this.Alias	= _alias;
			this.Value	= value;
		}

	}

	class PriceItem
	{
		internal string	Name;
		internal decimal	Amount;

		internal PriceItem(string name, decimal amount)
		{
			this.Name	= name;
			this.Amount	= amount;
		}

	}

	internal static class DbCommands
	{

		internal static void HandleException(Exception exception)
		{
		}

		internal static SqlConnection CreateConnection(string connectionString, bool option)
		{
			return new SqlConnection(connectionString);
		}

		internal static SqlCommand CreateCommand(string commandText, DbConnection connection, DbTransaction transaction)
		{
			return new SqlCommand(commandText, (SqlConnection)connection, (SqlTransaction)transaction);
		}

		internal static SqlCommand CreateCommand(string commandText, DbConnection connection)
		{
			return new SqlCommand(commandText, (SqlConnection)connection);
		}

		internal static DbDataAdapter CreateAdapter(DbCommand command)
		{
			return new SqlDataAdapter((SqlCommand)command);
		}

		/// <summary>
		/// The type check guards the cast: any other connection type yields 0 instead of a
		/// SqlException number.
		/// </summary>
		internal static int GetErrorNumber(DbConnection connection, DbException exception)
		{

			if (connection.GetType() == typeof(SqlConnection) ) {
				return ((SqlException)exception).Number;
			} else {
				return 0;
			}

		}

		/// <summary>
		/// The @ prefix is added here, so name is passed without it; type must be an int value of
		/// SqlDbType.
		/// </summary>
		internal static void AddParameter(DbCommand command, string name, int type, int size, object value)
		{

			((SqlCommand)command).Parameters.Add("@" + name, (SqlDbType)type, size).Value = value;

		}

		/// <summary>
		/// Returns NVarChar whatever connection is passed.
		/// </summary>
		internal static int GetStringDbType(DbConnection connection)
		{
			return (int)SqlDbType.NVarChar;
		}

		internal static int GetCommandTimeout(DbConnection connection)
		{

			return 22;

		}

	}

}
