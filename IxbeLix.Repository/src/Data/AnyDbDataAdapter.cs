/*
 * Creates the provider's data adapter for a wrapped command. It derives the adapter type name from
 * the command's ToString text and creates that type from the command's assembly, passing the
 * command as the constructor argument.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;

namespace IxbeLix.Repository.Data
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class AnyDbDataAdapter
    {
        public AnyDbDataAdapter(AnyDbCommand anyDbCommand)
        {
            _anyDbCommand = anyDbCommand;

            string dataAdapterTypeName = GetDataAdapterType(anyDbCommand.DbCommand.ToString(), _anyDbCommand.AnyDbConnection.AnyDbType);

            if (dataAdapterTypeName != String.Empty)
            {
                // Looked up in the command's own assembly, so the adapter type must live beside
                // the command type.
                Type dataAdapterType = Assembly.GetAssembly(anyDbCommand.DbCommand.GetType())
                    .GetType(dataAdapterTypeName);

                _dataAdapter = (IDataAdapter)Activator.CreateInstance(dataAdapterType,
                    _anyDbCommand.DbCommand);
            }
        }

        public IDataAdapter DataAdapter
        {
            get
            {
                return _dataAdapter;
            }
        }

        private string GetDataAdapterType(string dbCommand, AnyDbType dbType)
        {
            Regex rx = new Regex("Command");
            Match m = rx.Match(dbCommand);

            if (m.Success)
            {
                // Each occurrence of Command in the text becomes DataAdapter: if ToString gives
                // System.Data.SqlClient.SqlCommand, the result is
                // System.Data.SqlClient.SqlDataAdapter.
                return dbCommand.Replace(m.Result("$0"), "DataAdapter");
            }

            // Text without Command throws, with a message naming the connection's AnyDbType.
            throw new ApplicationException("Invalid AnyDbType: " + _anyDbCommand.AnyDbConnection.AnyDbType.ToString());
        }

        private AnyDbCommand _anyDbCommand;
        private IDataAdapter _dataAdapter;
    }
}
