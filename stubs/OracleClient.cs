// Stand-in for Oracle's client, System.Data.OracleClient, over Npgsql and PostgreSQL with orafce
// (the stand-in for the Oracle server). Only the types and members the program calls.
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace System.Data.OracleClient
{
    public enum OracleType { Blob, Clob, Cursor, Number, VarChar }

    public enum OracleLobOpenMode { ReadOnly = 1, ReadWrite = 2 }

    public sealed class OracleException : Exception
    {
        internal OracleException(Exception erro) : base(erro.Message, erro) { }

        internal OracleException(string mensagem) : base(mensagem) { }
    }

    public sealed class OracleConnection : IDisposable
    {
        internal readonly NpgsqlConnection Npg;

        private bool _descartada;

        public OracleConnection(string connectionString)
        {
            // Data Source no formato do Oracle: servidor:porta/banco
            var cs = new DbConnectionStringBuilder { ConnectionString = connectionString };
            // Only host[:port]/database is understood. A missing port gives 5432 rather than
            // Oracle's 1521, and a net service name leaves host and database empty.
            var origem = Regex.Match(cs["Data Source"].ToString(), @"^([^:/]+)(?::(\d+))?/(.+)$");
            // Pooling is off here, unlike the Oracle client, which pools connections by default.
            Npg = new NpgsqlConnection(new NpgsqlConnectionStringBuilder
            {
                Host = origem.Groups[1].Value,
                Port = origem.Groups[2].Success ? int.Parse(origem.Groups[2].Value) : 5432,
                Database = origem.Groups[3].Value,
                Username = cs["User Id"].ToString(),
                Password = cs["Password"].ToString(),
                Pooling = false
            }.ToString());
        }

        public ConnectionState State => _descartada ? ConnectionState.Closed : Npg.State;

        public void Open()
        {
            try { Npg.Open(); }
            catch (Exception e) when (e is NpgsqlException || e is IOException) { throw new OracleException(e); }
        }

        public void Close()
        {
            if (!_descartada) Npg.Close();
        }

        public void Dispose()
        {
            Close();
            _descartada = true;
        }

        public OracleCommand CreateCommand() => new OracleCommand { Connection = this };

        public OracleTransaction BeginTransaction() => new OracleTransaction(Npg.BeginTransaction());
    }

    public sealed class OracleTransaction : IDisposable
    {
        internal readonly NpgsqlTransaction Npg;

        internal OracleTransaction(NpgsqlTransaction transacao) { Npg = transacao; }

        public void Commit() => Npg.Commit();

        public void Dispose() => Npg.Dispose();
    }

    public sealed class OracleParameter
    {
        public OracleParameter(string name, OracleType oracleType)
        {
            ParameterName = name;
            OracleType = oracleType;
        }

        public string ParameterName { get; set; }

        public OracleType OracleType { get; set; }

        /// <summary>
        /// Size is kept but never passed on to the server command.
        /// </summary>
        public int Size { get; set; }

        public object Value { get; set; }

        public ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        internal string Nome => ParameterName.TrimStart(':');

        // Sem tipo: o PostgreSQL deduz o tipo pelo uso, como o Oracle converte implicitamente.
        internal NpgsqlParameter ParaNpgsql()
        {
            object valor = Value is OracleLob lob ? lob.Conteudo() : Value;
            if (valor == null || valor == DBNull.Value)
                return new NpgsqlParameter(Nome, NpgsqlDbType.Unknown) { Value = DBNull.Value };
            if (valor is byte[])
                return new NpgsqlParameter(Nome, NpgsqlDbType.Bytea) { Value = valor };
            return new NpgsqlParameter(Nome, NpgsqlDbType.Unknown) { Value = Convert.ToString(valor, CultureInfo.InvariantCulture) };
        }
    }

    public sealed class OracleParameterCollection : List<OracleParameter>
    {
        public OracleParameter Add(string name, OracleType type, int size)
        {
            return Add(new OracleParameter(name, type) { Size = size });
        }

        public OracleParameter Add(string name, OracleType type) => Add(new OracleParameter(name, type));

        public new OracleParameter Add(OracleParameter parameter)
        {
            base.Add(parameter);
            return parameter;
        }

        public OracleParameter AddWithValue(string name, object value)
        {
            return Add(new OracleParameter(name, OracleType.VarChar) { Value = value });
        }
    }

    public sealed class OracleLob
    {
        private readonly MemoryStream _dados = new MemoryStream();

        internal OracleLob(OracleType tipo) { LobType = tipo; }

        public OracleType LobType { get; }

        /// <summary>
        /// BeginBatch and EndBatch do nothing, and Write only buffers in memory. The bytes reach
        /// the server only when the LOB is later passed as a parameter value, unlike Oracle, where
        /// writing goes to the server-side LOB.
        /// </summary>
        public void BeginBatch(OracleLobOpenMode mode) { }

        public void Write(byte[] buffer, int offset, int count) => _dados.Write(buffer, offset, count);

        public void EndBatch() { }

        // CLOB: texto gravado em UTF-16, como o programa o escreve; BLOB: os bytes.
        internal object Conteudo()
        {
            return LobType == OracleType.Clob ? (object)Encoding.Unicode.GetString(_dados.ToArray()) : _dados.ToArray();
        }
    }

    public sealed class OracleCommand : IDisposable
    {
        // O único PL/SQL aceito: blocos que só criam LOBs temporários e os devolvem nos parâmetros.
        private static readonly Regex BlocoLobTemporario = new Regex(
            @"^declare(\s+\w+\s+[bc]lob;)+\s*begin(\s*dbms_lob\.createtemporary\(\w+,\s*false,\s*0\);\s*:\w+\s*:=\s*\w+;)+\s*end;$",
            RegexOptions.IgnoreCase);

        public OracleCommand() { }

        public OracleCommand(string commandText) { CommandText = commandText; }

        public OracleCommand(string commandText, OracleConnection connection) : this(commandText) { Connection = connection; }

        public OracleConnection Connection { get; set; }

        public string CommandText { get; set; }

        public CommandType CommandType { get; set; } = CommandType.Text;

        public OracleTransaction Transaction { get; set; }

        public OracleParameterCollection Parameters { get; } = new OracleParameterCollection();

        public int ExecuteNonQuery()
        {
            string texto = CommandText.Trim();
            if (texto.StartsWith("declare", StringComparison.OrdinalIgnoreCase) || texto.StartsWith("begin", StringComparison.OrdinalIgnoreCase))
            {
                if (!BlocoLobTemporario.IsMatch(texto))
                    throw new OracleException("ORA-06550: bloco PL/SQL não suportado pelo banco substituto");
                // A matching block is never sent to the server: each non-input parameter just gets
                // a new, empty OracleLob of its OracleType, and -1 is returned.
                foreach (OracleParameter p in Parameters.Where(p => p.Direction != ParameterDirection.Input))
                    p.Value = new OracleLob(p.OracleType);
                return -1;
            }
            using (NpgsqlCommand comando = ComandoNpgsql())
            {
                try { return comando.ExecuteNonQuery(); }
                catch (NpgsqlException e) { throw new OracleException(e); }
            }
        }

        public OracleDataReader ExecuteReader()
        {
            try { return new OracleDataReader(ComandoNpgsql().ExecuteReader()); }
            catch (NpgsqlException e) { throw new OracleException(e); }
        }

        /// <summary>
        /// Does nothing here, as does the adapter's Dispose.
        /// </summary>
        public void Dispose() { }

        // Procedimento com cursor de saída: a função de mesmo nome, chamada com os demais parâmetros por nome.
        internal NpgsqlCommand ComandoNpgsql()
        {
            List<OracleParameter> entrada = Parameters.Where(p => p.OracleType != OracleType.Cursor).ToList();
            string sql = CommandType == CommandType.StoredProcedure
                ? "select * from " + CommandText + "(" + string.Join(", ", entrada.Select(p => p.Nome + " => :" + p.Nome)) + ")"
                : CommandText;
            var comando = new NpgsqlCommand(sql, Connection.Npg, Transaction?.Npg);
            foreach (OracleParameter p in entrada)
                comando.Parameters.Add(p.ParaNpgsql());
            return comando;
        }
    }

    public sealed class OracleDataReader
    {
        private readonly DbDataReader _leitor;

        internal OracleDataReader(DbDataReader leitor) { _leitor = leitor; }

        public object this[string name] => _leitor[name];

        public object this[int i] => _leitor[i];

        public bool Read()
        {
            try { return _leitor.Read(); }
            catch (NpgsqlException e) { throw new OracleException(e); }
        }
    }

    public sealed class OracleDataAdapter : IDisposable
    {
        public OracleDataAdapter() { }

        public OracleDataAdapter(OracleCommand selectCommand) { SelectCommand = selectCommand; }

        public OracleCommand SelectCommand { get; set; }

        public int Fill(DataTable dataTable)
        {
            bool abriu = SelectCommand.Connection.State != ConnectionState.Open;
            if (abriu) SelectCommand.Connection.Open();
            try
            {
                using (var adaptador = new NpgsqlDataAdapter(SelectCommand.ComandoNpgsql()))
                    return adaptador.Fill(dataTable);
            }
            catch (NpgsqlException e) { throw new OracleException(e); }
            finally { if (abriu) SelectCommand.Connection.Close(); }
        }

        public int Fill(DataSet dataSet, string srcTable)
        {
            if (!dataSet.Tables.Contains(srcTable)) dataSet.Tables.Add(srcTable);
            return Fill(dataSet.Tables[srcTable]);
        }

        public void Dispose() { }
    }
}
