/*
 * Loads the authorized, cancelled and closed manifests of one company, branch and series into the
 * summary grid, optionally limited to a manifest number range. It adds _gridResumo to the lot
 * summary panel, then reads the rows from coml_mdfe and appends one grid row per record with its
 * check cell ticked. It also overrides Dispose to release the form's components container.
 */
using System;
using System.Data;
using System.Data.OracleClient;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;


namespace QuavoVex
{
    public partial class FormEnvioNF : Form
    {
        #region BuscarNFautorizadas_data
        private void BuscarNFautorizadas_data(int notainicial, int notafinal)
        {
            Resumo();
            painelResumoNFeLote.Controls.Add(_gridResumo);
            Classe.Sessao = _sessaoAmbiente;
            OracleConnection tmp_sql_cnn = Classe.ConexaoBanco();

            OracleCommand tmp_sql_cmd = new OracleCommand();
            tmp_sql_cmd.Connection = tmp_sql_cnn;
            tmp_sql_cmd.CommandType = CommandType.Text;
            // A bound of 0 disables that side of the range, so (0, 50) returns manifests up to 50
            // and (0, 0) returns every match. Only rows with a protocolo and situacao 0, 1 or 2
            // qualify, ordered by manifesto. Example obs: LOTE_NUMERO null, situacao 1, impressa
            // 'S' gives "Lote Nº: 0.   Cancelado.   Impressa: Sim.".
            tmp_sql_cmd.CommandText = "select n.manifesto, n.serie, to_char(n.data_emissao, 'DD/MM/YYYY') emissao, "+
                  " chave_mdfe,'Lote Nº: '||nvl(n.LOTE_NUMERO,0) ||'.   '||decode(n.situacao,0,'Autorizado',1,'Cancelado',2,'Encerrado')||'.   '||Decode(n.impressa,'S', 'Impressa: Sim.', 'Impressa: Não.')obs,"+
                  " nvl(impressa, 'N') impressa, nvl(mdfe_autorizada, 'N') mdfe_autorizada from coml_mdfe n "+
                  " where n.empresa  = :p_empresa "+
                  " and n.filial   = :p_filial "+
                  " and n.serie    = :p_serie"+
                  " and (n.manifesto >= :p_nota_inicial or :p_nota_inicial = 0) "+
                  " and (n.manifesto <= :p_nota_final or :p_nota_final = 0) "+
                  " and n.situacao in(0,1,2) "+
                  " and n.protocolo is not null " +
                  " order by 1";

            tmp_sql_cmd.Parameters.Add("p_empresa", OracleType.Number, 3).Value = _empresa;
            tmp_sql_cmd.Parameters.Add("p_filial", OracleType.Number, 3).Value = _filial;
            tmp_sql_cmd.Parameters.Add("p_nota_inicial", OracleType.Number, 10).Value = notainicial;
            tmp_sql_cmd.Parameters.Add("p_nota_final", OracleType.Number, 10).Value = notafinal;
            // The series comes straight from the txtSerieLote text box.
            tmp_sql_cmd.Parameters.Add("p_serie", OracleType.VarChar, 2).Value = txtSerieLote.Text;

            OracleDataReader rs;
            try
            {
                tmp_sql_cnn.Open();
                rs = Classe.DBReader();
                rs = tmp_sql_cmd.ExecuteReader();
                while (rs.Read())
                {
                    // The PDF button is enabled only once at least one row is read; with no rows
                    // its state is left as it was.
                    btGerarPDFlote.Enabled = true;
                    // The doubled tab leaves one blank cell between the key and obs.
                    _gridResumo.AddItem(rs["manifesto"] + "\t" + rs["emissao"] + "\t" + rs["chave_mdfe"] + "\t\t" + rs["obs"] + "\t" + rs["impressa"]);
                    // Rows.Count - 1 is the row just added, so each new row starts with its column
                    // 3 check ticked.
                    _gridResumo.SetCellCheck(_gridResumo.Rows.Count - 1, 3, CheckEnum.Checked);
                }
            }
            catch (Exception ex)
            {
                tmp_sql_cmd.Dispose();
                tmp_sql_cnn.Close();
                tmp_sql_cnn.Dispose();

                // Rows added before the failure stay in the grid.
                MessageBox.Show("Não foi possível obter o intervalo de Manifestos.\n\n" + ex.Message, "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                tmp_sql_cmd.Dispose();
                tmp_sql_cnn.Close();
                tmp_sql_cnn.Dispose();
            }
        }




        #endregion

        #region Funções de PAINEL LOTE ##############################################################################################

        protected override void Dispose(bool disposing)
        {
            // The components container is released only on an explicit dispose, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



        #endregion

    }
}
