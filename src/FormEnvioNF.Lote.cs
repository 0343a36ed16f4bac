/*
 * Sends manifests to the tax web service one by one, checks the outcome of sent manifests, and
 * prints PDFs of checked manifests, storing each step's results in coml_mdfe. btGerarNFeLote_Click
 * reads a number range through a stored procedure and builds each manifest's XML with enviaLote.
 * It sends each one with EnviaMDFe and, on acceptance, saves receipt, lot number and signed XML,
 * then calls BuscaLoteMdfe. BuscaLoteMdfe asks the service about every pending row that has a
 * receipt and, on code 100, saves protocol data, the processed XML and a JPEG barcode of the key.
 * btImprimir_Click turns the processed XML of checked grid rows into PDFs and flags those rows as
 * printed. The methods share _gridResumo, _formErroNF, _flagErroNota, _chaveMDFe and the cached
 * _nomeCertificadoEmpresa.
 */
namespace QuavoVex
{
    using C1.Win.C1FlexGrid;
    using System;
    using System.Data;
    using System.Data.OracleClient;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    public partial class FormEnvioNF : Form
    {
        // Métodos

        /// <summary>
        /// Gera o PDF dos manifestos marcados na grade e registra-os como impressos.
        /// </summary>
        private void btImprimir_Click(object sender, EventArgs e)
        {
            // Holds the processed XML of the row being read; it is only assigned and used inside
            // the read loop below.
            string xml;

            try
            {
                // The finally block at the end restores the cursor on every exit, including the
                // early returns after the folder and query errors.
                Cursor.Current = Cursors.WaitCursor;

                string strNFSelecionada = string.Empty; // guarda notas marcadas para o comando where da consulta ao bd
                string cMDFSelecionados = string.Empty; // guarda todas as mdfs marcadas ao mesmo tempo

                // Captura notas marcadas, para ser utilizada na instrução where da consulta ao bd para geração dos PDFs
                for (int intColunaCheck = 1; intColunaCheck < this._gridResumo.Rows.Count; intColunaCheck++)
                {
                    // The loop starts at row 1, so row 0 is never read; column 3 holds the check
                    // box and column 0 the manifest number.
                    string strNotaMarcada = _gridResumo.GetCellCheck(intColunaCheck, 3).ToString();
                    // Fixed at "N" here, so the inner branch runs for every checked row and both
                    // lists end up holding the same numbers.
                    string strStatusMDFe = "N";

                    // Only the exact text "Checked" selects a row; any other check state is
                    // skipped.
                    if (strNotaMarcada == "Checked")
                    {
                        // A comma goes in before the second and later numbers only, so checking
                        // rows 12, 15 and 20 yields "12,15,20", ready for an SQL IN list.
                        if (strNFSelecionada != string.Empty)
                        {
                            strNFSelecionada = strNFSelecionada + ",";
                        }
                        strNFSelecionada = strNFSelecionada + _gridResumo.GetData(intColunaCheck, 0).ToString();
                        // coloca todas as NFS marcadas ao mesmo tempo, para alterar na tabela que foram impressas
                        if (strStatusMDFe == "N")
                        {
                            if (cMDFSelecionados != string.Empty)
                            {
                                cMDFSelecionados = cMDFSelecionados + ",";
                            }
                            cMDFSelecionados = cMDFSelecionados + _gridResumo.GetData(intColunaCheck, 0).ToString();
                        }
                    }
                }
                // With nothing checked, only the message is shown; no folder, query or update is
                // touched.
                if (strNFSelecionada == "")
                {
                    MessageBox.Show("Selecione pelo menos uma nota para a Impressão.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {

                    // The trailing backslash is kept so the same text can serve as the output
                    // folder for the PDFs.
                    string strArquivoTemp2 = _pastaNFE + @"\";

                    try
                    {
                        // If the folder cannot be created, the whole print stops here with a
                        // warning.
                        if (!Directory.Exists(strArquivoTemp2))
                        {
                            Directory.CreateDirectory(strArquivoTemp2);
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Não foi possível criar a pasta: " + _pastaNFE + ".\nFavor criar manualmente.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    string sSQL = "";

                    // Empresa, filial and the number list are placed in the text directly and only
                    // serie is bound; checking 12 and 15 gives "manifesto in( 12,15)".
                    sSQL = " select xml_procmdfe xml " +
                        " from coml_mdfe " +
                        " where empresa = " + this._empresa +
                        " and filial = " + this._filial +
                        " and manifesto in( " + strNFSelecionada + ") " +
                        " and serie = :serie";

                    //  transformou em pdf/DA a partir do xmlrecebido do coml_mdfe
                    OracleConnection cBD_getXMLNFe = Classe.ConexaoBanco();
                    OracleCommand cmd_ = Classe.ConexaoComando(sSQL);
                    cmd_.Connection = cBD_getXMLNFe;
                    cmd_.CommandType = CommandType.Text;
                    // The same _numeroSerie value filters every selected manifest, so all checked
                    // rows must share this series to be found.
                    cmd_.Parameters.Add("serie", OracleType.VarChar).Value = this._numeroSerie;

                    try
                    {
                        cBD_getXMLNFe.Open();
                        OracleDataReader datS = Classe.DBReader();
                        datS = cmd_.ExecuteReader();
                        while (datS.Read())
                        {
                            // A row whose xml_procmdfe is null yields an empty string here, since
                            // DBNull converts to "".
                            xml = datS["xml"].ToString();
                            int resulDAMDFE = 0;
                            String returnStr;
                            // Each row gets its own PDF in _pastaNFE; a failure on one row does
                            // not stop the loop.
                            resulDAMDFE = this.mUtil.geraPdfDAMDFE(
                                xml,
                                "",
                                "S",
                                "[PASTA=" + _pastaNFE + @"\][MDFeId.PDF]",
                                out returnStr
                            );
                            // Results of 7902 or more are treated as failure and shown with
                            // returnStr; the loop goes on and the rows are still flagged as
                            // printed afterwards.
                            if (resulDAMDFE >= 7902)
                            {
                                MessageBox.Show(
                                    "Processo de geração do PDF falhou..." + returnStr
                                );
                            }
                        }
                    }
                    catch (Exception erro)
                    {
                        // Any read or PDF exception ends the method here, before the update, so no
                        // selected row is flagged as printed.
                        MessageBox.Show("Erro: " + erro);
                        cmd_.Dispose();
                        cBD_getXMLNFe.Dispose();
                        cBD_getXMLNFe.Close();
                        return;
                    }

                    // fechamento da conexão do bd
                    cmd_.Dispose();
                    cBD_getXMLNFe.Dispose();
                    cBD_getXMLNFe.Close();

                    // grava registro d enota como impresso
                    if (cMDFSelecionados != "")
                    {
                        // Sets Classe's session value before a new connection is requested for the
                        // update.
                        Classe.Sessao = _sessaoAmbiente;
                        OracleConnection cBD_nota_impressa = Classe.ConexaoBanco();
                        // The update reuses the comma list and the bound serie, so it flags
                        // exactly the numbers that were queried for PDFs.
                        sSQL = "update coml_mdfe " +
                            " set impressa = 'S' " +
                            " where empresa = " + this._empresa +
                            " and filial = " + this._filial +
                            " and manifesto in( " + cMDFSelecionados + ") " +
                            " and serie = :serie";
                        // executaDMLParametros opens the connection if needed, runs the statement
                        // and reports any failure only as false.
                        bool sucessoUpd = executaDMLParametros(cBD_nota_impressa, sSQL,
                            new OracleParameter("serie", OracleType.VarChar) { Value = this._numeroSerie });

                        if (!sucessoUpd)
                        {
                            // The message includes the SQL text so the failing statement can be
                            // seen.
                            MessageBox.Show("Erro na atualização do manifesto como impressa = sim.\n\n" + sSQL, "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                        // executaDMLParametros has already closed this connection in its finally
                        // block; closing a closed OracleConnection again has no effect.
                        cBD_nota_impressa.Close();
                    }
                }
            }
            catch (Exception erro)
            {
                // Only the exception message is shown here, unlike the inner catch that shows the
                // whole exception.
                MessageBox.Show(erro.Message, "ERRO: ", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Prepara a tela para um novo lote.
        /// </summary>        
        private void btNovoLote_Click(object sender, EventArgs e)
        {
            // Disables the print and PDF buttons before intervaloNotas is called for the new
            // range.
            this.btImprimir.Enabled = false;

            this.btXMLDanfe.Enabled = false;
            this.btGerarPDFlote.Enabled = false;

            this.intervaloNotas();
        }

        /// <summary>
        /// Validates the range, then for each manifest from the stored procedure builds the XML
        /// with enviaLote and sends it in its own EnviaMDFe call, so each accepted manifest is
        /// written to the database before the next is read. When the loop ends without an early
        /// return, BuscaLoteMdfe checks the results and intervaloNotas runs again.
        /// </summary>
        private void btGerarNFeLote_Click(object sender, EventArgs e)
        {
            // Valida campos de Nº Inicial/Final de Notas
            if (this.txtNFfinal.Text == "")
            {
                // Only the final number is checked for emptiness; the comparisons below convert
                // both text boxes with Convert.ToInt32.
                MessageBox.Show("Informe o número do Manifesto Final.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                this.txtNFfinal.Focus();
                return;
            }

            // Compared as integers, so initial 150 and final 120 is rejected, while equal values
            // pass.
            if (Convert.ToInt32(this.txtNFfinal.Text) < Convert.ToInt32(this.txtNFinicial.Text))
            {
                MessageBox.Show("O número do Manifesto Final não pode ser menor que o número do Manifesto Inicial.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                this.txtNFfinal.Focus();
                return;
            }
            // _notaFinal is the highest final number allowed; with _notaFinal 200 a final of 250
            // is rejected and 200 passes.
            if (Convert.ToInt32(this.txtNFfinal.Text) > this._notaFinal)
            {
                MessageBox.Show("O intervalo informado excede o número de Manifestos permitidos por Lote.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                this.txtNFfinal.Focus();
                return;
            }

            // Verifica se o ambiente está configurador para TESTES
            if (this._tipoAmbiente == 2)
            {
                // In environment type 2 the user must confirm; Button2 (No) is the default, so
                // pressing Enter cancels the send.
                DialogResult sn = DialogResult.No;
                sn = MessageBox.Show("O MDFe Belvebex encontra-se em ambiente de TESTES.\nDeseja realizar o envio utilizando essa configuração?", "MDFe Belvebex", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (sn == DialogResult.No)
                {
                    return;
                }
            }

            // The grid is prepared before rows are appended to it with AddItem inside the loop.
            montaGradeResumo();

            #region Variável de controle

            // Receives EnviaMDFe's return text, which is later written to xml_assinado as the
            // signed XML.
            string Result = string.Empty; // Primeira resposta a transmissão da nota
            
            // Holds the XML built by enviaLote for the current row and is what EnviaMDFe sends.
            string strXmlEnvioEmProcessamento = "";
            string DescResposta = "";
            string DescRespostaErro = "";
            string retRecepcao = string.Empty; // substitui EnviaNotaResp
            string DescRetRecepcao = string.Empty; // substitui DescRespRecep
            string dtRetRecepcao = string.Empty; // substitui DtRespRecep
            string errDescricao = string.Empty;
            string prefixoNota = string.Empty;
            string result = string.Empty;
            // validaLote is set per accepted row and cleared right after use; consistenciaNota
            // turns true on the first flagged row and stays true for the rest of the run.
            bool validaLote = false;
            bool consistenciaNota = false;
            int codigoMensagem = 0;
            int numeroManifesto = 0;

            #endregion

            // Frm de Nota com problemas
            _formErroNF = new FormErroNF(this);
            _formErroNF.parametros(_empresa, _filial, Convert.ToInt32(_usuarioAmbiente), _sessaoAmbiente);
            _formErroNF.montaGradeResumo();

            // Busca Notas Fiscais do intervalo informados                                    
            Classe.Sessao = _sessaoAmbiente;
            OracleConnection bd = Classe.ConexaoBanco();
            OracleCommand cmd = Classe.ConexaoComando("pkgnfe.nfe_notas_intervalo_mdfe");
            cmd.Connection = bd;
            cmd.CommandType = CommandType.StoredProcedure;
            // The sizes 3, 3, 8, 2 and 10 fix the Oracle parameter widths for empresa, filial,
            // both range ends, series and lot.
            cmd.Parameters.Add("p_empresa", OracleType.Number, 3).Value = this._empresa; // código
            cmd.Parameters.Add("p_filial", OracleType.Number, 3).Value = this._filial;// código
            cmd.Parameters.Add("p_manifesto_inicial", OracleType.Number, 8).Value = Convert.ToInt32(this.txtNFinicial.Text);
            cmd.Parameters.Add("p_manifesto_final", OracleType.Number, 8).Value = Convert.ToInt32(this.txtNFfinal.Text);
            cmd.Parameters.Add("p_serie", OracleType.VarChar, 2).Value = this._numeroSerie;
            // The lot parameter is always passed as 0.
            cmd.Parameters.Add("p_lote", OracleType.Number, 10).Value = 0;
            // The output REF CURSOR is returned by ExecuteReader as the rows of the range.
            cmd.Parameters.Add("cur_mdfe_intervalo", OracleType.Cursor).Direction = ParameterDirection.Output;

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                bd.Open();
                OracleDataReader dat = Classe.DBReader();
                dat = cmd.ExecuteReader();

                while (dat.Read())
                {
                    // Each row supplies the manifest number and series used by every later step
                    // for that manifest.
                    numeroManifesto = Convert.ToInt32(dat["manifesto"].ToString());
                    prefixoNota = dat["serie"].ToString();
                    result = string.Empty;

                    // _flagErroNota is read and cleared right after each enviaLote call, so it
                    // only describes the current row.
                    result = this.enviaLote(numeroManifesto);

                    // A flagged row is neither added to the grid nor sent; it only sets
                    // consistenciaNota for the closing message.
                    if (this._flagErroNota)
                    {
                        this._flagErroNota = false;
                        consistenciaNota = true;
                    }
                    else
                    {
                        validaLote = true;
                        strXmlEnvioEmProcessamento = result;

                        // The tab-separated text fills columns 0 to 5: number, series, emission
                        // date, _chaveMDFe, an empty cell and "N".
                        this._gridResumo.AddItem(numeroManifesto.ToString() + "\t" + prefixoNota + "\t" + dat["emissao"] + "\t" + this._chaveMDFe + "\t\tN");
                        // Rows.Count - 1 is the row just added; its column 4 becomes an unchecked
                        // check box.
                        this._gridResumo.SetCellCheck(this._gridResumo.Rows.Count - 1, 4, CheckEnum.Unchecked);

                        if (validaLote)
                        {
                            // The certificate name is resolved again for each row sent, starting
                            // from the previous value and emi_CNPJ.
                            _nomeCertificadoEmpresa = nomeCertificado(_nomeCertificadoEmpresa, this.emi_CNPJ);
                            validaLote = false;

                            if (_nomeCertificadoEmpresa == string.Empty)
                            {
                                MessageBox.Show("Não foi possível realizar o envio do Lote por falta de um Certificado válido!", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                // With no certificate the method returns at once; the finally
                                // block still closes the connection, but BuscaLoteMdfe and
                                // intervaloNotas are not run.
                                return;
                            }
                            else
                            {
                                // Envia lote com NFes
                                Result = mUtil.EnviaMDFe(_siglaWS, _nomeCertificadoEmpresa, "3.00", strXmlEnvioEmProcessamento, out DescRespostaErro, out DescResposta, out codigoMensagem, out DescRetRecepcao, out retRecepcao, out dtRetRecepcao, out errDescricao, _proxy, _usuario, _senha, _licenca_bibl_mdfe);

                                // Only code 103 is taken as acceptance; any other code shows the
                                // error form and returns, so later rows are not sent and
                                // BuscaLoteMdfe is not called.
                                if (codigoMensagem == 103)
                                {
                                    validaLote = false;

                                    // Registra número do Lote Enviado
                                    OracleConnection bdRegProtocoloLote = Classe.ConexaoBanco();
                                    // Storing recibo and setting mdfe_autorizada to 'N' makes the
                                    // row match BuscaLoteMdfe's query, which needs a recibo and a
                                    // non-'S' flag.
                                    String strSQLProtocoloLote = "UPDATE coml_mdfe " +
                                                  " SET recibo = :recibo,  data_recibo = :data_recibo, mdfe_autorizada = 'N', LOTE_NUMERO = " + _idLote +
                                                  " WHERE empresa = " + this._empresa +
                                                  " AND filial = " + this._filial +
                                                  " AND manifesto = " + numeroManifesto +
                                                  " AND serie = :serie";
                                    bool bRes_EnviaLote = executaDMLParametros(bdRegProtocoloLote, strSQLProtocoloLote,
                                        new OracleParameter("recibo", OracleType.VarChar) { Value = retRecepcao },
                                        new OracleParameter("data_recibo", OracleType.VarChar) { Value = dtRetRecepcao },
                                        new OracleParameter("serie", OracleType.VarChar) { Value = prefixoNota });

                                    // A failed receipt update stops the whole method, leaving
                                    // later rows of the range unprocessed.
                                    if (!bRes_EnviaLote)
                                    {
                                        MessageBox.Show("Não foi possível realizar a gravação do Lote Nº " + _idLote.ToString() + " para a Nota Fiscal " + numeroManifesto + ": " + strSQLProtocoloLote, "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        return;
                                    }

                                    // Atualiza xml assinado do manifesto
                                    try
                                    {
                                        // The signed XML is written through a temporary CLOB: an
                                        // anonymous block creates it and returns it as an output
                                        // parameter, the bytes are written, and the same LOB is
                                        // bound to the UPDATE, all on one connection and
                                        // transaction.
                                        Classe.Sessao = _sessaoAmbiente;
                                        OracleConnection bdAtualizaNota = Classe.ConexaoBanco();
                                        OracleCommand cmdAtualizaNota = new OracleCommand();
                                        OracleLob tempBlbUpdate = null;

                                        try
                                        {
                                            bdAtualizaNota.Open();
                                            cmdAtualizaNota = bdAtualizaNota.CreateCommand();

                                            OracleTransaction tbAtualizaNota = bdAtualizaNota.BeginTransaction();
                                            cmdAtualizaNota.Transaction = tbAtualizaNota;

                                            // cria blob temporario
                                            cmdAtualizaNota.CommandText = "declare xx clob; begin dbms_lob.createtemporary(xx, false, 0); :tempclob := xx;   end;";
                                            cmdAtualizaNota.Parameters.Add(new OracleParameter("tempclob", OracleType.Clob)).Direction = ParameterDirection.Output;
                                            cmdAtualizaNota.ExecuteNonQuery(); //                  

                                            // Encoding.Unicode gives two bytes per character, the
                                            // UTF-16 form an OracleClient CLOB write takes; a
                                            // 1000-character XML becomes 2000 bytes.
                                            Byte[] bytes = Encoding.Unicode.GetBytes(Result);

                                            tempBlbUpdate = (OracleLob)cmdAtualizaNota.Parameters[0].Value;
                                            // BeginBatch and EndBatch group the write into one
                                            // batch on the LOB.
                                            tempBlbUpdate.BeginBatch(OracleLobOpenMode.ReadWrite);
                                            tempBlbUpdate.Write(bytes, 0, bytes.Length);
                                            tempBlbUpdate.EndBatch();

                                            // Clearing the parameters frees the command for the
                                            // UPDATE while tempBlbUpdate keeps the LOB reference.
                                            cmdAtualizaNota.Parameters.Clear();

                                            cmdAtualizaNota.CommandType = CommandType.Text;
                                            cmdAtualizaNota.CommandText = "UPDATE coml_mdfe  SET xml_assinado = :clb "
                                                + " WHERE empresa = " + this._empresa + " AND filial =  " + this._filial + " AND manifesto = " + numeroManifesto + " And serie = :serie";

                                            cmdAtualizaNota.Parameters.Add(new OracleParameter("clb", OracleType.Clob)).Value = tempBlbUpdate;
                                            cmdAtualizaNota.Parameters.Add(new OracleParameter("serie", OracleType.VarChar)).Value = prefixoNota;

                                            try
                                            {
                                                cmdAtualizaNota.ExecuteNonQuery();
                                                // The commit happens only after the UPDATE succeeds;
                                                // an OracleException is rethrown as a plain
                                                // Exception, after the finally block closes the
                                                // connection, and reaches the outer
                                                // catch(Exception).
                                                tbAtualizaNota.Commit();
                                            }
                                            catch (OracleException e2)
                                            {
                                                throw new Exception("Erro na atualização do xml no Mdfe ", e2);
                                            }
                                            finally
                                            {
                                                cmdAtualizaNota.Dispose();
                                                tbAtualizaNota.Dispose();
                                                bdAtualizaNota.Close();
                                            }
                                        }
                                        catch (OracleException Err1)
                                        {
                                            // Open, transaction and LOB errors land here; the
                                            // manifest is listed in the error form, and the loop
                                            // then still reaches the closing message below.
                                            bdAtualizaNota.Close();
                                            MessageBox.Show(Err1.Message + "Não foi possível efetuar a atualização do manifesto na base de dados.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                            this._formErroNF.dadosGradeResumo(numeroManifesto, prefixoNota, DescRetRecepcao, DescResposta, string.Empty);
                                            this._formErroNF.ShowDialog();
                                        }
                                    }
                                    catch (Exception Err)
                                    {
                                        MessageBox.Show(Err.Message + "Não foi possível efetuar a atualização do manifesto na base de dados.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                        // This entry uses a fixed description text plus the
                                        // exception message, unlike the OracleException entry that
                                        // reuses the service replies.
                                        this._formErroNF.dadosGradeResumo(numeroManifesto, prefixoNota, "Carta Correção NFe: Não foi possível efetuar a atualização do manifesto na base de dados.", Err.Message, string.Empty);
                                        this._formErroNF.ShowDialog();
                                    }
                                }
                                else
                                {
                                    // For a rejected send the service's reply texts go into the
                                    // error form before the method returns.
                                    MessageBox.Show("Não foi possível enviar o Lote de manifestos.\nVerifique as observações listadas e tente novamente.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    this._formErroNF.dadosGradeResumo(numeroManifesto, prefixoNota, DescRetRecepcao, DescResposta, string.Empty);
                                    this._formErroNF.ShowDialog();
                                    return;
                                }
                                // This message is shown after each sent row, not once per run;
                                // sending three manifests shows it three times.
                                if (!consistenciaNota)
                                {
                                    MessageBox.Show("Lote Enviado com Sucesso.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                                else
                                {
                                    // Listas Notas com Problema
                                    MessageBox.Show("Falha na Validação do lote.\nExistem manifestos com inconsistências.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    // Once consistenciaNota is true, the error form is shown again
                                    // after every later sent row.
                                    this._formErroNF.ShowDialog();
                                }
                            }
                        }
                    }
                    // Cleared so the next row starts with no leftover enviaLote result.
                    result = string.Empty;
                }
            }
            catch (Exception Err)
            {
                // The finally block below also runs after this catch, before the return takes
                // effect.
                cmd.Dispose();
                bd.Close();
                bd.Dispose();

                // Returning here skips BuscaLoteMdfe and intervaloNotas.
                MessageBox.Show(Err.Message + "\nNão foi possível buscar Lote de Manifestos.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            finally
            {
                cmd.Dispose();
                bd.Close();
                bd.Dispose();

                // Restores the cursor on every path out of the loop, including the early returns.
                Cursor.Current = Cursors.Default;
            }

            // Busca retorno para validar as Notas do Lote
            BuscaLoteMdfe();

            // Exibe novamente Notas do Intervalo
            this.intervaloNotas();
        }

        /// <summary>
        /// Asks the service about every manifest of this empresa and filial that has a recibo,
        /// situacao 0 and is not yet authorized, whatever its series or range, so rows from earlier
        /// runs are included. On code 100 it saves protocol fields, then the processed XML, then a
        /// barcode image, each on its own connection; any other code or a failure puts the row in
        /// the error form and moves on.
        /// </summary>
        private void BuscaLoteMdfe()
        {
            // This method itself adds no rows to _gridResumo.
            montaGradeResumo();

            // Frm de Nota com problemas
            _formErroNF = new FormErroNF(this);
            _formErroNF.parametros(_empresa, _filial, Convert.ToInt32(_usuarioAmbiente), _sessaoAmbiente);
            _formErroNF.montaGradeResumo();

            // These out values are overwritten by each BuscaMDFe call, since C# requires every out
            // parameter to be assigned.
            int ret = 0;
            String numeroDFe = "";
            String nProtDFe = "";
            String datDFe = "";
            String errCodigo = "";
            String errDescricao = "";

            // Busca NF a validar status autorizada
            //Variavel para consulta
            string retorno = string.Empty, recibo = string.Empty, chave = string.Empty, Prefixo = string.Empty;
            string xml = string.Empty, vErro = string.Empty;
            string manifesto = string.Empty;

            StringBuilder sSQL = new StringBuilder();
            sSQL.Append(" select recibo, manifesto, xml_assinado, serie, chave_mdfe ");
                sSQL.Append(" from coml_mdfe ");
                sSQL.Append(" WHERE empresa = " + _empresa);
                sSQL.Append(" AND filial =  " + _filial);
                sSQL.Append(" AND (mdfe_autorizada = 'N' or mdfe_autorizada is null) ");
                sSQL.Append(" and situacao = 0 "); // apenas nota com situacao = 0 será consultada.
                sSQL.Append(" and recibo is not null");
            // Rows turn 'S' once authorized, so each authorized manifest is queried only until its
            // update succeeds.
            string sSQLQtdNotasSemRetorno = sSQL.ToString();

            OracleConnection bd = Classe.ConexaoBanco();
            OracleCommand cmd = Classe.ConexaoComando(sSQLQtdNotasSemRetorno);
            cmd.Connection = bd;
            cmd.CommandType = CommandType.Text;

            try
            {
                bd.Open();
                OracleDataReader dat = Classe.DBReader();
                dat = cmd.ExecuteReader();

                // The reader keeps this connection busy, so each row's updates open separate
                // connections.
                while (dat.Read())
                {
                    recibo = dat["recibo"].ToString();
                    xml = dat["xml_assinado"].ToString();
                    manifesto = dat["manifesto"].ToString();
                    Prefixo = dat["serie"].ToString();

                    // The stored recibo and signed XML identify the manifest; retorno is the
                    // processed XML later saved to xml_procmdfe.
                    retorno = mUtil.BuscaMDFe(this._siglaWS, this._tipoAmbiente, _nomeCertificadoEmpresa, "3.00", recibo, xml, out vErro, out errDescricao, out ret, out errCodigo, out nProtDFe, out numeroDFe, out datDFe, _proxy, _usuario, _senha);

                    // Only code 100 leads to the database updates; every other code goes to the
                    // error form.
                    if (ret == 100)
                    {
                        OracleConnection bdRetorno = Classe.ConexaoBanco();
                        bdRetorno.Open();
                        // cmd is reassigned here and again below for each step, so the name refers
                        // to the latest command from then on.
                        cmd = bdRetorno.CreateCommand();
                        try
                        {
                            // This update runs without a transaction, so it commits on its own;
                            // the protocol stays saved even if the XML or barcode steps below
                            // fail.
                            String strUpdateProto = "UPDATE coml_mdfe  SET "
                                + " protocolo = :protocolo,"
                                + "  numero_protocolo = :numero_protocolo,"
                                + "  data_protocolo = :data_protocolo,"
                                + "  mdfe_autorizada = 'S'"
                                + "  WHERE empresa = " + this._empresa + ""
                                + " AND filial =  " + this._filial + ""
                                + " AND recibo = :recibo"
                                + "  and manifesto = :manifesto and serie = :serie";
                            cmd.CommandText = strUpdateProto;
                            cmd.Parameters.Add(new OracleParameter("protocolo", OracleType.VarChar)).Value = nProtDFe;
                            cmd.Parameters.Add(new OracleParameter("numero_protocolo", OracleType.VarChar)).Value = numeroDFe;
                            cmd.Parameters.Add(new OracleParameter("data_protocolo", OracleType.VarChar)).Value = datDFe;
                            cmd.Parameters.Add(new OracleParameter("recibo", OracleType.VarChar)).Value = recibo;
                            cmd.Parameters.Add(new OracleParameter("manifesto", OracleType.VarChar)).Value = manifesto;
                            cmd.Parameters.Add(new OracleParameter("serie", OracleType.VarChar)).Value = Prefixo;
                            cmd.ExecuteNonQuery();

                            cmd.Parameters.Clear();
                        }
                        catch (Exception)
                        {
                            // On failure the row is skipped; the finally block closes this
                            // connection before the loop continues.
                            MessageBox.Show("Erro ao gravar retorno Manifesto!");
                            continue;
                        }
                        finally
                        {
                            cmd.Dispose();
                            bdRetorno.Close();
                            bdRetorno.Dispose();
                        }

                        try
                        {
                            // The processed XML is stored with the same temporary CLOB pattern
                            // used for the signed XML when sending.
                            Classe.Sessao = _sessaoAmbiente;
                            OracleConnection bdAtualizaNota = Classe.ConexaoBanco();

                            bdAtualizaNota.Open();
                            cmd = bdAtualizaNota.CreateCommand();

                            OracleTransaction tbAtualizaNota = bdAtualizaNota.BeginTransaction();
                            cmd.Transaction = tbAtualizaNota;

                            // cria blob temporario
                            cmd.CommandText = "declare xx clob; begin dbms_lob.createtemporary(xx, false, 0); :tempclob := xx;   end;";
                            cmd.Parameters.Add(new OracleParameter("tempclob", OracleType.Clob)).Direction = ParameterDirection.Output;                            

                            cmd.ExecuteNonQuery();

                            Byte[] bytes = Encoding.Unicode.GetBytes(retorno);

                            OracleLob tempBlbUpdate = (OracleLob)cmd.Parameters[0].Value;
                            tempBlbUpdate.BeginBatch(OracleLobOpenMode.ReadWrite);
                            tempBlbUpdate.Write(bytes, 0, bytes.Length);
                            tempBlbUpdate.EndBatch();

                            cmd.Parameters.Clear();

                            cmd.CommandType = CommandType.Text;
                            cmd.CommandText = "UPDATE coml_mdfe  SET xml_procmdfe = :clb "
                                + " WHERE empresa = " + this._empresa + " AND filial =  " + this._filial + " AND manifesto = :manifesto And serie = :serie";

                            cmd.Parameters.Add(new OracleParameter("clb", OracleType.Clob)).Value = tempBlbUpdate;
                            cmd.Parameters.Add(new OracleParameter("manifesto", OracleType.VarChar)).Value = manifesto;
                            cmd.Parameters.Add(new OracleParameter("serie", OracleType.VarChar)).Value = Prefixo;

                            try
                            {
                                cmd.ExecuteNonQuery();
                                tbAtualizaNota.Commit();
                            }
                            catch (OracleException e2)
                            {
                                // Rethrown as a plain Exception, so the catch(Exception) at the
                                // end of this block handles it, after the finally closes the
                                // connection.
                                throw new Exception("Erro na atualização do procxml no Mdfe ", e2);
                            }
                            finally
                            {
                                cmd.Dispose();
                                tbAtualizaNota.Dispose();
                                bdAtualizaNota.Close();
                            }

                            // ATUALIZA CHAVE NFE
                            chave = dat["chave_mdfe"].ToString();

                            OracleTransaction tbAtualizaChaveNota = null;

                            try
                            {
                                // The connection closed after the XML update is opened again for
                                // the barcode transaction.
                                bdAtualizaNota.Open();
                                cmd = bdAtualizaNota.CreateCommand();

                                tbAtualizaChaveNota = bdAtualizaNota.BeginTransaction();
                                cmd.Transaction = tbAtualizaChaveNota;

                                // cria blob temporario
                                cmd.CommandText = "declare xx clob; yy blob; begin   dbms_lob.createtemporary(yy, false, 0); :tempblob := yy; end;";
                                cmd.Parameters.Add(new OracleParameter("tempblob", OracleType.Blob)).Direction = ParameterDirection.Output;                               

                                cmd.ExecuteNonQuery();
                            }
                            catch (OracleException e2)
                            {
                                bdAtualizaNota.Close();
                                throw new Exception("Erro na atualização da chave no Mdfe ", e2);
                            }


                            OracleLob tempBlbUpdateC = null;

                            try
                            {
                                // The key is drawn through the form's barcode control, shown in
                                // ImgBarra and saved as JPEG bytes, so the visible image changes
                                // for each authorized row.
                                MemoryStream memMDFe = new MemoryStream();
                                this.codBarraLote.Text = chave;
                                this.ImgBarra.Image = this.codBarraLote.GetImage(ImageFormat.Jpeg);
                                this.ImgBarra.Image.Save(memMDFe, ImageFormat.Jpeg);
                                Byte[] bytesC = memMDFe.ToArray();

                                // Parameters[0] is still the output parameter of the block that
                                // created the temporary BLOB.
                                tempBlbUpdateC = (OracleLob)cmd.Parameters[0].Value;
                                tempBlbUpdateC.BeginBatch(OracleLobOpenMode.ReadWrite);
                                tempBlbUpdateC.Write(bytesC, 0, bytesC.Length);
                                tempBlbUpdateC.EndBatch();
                            }
                            catch (OracleException e2)
                            {
                                bdAtualizaNota.Close();
                                throw new Exception("Erro na atualização da chave no Mdfe ", e2);
                            }

                            // Parameters are cleared so the UPDATE binds only the BLOB, number and
                            // series.
                            cmd.Parameters.Clear();
                            cmd.CommandType = CommandType.Text;
                            cmd.CommandText = "UPDATE coml_mdfe  SET codigo_barras_mdfe = :blb "
                                + " WHERE empresa = " + this._empresa + " AND filial =  " + this._filial + " AND manifesto = :manifesto And serie = :serie";

                            cmd.Parameters.Add(new OracleParameter("blb", OracleType.Blob)).Value = tempBlbUpdateC;
                            cmd.Parameters.Add(new OracleParameter("manifesto", OracleType.VarChar)).Value = manifesto;
                            cmd.Parameters.Add(new OracleParameter("serie", OracleType.VarChar)).Value = Prefixo;
                            try
                            {
                                cmd.ExecuteNonQuery();
                                // Commits the barcode only if its UPDATE succeeds; the finally
                                // block closes the connection either way.
                                tbAtualizaChaveNota.Commit();
                            }
                            catch (OracleException e2)
                            {
                                throw new Exception("Erro na atualização da chave Mdfe ", e2);
                            }
                            finally
                            {
                                cmd.Dispose();
                                tbAtualizaChaveNota.Dispose();
                                bdAtualizaNota.Close();
                            }
                        }
                        catch (OracleException Err1)
                        {
                            // Oracle errors put the service's error code and text in the error
                            // form and move on to the next row.
                            MessageBox.Show(Err1.Message + "Não foi possível efetuar a atualização do manifesto na base de dados.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            this._formErroNF.dadosGradeResumo(Convert.ToInt32(manifesto), Prefixo, errCodigo, errDescricao, string.Empty);
                            this._formErroNF.ShowDialog();
                            continue;
                        }
                        catch (Exception Err)
                        {
                            // Other errors, including image errors and the rethrown update errors,
                            // are listed with a fixed description text.
                            MessageBox.Show(Err.Message + "Não foi possível efetuar a atualização do manifesto na base de dados.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            this._formErroNF.dadosGradeResumo(Convert.ToInt32(manifesto), Prefixo, "Carta Correção NFe: Não foi possível efetuar a atualização do manifesto na base de dados.", Err.Message, string.Empty);
                            this._formErroNF.ShowDialog();
                            continue;
                        }

                        // Shown once per authorized manifest, after all three updates have
                        // succeeded.
                        MessageBox.Show("MDFE: " + manifesto + " validado com sucesso!", "Consulta lotes MDFe", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        // Any code other than 100 adds the row to the error form and shows it
                        // modally, once per such row.
                        MessageBox.Show("Erro ao validar manifesto.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        this._formErroNF.dadosGradeResumo(Convert.ToInt32(manifesto), Prefixo, errCodigo, errDescricao, string.Empty);
                        this._formErroNF.ShowDialog();
                    }
                }
            }
            catch (Exception Err)
            {
                // Shows the full exception text; the statements after this catch also run.
                MessageBox.Show("Erro: " + Err);
                cmd.Dispose();
                bd.Dispose();
                bd.Close();
            }

            cmd.Dispose();
            bd.Dispose();
            bd.Close();
        } 

        /// <summary>
        /// Only digits and backspace (char 8) pass; any other key is marked handled and never
        /// reaches the text box.
        /// </summary>
        private void txtNFfinal_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar) && e.KeyChar != (char)8)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs the result query alone, without sending anything.
        /// </summary>
        private void btConsultaLote_Click(object sender, EventArgs e)
        {
            this.BuscaLoteMdfe();
        }

        /// <summary>
        /// Opens the connection if needed, runs one parameterised statement and returns true on
        /// success; any exception gives false with no detail, and the finally block closes the
        /// connection in every case, so callers get it back closed.
        /// </summary>
        private static bool executaDMLParametros(OracleConnection conexao, string sql, params OracleParameter[] parametros)
        {
            try
            {
                if (conexao.State != ConnectionState.Open)
                {
                    conexao.Open();
                }
                using (OracleCommand comando = conexao.CreateCommand())
                {
                    comando.CommandType = CommandType.Text;
                    comando.CommandText = sql;
                    comando.Parameters.AddRange(parametros);
                    comando.ExecuteNonQuery();
                }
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
    }
}
