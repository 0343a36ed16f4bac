/*
 * Builds Oracle connections from three environment variables and runs SQL on them.
 * VariaveisAmbiente must run before ConexaoString, which copies the values into DBBanco, DBUsuario
 * and DBSenha. ConexaoBanco and DBRetornaValor read only those properties. ExecutaDML uses a
 * connection the caller passes in, while DBRetornaValor opens and disposes its own.
 */
using System;
using System.Data;
using System.Data.OracleClient;

namespace ClasseBelvebex
{
    /// <summary>
    /// Biblioteca da Belvebex: acesso ao banco de dados da empresa.
    /// As configurações vêm das variáveis de ambiente BELVEBEX_BANCO (servidor:porta/banco),
    /// BELVEBEX_USUARIO e BELVEBEX_SENHA.
    /// </summary>
    public class ClasseBelvebex
    {
        private string _banco = "";

        private string _usuario = "";

        private string _senha = "";

        public string Sessao { get; set; }

        public string DBUsuario { get; set; }

        public string DBSenha { get; set; }

        public string DBBanco { get; set; }

        /// <summary>
        /// An unset variable leaves an empty string, so nothing fails here and the missing value
        /// only surfaces when a connection is opened.
        /// </summary>
        public void VariaveisAmbiente()
        {
            _banco = Environment.GetEnvironmentVariable("BELVEBEX_BANCO") ?? "";
            _usuario = Environment.GetEnvironmentVariable("BELVEBEX_USUARIO") ?? "";
            _senha = Environment.GetEnvironmentVariable("BELVEBEX_SENHA") ?? "";
        }

        public void ConexaoString()
        {
            DBUsuario = _usuario;
            DBSenha = _senha;
            DBBanco = _banco;
        }

        /// <summary>
        /// Each call returns a new, unopened connection that the caller owns. For example, DBBanco
        /// "srv:1521/db", DBUsuario "u" and DBSenha "p" give "Data Source=srv:1521/db;User
        /// Id=u;Password=p".
        /// </summary>
        public OracleConnection ConexaoBanco()
        {
            return new OracleConnection("Data Source=" + DBBanco + ";User Id=" + DBUsuario + ";Password=" + DBSenha);
        }

        public OracleCommand ConexaoComando(string sql)
        {
            return new OracleCommand(sql);
        }

        public OracleDataReader DBReader()
        {
            return null;
        }

        public OracleDataAdapter DBDataAdapter(OracleCommand comando)
        {
            return new OracleDataAdapter(comando);
        }

        /// <summary>
        /// Any exception from Open or the statement becomes false and is lost, and finally closes
        /// the connection in both cases.
        /// </summary>
        public bool ExecutaDML(OracleConnection conexao, string sql)
        {
            try
            {
                conexao.Open();
                new OracleCommand(sql, conexao).ExecuteNonQuery();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                conexao.Close();
            }
        }

        /// <summary>
        /// Returns the first column of the first row as text, or an empty string when there is no
        /// row, and any error propagates.
        /// </summary>
        public string DBRetornaValor(string sql)
        {
            using (OracleConnection conexao = ConexaoBanco())
            {
                conexao.Open();
                OracleDataReader dr = new OracleCommand(sql, conexao).ExecuteReader();
                return dr.Read() ? dr[0].ToString() : "";
            }
        }
    }
}
