/*
 * Issues, cancels and closes electronic cargo manifests, exports cancelled-invoice XML, and reads
 * certificate data for the form's company and branch. Cancellation and closing share one flow. A
 * dialog supplies number and series, a query selects open manifests that have a protocol, and
 * mUtil sends each one to the web service. A success status then updates the row and stores the
 * returned XML in a CLOB inside a transaction. Failures and query results are collected in a
 * FormErroNF grid and shown to the user. Each method takes its own connection and sets
 * Classe.Sessao before calling Classe.ConexaoBanco.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Windows.Forms;

using System.Data.OracleClient;

using QuavoVex;
using MDFe_Util;

using C1.Win.C1FlexGrid;



namespace QuavoVex
{
	/// <summary>
    /// Classe responsável pelo envio de Manifestos de Cargas.
	/// </summary>
	public partial class FormEnvioNF : System.Windows.Forms.Form
	{
        /// <summary>
        /// Asks for an invoice number and series through FormGerarXMLcancelamento, then looks the
        /// invoice up in coml_nota and writes its stored cancellation XML to a file under
        /// _pastaNFE.
        /// </summary>
        private void btGerarXMLCancelamento_Click(object sender, System.EventArgs e)
        {
            FormGerarXMLcancelamento formXmlCancelamento = new FormGerarXMLcancelamento(this);
            formXmlCancelamento.ShowDialog();
            int _notaFiscal = 0;
            string _serie = string.Empty;
            try
            {
                // When the dialog was not confirmed the method returns here, and the finally block
                // still disposes the dialog before leaving.
                if (formXmlCancelamento.flagRetornoCanc)
                {
                    _notaFiscal = formXmlCancelamento.NotaFiscal;
                    _serie = formXmlCancelamento.Serie;
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Não foi possível Gerar o Arquivo XML de Cancelamento." + "\n\n" + ex.Message
                                , "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                formXmlCancelamento.Dispose();
            }

            // Classe.Sessao is assigned before every ConexaoBanco call in this file; keep that
            // order when adding new connections.
            Classe.Sessao = _sessaoAmbiente;
            OracleConnection cn = Classe.ConexaoBanco();
            OracleCommand cmd = new OracleCommand();
            try
            {
                cmd.Connection = cn;
                cmd.CommandType = CommandType.Text;
                // Only authorized invoices ('S') with situacao 1 match, so an invoice that was
                // never cancelled falls into the warning branch below.
                cmd.CommandText =
                "SELECT xml_cancelamento " +
                    "FROM coml_nota " +
                    "WHERE empresa = :p_empresa AND filial = :p_filial " +
                    "AND nfe_autorizada = 'S' AND situacao = 1 " +
                    "AND nota_fiscal = :p_nota_fiscal " +
                    "AND serie = :p_serie";
                cmd.Parameters.AddWithValue(":p_empresa", _empresa);
                cmd.Parameters.AddWithValue(":p_filial", _filial);
                cmd.Parameters.AddWithValue(":p_nota_fiscal", _notaFiscal);
                cmd.Parameters.AddWithValue(":p_serie", _serie);
                cn.Open();
                OracleDataReader dados = cmd.ExecuteReader();

                // Only the first matching row is used; any further rows for the same number and
                // series are ignored.
                if (dados.Read())
                {
                    // No separator is added between _pastaNFE and the folder name, so _pastaNFE
                    // must already end with a path separator for the folder to sit inside it.
                    string pastaXMLCanc = _pastaNFE + @"" + @"XML de Cancelamento";    //Cria uma pasta para armazenar os arquivos XML
                    if (!Directory.Exists(pastaXMLCanc))
                    {
                        Directory.CreateDirectory(pastaXMLCanc);
                    }

                    string nomeArquivo;
                    // For invoice 1234 and series "1", the file is named Canc_1234_1.xml inside
                    // the cancellation folder.
                    nomeArquivo = pastaXMLCanc + @"\" + "Canc_" + _notaFiscal + @"_" + _serie + @".xml";    //Caminho para salvar o arquivo XML
                    // FileMode.Create overwrites an earlier export of the same invoice, and
                    // Encoding.UTF8 makes the writer emit a byte-order mark before the XML.
                    FileStream arquivo = new FileStream(nomeArquivo, FileMode.Create);
                    StreamWriter escreveFisico = new StreamWriter(arquivo, System.Text.Encoding.UTF8);
                    // A NULL column comes back as DBNull, whose ToString is an empty string, so
                    // the file is then created empty.
                    escreveFisico.Write(dados[0].ToString());    // campo no banco que contém o clob
                    escreveFisico.Flush();
                    escreveFisico.Close();
                    arquivo.Close();

                    MessageBox.Show("Arquivo XML de Cancelamento gerado com Sucesso em:" + "\n\n" + "" + pastaXMLCanc + "" + "."
                                    , "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Information);

                }
                else
                {
                    MessageBox.Show("A Nota Fiscal informada não se encontra na relação de Notas Fiscais Canceladas."
                                    , "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("Não foi possível Gerar o Arquivo XML de Cancelamento." + "\n\n" + ex.Message
                                , "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs after both the success path and the error message, so the connection is
                // released either way.
                cmd.Dispose();
                cn.Close();
                cn.Dispose();
            }
        }


        /// <summary>
        /// Hides the e-mail summary panel and re-enables the batch menu that was disabled while the
        /// panel was open; the grid is disposed rather than just hidden.
        /// </summary>
        private void btFecharResumoEmail_Click(object sender, System.EventArgs e)
        {
            try
            {
                panelResumoEmail.Visible = false;
                gridEmail.Dispose();
                painelMenuNFeLote.Enabled = true;
            }
            catch (Exception _exp)
            {
                MessageBox.Show("Não foi possível fechar a Grade de Resumo de E-mails." + "\n\n" + _exp.Message
                                , "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btSalvarResumoEmail_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Proposes a default file name and limits the dialog to .xls files before it
                // opens.
                DialogoBox.FileName = "ResumoEmail.xls";
                DialogoBox.Filter = "Arquivos de Excel " + "|" + "*.xls";//mostra apenas arquivos do excel

                if (DialogoBox.ShowDialog() == DialogResult.OK)//para realizar a ação
                {
                    // Guards against an OK result with an empty name before handing the path to
                    // SaveExcel.
                    if (DialogoBox.FileName.Length > 0)
                    {
                        gridEmail.SaveExcel(DialogoBox.FileName);
                        MessageBox.Show("Conteúdo da Grade de Resumo Salvo com Sucesso!",
                                        "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception _exp)
            {
                MessageBox.Show("Não foi possível salvar o conteúdo da Grade de Resumo de E-mails." + "\n\n" + _exp.Message
                                , "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reads the certificate name stored for the current company and branch, and shows the
        /// details mUtil extracts from it.
        /// </summary>
        private void btCertificadoDigital_Click(object sender, System.EventArgs e)
        {
            string _certificado = "";
            string csMensagem = string.Empty;
            string csSubjectName = string.Empty;
            string csCnpj = string.Empty;
            string csNumeroSerie = string.Empty;
            string csEmissorCert = string.Empty;
            string cdDataVal = string.Empty;
            string cdDataValFinal = string.Empty;

            // The company and branch values are concatenated directly into the query text, so they
            // must be numeric.
            string _sql = "select nfe_certificado from sist_empresa " +
                            " where empresa = " + _empresa + " and filial = " + _filial;

            _certificado = Classe.DBRetornaValor(_sql);
            // _certificado is passed by ref, so the name shown in the message is the value after
            // PegaDadosCertificado returns, not necessarily the one read from the table.
            mUtil.PegaDadosCertificado(ref _certificado, out csMensagem, out csSubjectName, out csCnpj, out csNumeroSerie, out csEmissorCert, out cdDataVal, out cdDataValFinal);
            // An empty subject name is the only signal used to decide that no usable certificate
            // was found.
            if (csSubjectName.Length != 0)
            {
                MessageBox.Show("Certificado: " + _certificado + '\n' +
                                "Titular: " + csSubjectName + '\n' +
                                "CPF/CNPJ: " + csCnpj + '\n' +
                                "série: " + csNumeroSerie + '\n' +
                                "Emissor: " + csEmissorCert + '\n' +
                                "Validade: " + cdDataVal + " à " + cdDataValFinal);
            }
            else
            {
                MessageBox.Show("Sem certificado informado para esta empresa/filial em seu computador. "
                                + "Verifique se você possui certificado instalado e tente efetuar o envio de uma NFe para pegar um certificado previamente instalado.");
            }
        }



        /// <summary>
        /// Appends one record plus a line feed to nomeArquivo, creating the folder in path first;
        /// nomeArquivo must be a full path inside that folder. Returns false and shows the error
        /// instead of throwing.
        /// </summary>
        private bool GravaArquivo(string path, string nomeArquivo, string registro)
        {           
            bool retorno = true;

            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                
                // FileMode.Append creates the file when it does not exist and otherwise writes
                // after its current end.
                FileStream arquivo = new FileStream(nomeArquivo, FileMode.Append);
                StreamWriter escreveFisico = new StreamWriter(arquivo);
                // Only "\n" is added, not "\r\n", so each record ends with a bare line feed.
                escreveFisico.Write(registro + "\n");

                escreveFisico.Flush();
                escreveFisico.Close();
                arquivo.Close();
            }
            catch (Exception ex)
            {
                retorno = false;
                MessageBox.Show("Erro ao gravar no arquivo: " + nomeArquivo + " Mensagem do erro: " + ex);
            }
            return retorno;
        }

        /// <summary>
        /// Doubles single quotes so a value can be placed between quotes in SQL text; for example
        /// d'água becomes d''água. A null stays null, and it adds nothing when concatenated.
        /// </summary>
        private static string TextoSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        private void c1Button1_Click_1(object sender, EventArgs e)
        {
            BuscaLoteMdfe();
        }

        /// <summary>
        /// Cancels a manifest. It reads number, series and justification from FormCancelarNF, finds
        /// the open manifest, and calls CancelaMDFe. On status 135 it marks the row cancelled and
        /// stores the returned XML in xml_cancmdfe.
        /// </summary>
        private void btCancelarNFe_Click_1(object sender, EventArgs e)
        {
            FormCancelarNF formCancelar = new FormCancelarNF(this);
            formCancelar.Text = "Cancelar MDFe";
            formCancelar.ShowDialog();

            // A dialog that was closed without confirming ends the method before any database or
            // web-service work.
            if (!formCancelar.flagRetornoCanc)
            {
                formCancelar.Dispose();
                return;
            }

            // The error grid is prepared before the justification check, so it exists for every
            // later failure path in this method.
            _formErroNF = new FormErroNF(this);
            _formErroNF.parametros(_empresa, _filial, Convert.ToInt32(_usuarioAmbiente), _sessaoAmbiente);
            _formErroNF.montaGradeResumo();

            // The cancellation time is taken 15 minutes before the current clock; at 14:20:00 the
            // stored value reads 14:05:00.
            DateTime data = DateTime.Now;
            DateTime dataNF = data.AddMinutes(-15.0);
            string dt_cancelamento = dataNF.ToString("yyyy-MM-dd HH:mm:ss");

            int _notaFiscal = formCancelar.notaFiscal;
            string _serie = formCancelar.Serie;

            string justificativa = formCancelar.justificativa;
            // An empty justification stops the method here, after the dialog values were read but
            // before anything is sent.
            if (justificativa.Length == 0)
            {
                MessageBox.Show("É necessário informar uma justificativa para o cancelamento do Manifesto");
                formCancelar.Dispose();
                return;
            }


            string status = "";
            string motivo = "";
            string _xml_retorno = string.Empty;
            string chave = string.Empty;
            string numeroProtMDFe = string.Empty;
            string protocoloCanc = string.Empty;
            string dataProtCanc = string.Empty;
            int codigo_status = 0;

            string auxRetornoMDFe = string.Empty;

            int cancelou = 0;

            // Everything needed from the dialog has been copied into locals, so it can be disposed
            // now.
            formCancelar.Dispose();


            Classe.Sessao = _sessaoAmbiente;
            OracleConnection cnAux = Classe.ConexaoBanco();
            OracleCommand cmdAux = new OracleCommand();
            cmdAux.Connection = cnAux;
            cmdAux.CommandType = CommandType.Text;
            // Only manifests with situacao 0 and a non-null protocol are returned. The join with
            // sist_cidade also drops a manifest whose unloading city has no row there, and that
            // case reaches the "already closed or cancelled" message.
            cmdAux.CommandText = 
                "select chave_mdfe chaveMDFe, numero_protocolo, (select c.codigo_ibge from sist_estado c where sigla = uf_descarrega) uf_descarrega, o.ibge cidade_descarrega " +
                "from coml_mdfe n, sist_cidade o " +
                " where n.empresa  = :p_empresa " +
                " and n.filial   = :p_filial " +
                " and n.serie    = :p_serie " +
                " and n.manifesto = :p_manifesto " +
                " and n.situacao = 0  " +
                " and n.protocolo is not null " +
                " and o.codigo = n.cidade_descarrega";

            // Values are bound as parameters with declared sizes: three digits for company and
            // branch, ten for the number and two characters for the series.
            cmdAux.Parameters.Add("p_empresa", OracleType.Number, 3).Value = _empresa;
            cmdAux.Parameters.Add("p_filial", OracleType.Number, 3).Value = _filial;
            cmdAux.Parameters.Add("p_manifesto", OracleType.Number, 10).Value = _notaFiscal;
            cmdAux.Parameters.Add("p_serie", OracleType.VarChar, 2).Value = _serie;

            try
            {
                cnAux.Open();
                OracleDataReader dr = Classe.DBReader();                
                dr = cmdAux.ExecuteReader();

                // Each returned row is sent to the web service in turn, and the first non-success
                // status ends the loop.
                while (dr.Read())
                {
                    chave = dr["chaveMDFe"].ToString();
                    numeroProtMDFe = dr["numero_protocolo"].ToString();

                    // Sends the cancellation using the manifest key, its authorization protocol
                    // and the justification, with layout version "3.00". The status code, reason,
                    // returned XML, cancellation protocol and its date all come back through out
                    // parameters.
                    auxRetornoMDFe = mUtil.CancelaMDFe(_siglaWS,_tipoAmbiente,_nomeCertificadoEmpresa,"3.00", out status, out motivo, out codigo_status, out _xml_retorno,chave, numeroProtMDFe, justificativa, "", out protocoloCanc, out dataProtCanc
                    ,_proxy, _usuario, _senha,_licenca_bibl_mdfe);

                    // Only status 135 is treated as success; any other code goes to the else
                    // branch.
                    if (codigo_status == 135)   //Operação realizada com sucesso.
                    {
                        /* Grava no Banco de Dados o cancelamento do manifesto*/
                        //atualiza o banco de dados
                        OracleConnection cnUpd = Classe.ConexaoBanco();
                        // Sets situacao to 1 and records the cancellation data. Text values pass
                        // through TextoSql because this statement is built as a literal string
                        // rather than with parameters.
                        string updateCanc = "UPDATE coml_mdfe " +
                                            " SET data_cancelamento = '" + dt_cancelamento + "', " +
                                            " data_protocolo_canc = '" + TextoSql(dataProtCanc) + "', " +
                                            " situacao = 1, " +
                                            " protocolo_cancelamento = '" + TextoSql(protocoloCanc) + "', " +
                                            " justificativa_cancelamento = '" + TextoSql(justificativa) + "' " +
                                            " WHERE empresa = " + _empresa + " AND filial = " + _filial + " AND manifesto = " + _notaFiscal + " AND serie = '" + TextoSql(_serie) + "'";
                        bool sucessoUpd = Classe.ExecutaDML(cnUpd, updateCanc);

                        // When the status update fails, the method returns before the XML is
                        // stored, and the outer finally still closes the query connection.
                        if (!sucessoUpd)
                        {
                            MessageBox.Show("Não foi possível realizar a gravação do cancelamento do manifesto " + _notaFiscal + ": " + updateCanc, "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        /*Execução do arquivo BLOB
                        grava o XML no Banco de dados - COLUNA tipo CLOB*/
                        try
                        {
                            Classe.Sessao = _sessaoAmbiente;
                            OracleConnection cn = Classe.ConexaoBanco();
                            OracleCommand cmd = new OracleCommand();
                            OracleLob blobXML = null;

                            try
                            {
                                cn.Open();
                                cmd = cn.CreateCommand();
                                // The temporary CLOB is created, filled and bound inside this one
                                // transaction, and the Commit below makes the UPDATE permanent.
                                OracleTransaction transaction = cn.BeginTransaction();
                                cmd.Transaction = transaction;

                                // The anonymous PL/SQL block allocates a temporary CLOB on the
                                // server and returns it through the :tempclob output parameter, so
                                // the client has a LOB it can write into.
                                cmd.CommandText =
                                "declare xx clob; begin dbms_lob.createtemporary(xx, false, 0); :tempclob := xx;   end;";

                                cmd.Parameters.Add(new OracleParameter("tempclob", OracleType.Clob)).Direction = ParameterDirection.Output;
                                cmd.ExecuteNonQuery();

                                // Encoding.Unicode produces two bytes per character, which keeps
                                // the byte count even as OracleLob requires when writing to a
                                // CLOB.
                                byte[] array = System.Text.Encoding.Unicode.GetBytes(auxRetornoMDFe);
                                blobXML = (OracleLob)cmd.Parameters[0].Value;
                                // BeginBatch and EndBatch wrap the write, so the data is written
                                // in one open/close cycle of the LOB.
                                blobXML.BeginBatch(OracleLobOpenMode.ReadWrite);
                                blobXML.Write(array, 0, array.Length);
                                blobXML.EndBatch();

                                // Removes the :tempclob binding so the next statement is bound
                                // with :clb alone.
                                cmd.Parameters.Clear(); // limpa os parametros de bind

                                // atualiza o campo clob com xmlretorno
                                cmd.CommandType = CommandType.Text;
                                cmd.CommandText = "UPDATE coml_mdfe " +
                                                    " SET xml_cancmdfe = :clb " +
                                                    " WHERE empresa = " + _empresa + " AND filial =  " + _filial + " AND manifesto = " + _notaFiscal + " And serie = '" + TextoSql(_serie) + "'";

                                // The filled temporary LOB itself is bound as the new column
                                // value, so the XML is not sent a second time.
                                cmd.Parameters.Add(new OracleParameter("clb", OracleType.Clob)).Value = blobXML;
                                try
                                {
                                    cmd.ExecuteNonQuery();
                                    transaction.Commit();
                                }
                                catch (OracleException ex)
                                {
                                    // Wrapping the error in a plain Exception means the
                                    // OracleException catch below no longer matches it; it is
                                    // handled by the outer catch, which shows ex.Message in the
                                    // grid.
                                    throw new Exception("Erro na atualização do xml no Mdfe ", ex);
                                }
                                finally
                                {
                                    cmd.Dispose();
                                    transaction.Dispose();
                                    cn.Close();
                                }
                            }
                            catch (OracleException ex)
                            {
                                // Reached by Oracle errors raised while opening, starting the
                                // transaction or writing the LOB. The grid then shows the
                                // web-service XML and reason.
                                cn.Close();
                                MessageBox.Show(ex.Message + "Não foi possível efetuar a atualização do manifesto na base de dados.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                _formErroNF.dadosGradeResumo(_notaFiscal, _serie, _xml_retorno, motivo, string.Empty);
                                _formErroNF.ShowDialog();
                            }
                        }
                        catch (Exception ex)
                        {
                            // After either catch, execution continues to the completion message.
                            // The status update has already been saved even when the XML could not
                            // be stored.
                            MessageBox.Show(ex.Message + "Não foi possível efetuar a atualização do manifesto na base de dados.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            _formErroNF.dadosGradeResumo(_notaFiscal, _serie, "Não foi possível efetuar a atualização do manifesto na base de dados.", ex.Message, string.Empty);
                            _formErroNF.ShowDialog();
                        }

                        // A successful status sets cancelou, which suppresses the "already closed
                        // or cancelled" message after the loop.
                        MessageBox.Show("Concluido o cancelamento do manifesto " + _notaFiscal, "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        cancelou = 1;

                    }
                    else
                    {
                        // A rejected status shows the returned XML and reason in the error grid
                        // and leaves the method; the finally below closes the query connection.
                        MessageBox.Show("Não foi possível cancelar o Lote de manifestos." + "\n" + "Verifique as observações listadas e tente novamente.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        _formErroNF.dadosGradeResumo(_notaFiscal, _serie, _xml_retorno, motivo, string.Empty);
                        _formErroNF.ShowDialog();
                        return;
                    }
                }

                // Zero is left only when the query returned no rows, because any non-success row
                // returns before this point.
                if (cancelou == 0)
                {
                    MessageBox.Show("Manifesto já encerrado ou cancelado no sistema: " + _notaFiscal, "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                // The connection is closed and disposed here and then again in finally; both
                // cleanup blocks run when an exception is caught.
                cmdAux.Dispose();
                cnAux.Close();
                cnAux.Dispose();
                MessageBox.Show("Não foi possível obter os Manifestos." + "\n\n" + ex.Message
                                , "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                cmdAux.Dispose();
                cnAux.Close();
                cnAux.Dispose();
            }
        }

        /// <summary>
        /// Closes a manifest. It follows the same flow as cancellation, but also sends the state
        /// and city where unloading happens. Success sets situacao 2 and stores the XML in
        /// xml_encerramento.
        /// </summary>
        private void btEncerrarMdfe_Click(object sender, EventArgs e)
        {
            FormCancelarNF formCancelar = new FormCancelarNF(this);
            formCancelar.Text = "Encerrar MDFe";
            formCancelar.ShowDialog();

            if (!formCancelar.flagRetornoCanc)
            {
                formCancelar.Dispose();
                return;
            }

            _formErroNF = new FormErroNF(this);
            _formErroNF.parametros(_empresa, _filial, Convert.ToInt32(_usuarioAmbiente), _sessaoAmbiente);
            _formErroNF.montaGradeResumo();            

            DateTime data = DateTime.Now;
            DateTime dataNF = data.AddMinutes(-15.0);
            string dt_encerramento = dataNF.ToString("yyyy-MM-dd HH:mm:ss");
            // The formatted time is replaced by an empty string, so the call to EncerraMDFe and
            // the data_encerramento column both receive an empty value.
            dt_encerramento = "";

            DateTime data2 = DateTime.Now;
            DateTime dataCanc = data2.AddMinutes(-15.0);
            // Only the date part of now minus 15 minutes is kept; at 00:10 this gives the previous
            // day's date.
            string _dtEmissaoNF = dataCanc.ToString("yyyy-MM-dd");

            int _notaFiscal = formCancelar.notaFiscal;
            string _serie = formCancelar.Serie;

            string status = "";
            string motivo = "";
            string _protocolo_encerramento = string.Empty;
            string _data_protocolo_encerra = string.Empty;
            string _xml_retorno = string.Empty;
            int codigo_status = 0;
            string uf_descarrega = string.Empty;
            string cidade_descarrega = string.Empty;
            

            int encerrou = 0;

            string chave = string.Empty;
            string numeroProtMDFe = string.Empty;

            string auxRetornoMDFe = string.Empty;

            formCancelar.Dispose();

            Classe.Sessao = _sessaoAmbiente;
            OracleConnection cnAux = Classe.ConexaoBanco();
            OracleCommand cmdAux = new OracleCommand();
            cmdAux.Connection = cnAux;
            cmdAux.CommandType = CommandType.Text;
            // Same selection as in cancellation. Here the state code from sist_estado and the
            // city's ibge value are also read and passed to the web service.
            cmdAux.CommandText =
                "select chave_mdfe chaveMDFe, numero_protocolo, (select c.codigo_ibge from sist_estado c where sigla = uf_descarrega) uf_descarrega, o.ibge cidade_descarrega " +
                "from coml_mdfe n, sist_cidade o " +
                " where n.empresa  = :p_empresa " +
                " and n.filial   = :p_filial " +
                " and n.serie    = :p_serie " +
                " and n.manifesto = :p_manifesto " +
                " and n.situacao = 0  " +
                " and n.protocolo is not null " +
                " and o.codigo = n.cidade_descarrega";

            cmdAux.Parameters.Add("p_empresa", OracleType.Number, 3).Value = _empresa;
            cmdAux.Parameters.Add("p_filial", OracleType.Number, 3).Value = _filial;
            cmdAux.Parameters.Add("p_manifesto", OracleType.Number, 10).Value = _notaFiscal;
            cmdAux.Parameters.Add("p_serie", OracleType.VarChar, 2).Value = _serie;

            try
            {
                cnAux.Open();
                OracleDataReader drAux = Classe.DBReader();
                drAux = cmdAux.ExecuteReader();

                while (drAux.Read())
                {
                    chave = drAux["chaveMDFe"].ToString();
                    numeroProtMDFe = drAux["numero_protocolo"].ToString();
                    // uf_descarrega holds codigo_ibge looked up by the stored state abbreviation.
                    // A missing state yields NULL, which reads as an empty string.
                    uf_descarrega = drAux["uf_descarrega"].ToString();
                    cidade_descarrega = drAux["cidade_descarrega"].ToString();

                    // The call returns the closing protocol and its date through out parameters,
                    // beside status, reason and returned XML.
                    auxRetornoMDFe = mUtil.EncerraMDFe(_siglaWS,_tipoAmbiente,_nomeCertificadoEmpresa,"3.00", out status, out motivo, out codigo_status, out _xml_retorno,
                    chave,numeroProtMDFe,_dtEmissaoNF,uf_descarrega,cidade_descarrega,dt_encerramento,out _protocolo_encerramento,out _data_protocolo_encerra,
                    _proxy,_usuario,_senha,_licenca_bibl_mdfe);

                    if (codigo_status == 135)   //Operação realizada com sucesso.
                    {                        
                        OracleConnection cnUpd = Classe.ConexaoBanco();
                        // Writes situacao 2, which also keeps the manifest out of later cancel or
                        // close queries, since those only select situacao 0.
                        string updateEncerra = "UPDATE coml_mdfe " +
                                            " SET data_encerramento = '" + dt_encerramento + "', " +
                                            " data_protocolo_encerra = '" + TextoSql(_data_protocolo_encerra) + "', " +
                                            " situacao = 2, " +
                                            " protocolo_encerramento = '" + TextoSql(_protocolo_encerramento) + "' " +
                                            " WHERE empresa = " + _empresa + " AND filial = " + _filial + " AND manifesto = " + _notaFiscal + " AND serie = '" + TextoSql(_serie) + "'";
                        bool sucessoUpd = Classe.ExecutaDML(cnUpd, updateEncerra);

                        if (!sucessoUpd)
                        {
                            MessageBox.Show("Não foi possível realizar a gravação do encerramento do manifesto " + _notaFiscal + ": " + updateEncerra, "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // As with cancellation, a failed status update leaves before the XML
                            // is stored.
                            return;
                        }

                        /*Execução do arquivo BLOB
                        grava o XML no Banco de dados - COLUNA tipo CLOB*/
                        try
                        {
                            Classe.Sessao = _sessaoAmbiente;
                            OracleConnection cn = Classe.ConexaoBanco();
                            OracleCommand cmd = new OracleCommand();
                            OracleLob blobXML = null;

                            try
                            {
                                cn.Open();
                                cmd = cn.CreateCommand();
                                OracleTransaction transaction = cn.BeginTransaction();
                                cmd.Transaction = transaction;

                                cmd.CommandText =
                                "declare xx clob; begin dbms_lob.createtemporary(xx, false, 0); :tempclob := xx;   end;";

                                cmd.Parameters.Add(new OracleParameter("tempclob", OracleType.Clob)).Direction = ParameterDirection.Output;
                                cmd.ExecuteNonQuery();

                                // Same UTF-16 conversion as in cancellation, keeping the byte
                                // count even for the CLOB write.
                                byte[] array = System.Text.Encoding.Unicode.GetBytes(auxRetornoMDFe);
                                blobXML = (OracleLob)cmd.Parameters[0].Value;
                                blobXML.BeginBatch(OracleLobOpenMode.ReadWrite);
                                blobXML.Write(array, 0, array.Length);
                                blobXML.EndBatch();

                                cmd.Parameters.Clear(); // limpa os parametros de bind

                                // atualiza o campo clob com xmlretorno
                                cmd.CommandType = CommandType.Text;
                                // The returned XML goes to xml_encerramento, matched by company,
                                // branch, number and series.
                                cmd.CommandText = "UPDATE coml_mdfe " +
                                                    " SET xml_encerramento = :clb " +
                                                    " WHERE empresa = " + _empresa + " AND filial =  " + _filial + " AND manifesto = " + _notaFiscal + " And serie = '" + TextoSql(_serie) + "'";

                                cmd.Parameters.Add(new OracleParameter("clb", OracleType.Clob)).Value = blobXML;
                                try
                                {
                                    cmd.ExecuteNonQuery();
                                    transaction.Commit();
                                }
                                catch (OracleException ex)
                                {
                                    // Rethrown as a plain Exception, so the outer catch reports it
                                    // rather than the OracleException handler.
                                    throw new Exception("Erro na atualização do xml no Mdfe ", ex);
                                }
                                finally
                                {
                                    cmd.Dispose();
                                    transaction.Dispose();
                                    cn.Close();
                                }
                            }
                            catch (OracleException ex)
                            {
                                cn.Close();
                                MessageBox.Show(ex.Message + "Não foi possível efetuar a atualização do manifesto na base de dados.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                _formErroNF.dadosGradeResumo(_notaFiscal, _serie, _xml_retorno, motivo, string.Empty);
                                _formErroNF.ShowDialog();
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message + "Não foi possível efetuar a atualização do manifesto na base de dados.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            _formErroNF.dadosGradeResumo(_notaFiscal, _serie, "Não foi possível efetuar a atualização do manifesto na base de dados.", ex.Message, string.Empty);
                            _formErroNF.ShowDialog();
                        }


                        MessageBox.Show("Concluido o encerramento do manifesto " + _notaFiscal, "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // Marks that at least one row was closed, which suppresses the final
                        // informational message.
                        encerrou = 1;

                    }
                    else
                    {
                        MessageBox.Show("Não foi possível encerrar o Lote de manifestos." + "\n" + "Verifique as observações listadas e tente novamente.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        _formErroNF.dadosGradeResumo(_notaFiscal, _serie, _xml_retorno, motivo, string.Empty);
                        _formErroNF.ShowDialog();
                        return;
                    }
                }

                // Zero here means the query found no open manifest with a protocol for that number
                // and series.
                if (encerrou == 0)
                {
                    MessageBox.Show("Manifesto já encerrado ou cancelado no sistema: " + _notaFiscal, "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                cmdAux.Dispose();
                cnAux.Close();
                cnAux.Dispose();
                MessageBox.Show("Não foi possível obter os Manifestos." + "\n\n" + ex.Message
                                , "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                cmdAux.Dispose();
                cnAux.Close();
                cnAux.Dispose();
            }
        }


        //Método que verifica se existe algum manifesto não encerrado
        private void btConsMdfeNaoEncerrados_Click(object sender, System.EventArgs e)
        {            
            // Asks the web service for manifests that are still open for the company's CNPJ and
            // UF, and lists each line of the answer in a FormErroNF grid.
            montaGradeResumo();

            _formErroNF = new FormErroNF(this);
            _formErroNF.parametros(_empresa, _filial, Convert.ToInt32(_usuarioAmbiente), _sessaoAmbiente);
            _formErroNF.montaGradeResumo();

            int codigo_status = 0;
            string retorno = "";

            string xMotivo = "";
            string dhResp;
            string auxRetornoMDFe;
            string retornoConsulta = "";
            int nroMdfe = 0;
            // retorno carries the readable result; the out values give the reason, response time,
            // status, raw XML and the count of open manifests.
            retorno = mUtil.ConsMDFeNaoEnc(_siglaWS, _siglaUF, _tipoAmbiente, _nomeCertificadoEmpresa, "3.00",out xMotivo,out dhResp, out codigo_status
                                                                    ,out auxRetornoMDFe,_CNPJEmpresaPrestadora, out retornoConsulta, out nroMdfe, _proxy,_usuario, _senha, _licenca_bibl_mdfe);

            // The count is shown before the grid, whatever status the service returned.
            MessageBox.Show("Encontrou " + nroMdfe + " manifestos não encerrados.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Information);

            try
            {
                using (StringReader reader = new StringReader(retorno))     // Funciona como um objeto TextReader que lê a partir de um buffer de cadeia de caracteres atribuído
                {
                    string line;
                    // Each line of retorno becomes one grid row. Every row uses the fixed values
                    // 9999 and "99" for number and series and the same raw XML.
                    while ((line = reader.ReadLine()) != null)
                    {
                        _formErroNF.dadosGradeResumo(9999, "99", auxRetornoMDFe, line, string.Empty);
                    }
                }
            }
            catch (Exception)
            {
                // A failure while reading the lines leaves without showing the grid.
                return;
            }
            _formErroNF.ShowDialog();
        }

        /// <summary>
        /// Finds the lowest and highest manifest numbers issued between the two date pickers for
        /// the current series and passes that range to BuscarNFautorizadas_data.
        /// </summary>
        private void consultaMDFeData_Click(object sender, System.EventArgs e)
        {
            // The picker text is compared with trunc(data_emissao), so it must be in a form Oracle
            // converts to a date under the session's date format.
            string sql = " select to_char(max(manifesto)) from coml_mdfe  where empresa = " + _empresa +
                        " and filial = " + _filial + " and trunc(data_emissao) <= '" + TextoSql(date_datafinal.Text) + "' and trunc(data_emissao) >= '" + TextoSql(date_datainicio.Text) +
                        "' and serie = '" + TextoSql(_numeroSerie) + "'";

            string _numeroMdfeFinal = Classe.DBRetornaValor(sql);

            // An empty result, including the one from a NULL max when no manifest falls in the
            // range, is turned into "0".
            if (_numeroMdfeFinal.Length == 0)
            {
                _numeroMdfeFinal = "0";
            }

            sql = " select to_char(min(manifesto)) from coml_mdfe  where empresa = " + _empresa +
                        " and filial = " + _filial + " and trunc(data_emissao) <= '" + TextoSql(date_datafinal.Text) + "' and " +
                        "trunc(data_emissao) >= '" + TextoSql(date_datainicio.Text) + "' and serie = '" + TextoSql(_numeroSerie) + "'";

            string _numeroMdfeInicial = Classe.DBRetornaValor(sql);

            if (_numeroMdfeInicial.Length == 0)
            {
                _numeroMdfeInicial = "0";
            }

            // The search runs only when a maximum was found; for manifests 120 to 135 in the range
            // it calls BuscarNFautorizadas_data(120, 135).
            if (_numeroMdfeFinal != "0")
            {
                BuscarNFautorizadas_data(Convert.ToInt32(_numeroMdfeInicial), Convert.ToInt32(_numeroMdfeFinal));
            }
        }

    }

}
