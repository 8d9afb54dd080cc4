/*
 * Wraps a database connection and optional transaction, classifies the provider, and on Dispose
 * decides whether to close or dispose the connection. The constructor records whether the
 * connection was already open and whether this wrapper owns it. Dispose uses those two facts
 * either to tear everything down or to return the connection to the state it came in.
 */
using IxbeLix.Common.Exceptions;
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace IxbeLix.Repository.Data
{
    [Serializable]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class AnyDbConnection : IDisposable
    {
        public AnyDbConnection(IDbConnection dbConnection, IDbTransaction dbTransaction)
            : this(dbConnection, dbTransaction, true) { }

        public AnyDbConnection(IDbConnection dbConnection, IDbTransaction dbTransaction, bool oKToDisposeConnection)
        {
            _dbTransaction = dbTransaction;

            // When only a transaction is given, its Connection is used, and a null result still
            // ends in the RuleException below.
            if (dbTransaction != null && dbConnection == null)
            {
                _dbConnection = dbTransaction.Connection;
            }
            else
            {
                _dbConnection = dbConnection;
            }

            if (_dbConnection == null)
            {
                throw new RuleException("Null dbConnection");
            }

            // Captured once here; Dispose relies on it to leave connections that arrived open
            // still open.
            _dbConnectionPassedInOpen = _dbConnection.State == ConnectionState.Open;
            _oKToDisposeConnection = oKToDisposeConnection;

            if (_dbConnection is OleDbConnection)
            {
                _anyDbType = AnyDbType.OleDb;
            }
            else if (_dbConnection is SqlConnection)
            {
                _anyDbType = AnyDbType.SqlClient;
            }
            else if (_dbConnection.GetType().FullName == "Oracle.ManagedDataAccess.Client.OracleConnection")
            {
                _anyDbType = AnyDbType.OracleODPClient;
            }
            else
            {
                _anyDbType = AnyDbType.Other;
            }
        }

        public AnyDbType AnyDbType
        {
            get
            {
                return _anyDbType;
            }
        }

        public IDbConnection DbConnection
        {
            get
            {
                return _dbConnection;
            }
        }

        public IDbTransaction DbTransaction
        {
            get
            {
                return _dbTransaction;
            }
        }

        public void Dispose()
        {
            if (_dbConnection == null)
            {
                return;
            }

            if (_oKToDisposeConnection)
            {
                // Owned path: the transaction is disposed first, then the connection is closed,
                // with any error from Close ignored so the connection is still disposed.
                _dbTransaction?.Dispose();

                if (_dbConnection.State != ConnectionState.Closed)
                {
                    try
                    {
                        _dbConnection.Close();
                    }
                    catch (Exception) { }
                }
                _dbConnection.Dispose();
                return;
            }

            // Borrowed path: a connection that came in closed but is open now is closed again, one
            // that came in open is left open, and neither is disposed.
            if (_dbConnectionPassedInOpen == false)
            {
                if (_dbConnection.State == ConnectionState.Closed)
                {
                    return;
                }

                try
                {
                    _dbConnection.Close();
                }
                catch (Exception) { }
            }
        }

        private AnyDbType _anyDbType;
        private IDbConnection _dbConnection;
        private IDbTransaction _dbTransaction;

        private bool _oKToDisposeConnection;
        private bool _dbConnectionPassedInOpen;
    }
}
