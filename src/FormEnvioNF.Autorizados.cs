/*
 * Works on authorized manifests through a summary grid, `_gridResumo`, which is filled from Oracle
 * by the search button and whose checked rows the other buttons act on. The e-mail button first
 * loads the sender's SMTP settings and company data into shared form fields and the `smtp`/`email`
 * objects. For each selected row it checks the PDF files, builds the XML and zip, looks up the
 * recipient, sends, records the send date, and writes a per-note status into a second grid,
 * `gridEmail`. The batch PDF button turns the checked manifest numbers into a comma list, reads
 * their stored processed XML, renders one PDF per record through `mUtil` and then marks those
 * manifests as printed. Helpers report failures through the shared `resumoEmail` field, which the
 * callers copy into messages or grid cells.
 */
using System;
using System.Text;
using System.Windows.Forms;
using C1.Win.C1Input;
using C1.Win.C1Ribbon;
using System.Drawing;
using C1.Win.C1FlexGrid;
using System.Data;
using System.Data.OracleClient;

using System.Net.Mail;

using ElveTia;
using System.IO;
using ClasseBelvebex;
using System.Xml;
using System.Security.Cryptography;
using MDFe_Util;


namespace QuavoVex
{
    public partial class FormEnvioNF : System.Windows.Forms.Form
    {
        /// <summary>
        /// Loads the current user's mailbox settings and the current company's name, CNPJ and phone
        /// into form fields, then configures the shared `smtp` client and `email.From`. Returns
        /// false with the reason in `resumoEmail` on the first missing required value, or when
        /// anything throws. An empty query result lands in the catch as well, because `Rows[0]`
        /// throws. `email` must already exist, since `From` is set on it.
        /// </summary>
        private bool dadosRemetenteEmail()
        {
            // Sets the session on `Classe` before asking it for a connection, the same order used
            // by the other database calls in this form.
            Classe.Sessao = _sessaoAmbiente;
            OracleConnection ConecBanco = Classe.ConexaoBanco();

            OracleDataAdapter comando = new OracleDataAdapter();
            OracleDataAdapter comando2 = new OracleDataAdapter();

            DataSet ds = new DataSet();

            // Joins the user to the chat contact whose contact field equals the user's e-mail. If
            // no contact matches, no row comes back; if several match, only the first row is read
            // below.
            comando.SelectCommand = new OracleCommand("SELECT a.email email, "
                                                    + "b.usuario_email login, "
                                                    + "b.senha_email senha, " 
                                                    + "b.smtp_email smtp, " 
                                                    + "b.ssl_email ssl, "
                                                    + "b.porta_smtp porta "
                                                    + "FROM sist_usuario a, sist_chat_contatos b "
                                                    + "WHERE a.codigo = :p_usuario AND a.email = b.contato ", ConecBanco);

            // Company data is keyed by both `empresa` and `filial`, so each branch has its own
            // name, CNPJ and phone.
            comando2.SelectCommand = new OracleCommand("SELECT razao_social, fantasia, cnpj, ddd_fone ddd, fone " 
                                                     + "FROM sist_empresa WHERE empresa = :p_empresa AND filial = :p_filial ", ConecBanco);

            try
            {
                // `_usuarioAmbiente` must be numeric; otherwise `Convert.ToInt32` throws and the
                // user sees the generic "could not obtain sender data" message from the catch.
                comando.SelectCommand.Parameters.Add(":p_usuario", OracleType.Number, 7).Value     = Convert.ToInt32(_usuarioAmbiente);
                comando2.SelectCommand.Parameters.Add(":p_empresa", OracleType.Number, 3).Value    = _empresa;
                comando2.SelectCommand.Parameters.Add(":p_filial", OracleType.Number, 3).Value     = _filial;
            
                // The connection is not opened here because `DataAdapter.Fill` opens and closes a
                // closed connection by itself; both result sets go into the same `DataSet` under
                // separate table names.
                comando.Fill(ds, "Remetente");
                comando2.Fill(ds, "Empresa");

                emailRemetente          = ds.Tables["Remetente"].Rows[0]["email"].ToString();
                loginEmail              = ds.Tables["Remetente"].Rows[0]["login"].ToString();
                senhaEmail              = ds.Tables["Remetente"].Rows[0]["senha"].ToString();
                hostEmail               = ds.Tables["Remetente"].Rows[0]["smtp"].ToString();
                segurancaEmail          = ds.Tables["Remetente"].Rows[0]["ssl"].ToString();
                portaEmail              = ds.Tables["Remetente"].Rows[0]["porta"].ToString();
                nomeRazaoRemetente      = ds.Tables["Empresa"].Rows[0]["razao_social"].ToString();
                nomeFantasiaRemetente   = ds.Tables["Empresa"].Rows[0]["fantasia"].ToString();
                cnpjEmpresaRemetente    = ds.Tables["Empresa"].Rows[0]["cnpj"].ToString();
                // A document shorter than 12 characters is formatted with the 11-digit CPF mask
                // (type 1), and anything longer with the 14-digit CNPJ mask (type 0). For example,
                // "12345678901" becomes "123.456.789-01", and "12345678000100" becomes
                // "12.345.678/0001-00".
                if (cnpjEmpresaRemetente.Length < 12)
                {
                    cnpjEmpresaRemetente    = FormataCPFeCNPJ(cnpjEmpresaRemetente, 1);
                }
                else
                {
                    cnpjEmpresaRemetente = FormataCPFeCNPJ(cnpjEmpresaRemetente, 0);
                }
                // Builds a display phone such as "(11) 40040000"; null columns simply leave the
                // parentheses empty.
                foneEmpresaRemetente    = "(" + ds.Tables["Empresa"].Rows[0]["ddd"] + ") " + ds.Tables["Empresa"].Rows[0]["fone"];

                // The checks run in the order host, port, SSL, sender and credentials, and the
                // first missing value aborts. Settings already applied to `smtp` before an abort
                // stay on the shared client.
                if (hostEmail != "")
                {
                    smtp.Host = hostEmail;
                }
                else
                {
                    resumoEmail = "Endereço do Host SMTP não definido. Informe os dados de E-mail no cadastro de chat.";
                    return false;
                }

                // An empty port falls back to 25, while a non-numeric port throws and is caught
                // below.
                if (portaEmail != "")
                {
                    smtp.Port = Convert.ToInt32(portaEmail);
                }
                else
                {
                    smtp.Port = 25;
                }

                // Only the exact value "S" turns SSL on; any other non-empty value turns it off,
                // and an empty value is an error.
                if (segurancaEmail != "")
                {
                    if (segurancaEmail == "S")
                    {
                        smtp.EnableSsl = true;
                    }
                    else
                    {
                        smtp.EnableSsl = false;
                    }
                }
                else
                {
                    resumoEmail = "Segurança do E-mail (SSL) não definida. Informe os dados de E-mail no cadastro de chat.";
                    return false;
                }

                if (emailRemetente != "")
                {
                    // The `MailAddress` constructor throws on a malformed address, and that error
                    // reaches the catch below.
                    email.From = new MailAddress(emailRemetente);
                }
                else
                {
                    resumoEmail = "Endereço de E-mail do Remetente não definido. Informe os dados de E-mail no cadastro de chat.";
                    return false;
                }

                // Authentication is mandatory here: a sender without both login and password
                // cannot send.
                if ((loginEmail != "") && (senhaEmail != ""))
                {
                    smtp.Credentials = new System.Net.NetworkCredential(loginEmail, senhaEmail);
                }
                else
                {
                    resumoEmail = "Login e Senha do Remetente não definidos. Informe os dados de E-mail no cadastro de chat.";
                    return false;
                }
                return true;
            }
            catch (Exception erro)
            {
                resumoEmail = "Não foi possível obter os dados do remetente do E-mail.\n" + erro.Message;
                return false;
            }
            finally
            {
                // The finally block also runs on the early false returns, so the data set,
                // adapters and connection are released on every path.
                ds.Dispose();
                comando.Dispose();
                comando2.Dispose();
                ConecBanco.Dispose();
            }
        }

        /// <summary>
        /// Applies a punctuation mask to a digit string. Type 0 uses the CNPJ layout and needs at
        /// least 14 characters; any other type uses the CPF layout and needs at least 11. Extra
        /// characters are ignored. Shorter or null input makes `Substring` throw, and the method
        /// then returns a fixed error text instead of a document, so callers never get an
        /// exception.
        /// </summary>
        private string FormataCPFeCNPJ(String Dado, int Tipo)
        {
            string documento;
            try
            {
                if (Tipo == 0)
                {
                    documento = String.Format("{0}.{1}.{2}/{3}-{4}", Dado.Substring(0, 2), Dado.Substring(2, 3), Dado.Substring(5, 3), Dado.Substring(8, 4), Dado.Substring(12, 2));
                }
                else
                {
                    documento = String.Format("{0}.{1}.{2}-{3}", Dado.Substring(0, 3), Dado.Substring(3, 3), Dado.Substring(6, 3), Dado.Substring(9, 2));
                }
            }
            catch
            {
                documento = "Não foi possível formatar o CNPJ";
            }
            return documento;
        }

  
        /// <summary>
        /// Builds a fresh result grid for each e-mail run, with the columns note, series and
        /// status. Row 0 is the header, so the first added item lands in row 1; the `linha` counter
        /// in `btEnviarEmail_Click` relies on this.
        /// </summary>
        private void montaGradeEmail()
        {
            gridEmail = new C1FlexGrid();
            gridEmail.Size = new Size(600, 200);
            gridEmail.Dock = System.Windows.Forms.DockStyle.Fill;
            gridEmail.VisualStyle = VisualStyle.Office2007Blue;
            gridEmail.Styles.Alternate.BackColor = ProfessionalColors.ToolStripGradientMiddle;
            gridEmail.FocusRect = FocusRectEnum.Solid;
            gridEmail.SelectionMode = SelectionModeEnum.Row;
            // With `Cols.Fixed` set to 0, there is no row-header column, so column 0 holds the
            // note number itself.
            gridEmail.Cols.Count = 3;
            gridEmail.Rows.Count = 1;
            gridEmail.Cols.Fixed = 0;
            gridEmail.Location = new Point(0, 0);

            gridEmail.Cols[0].AllowEditing = false;
            gridEmail.Cols[0].AllowDragging = false;
            gridEmail.Cols[0].Width = 80;
            gridEmail.Cols[1].AllowEditing = false;
            gridEmail.Cols[1].AllowDragging = false;
            gridEmail.Cols[1].Width = 60;
            // Only the status column is editable and draggable, so the user can widen or select
            // long error texts while the note and series stay fixed.
            gridEmail.Cols[2].AllowEditing = true;
            gridEmail.Cols[2].AllowDragging = true;
            gridEmail.Cols[2].Width = 620;

            gridEmail.Cols[0].Caption = "Nota";
            gridEmail.Cols[1].Caption = "Série";
            gridEmail.Cols[2].Caption = "Status";

            gridEmail.Select(0, 0);


            // The grid lives inside `tlResumoEmail`; `btFecharResumo_Click` later disposes it when
            // the summary panel closes.
            tlResumoEmail.Controls.Add(gridEmail);
        
        }

        /// <summary>
        /// Exports the e-mail result grid to an `.xls` file chosen by the user. Any exception,
        /// including a failed write, is reported as a permission problem on the selected folder.
        /// </summary>
        private void btSalvarConteudo_Click(object sender, EventArgs e)
        {
            try
            {
                DialogoBox.FileName = "ResumoEmail.xls";
                DialogoBox.Filter = "Arquivos de Excel |*.xls";

                // A cancelled dialog or an empty file name simply does nothing.
                if (DialogoBox.ShowDialog() == DialogResult.OK && DialogoBox.FileName.Length > 0)
                {
                    gridEmail.SaveExcel(DialogoBox.FileName);
                    MessageBox.Show("Conteúdo da Grade de Resumo Salvo com Sucesso!");
                }
            }
            catch
            {
                MessageBox.Show("Não foi possível salvar o conteúdo da Grade de Resumo de E-mail." + "\n" + "Verifique se você tem permissão para salvar pasta selecionada.");
            }
        
        }

        /// <summary>
        /// Undoes what a finished e-mail run set up: hides the summary panel, disposes the result
        /// grid and re-enables the lot menu that `btEnviarEmail_Click` disabled.
        /// </summary>
        private void btFecharResumo_Click(object sender, EventArgs e)
        {
            try
            {
                panelResumoEmail.Visible = false;
                gridEmail.Dispose();
                painelMenuNFeLote.Enabled = true;
            }
            catch (Exception erro)
            {
                MessageBox.Show("Não foi possível fechar o painel de Resumo de E-mails.\n\n" + erro.Message);
            }
        
        }

        private void btAssinar_Click(object sender, EventArgs e)
        {
        }

        private void btCriarProtNFe_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shows fixed informational text in a message box; nothing is queried or checked.
        /// </summary>
        private void btVersaoBib_Click(object sender, EventArgs e)
        {
            string versaoUtil;

            versaoUtil = "NFe_Util:\n.\n\n";
            versaoUtil += "Silk icon set 1.3:\nhttp://www.famfamfam.com/lab/icons/silk/\nCreative Commons.";

            MessageBox.Show(versaoUtil, "MDFe Belvebex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Asks `mUtil.StatusServico` for the web service status, passing the state code,
        /// environment, certificate name and the layout version string "3.00". The readable status
        /// comes back as the return value, and the raw response XML through `retorno`.
        /// </summary>
        private void btVerificarCon_Click(object sender, EventArgs e)
        {
            string retorno = "";
            string respostaWS = "";

            respostaWS = mUtil.StatusServico(_siglaWS, _tipoAmbiente, _nomeCertificadoEmpresa, "3.00", out retorno);

            // When `retorno` is not valid XML, `IndentarXML` shows the parse error itself and
            // returns an empty string, so the final box then shows an empty XML section.
            retorno = IndentarXML(retorno);

            MessageBox.Show("Status do Serviço de Recepção de NF-e:\n" + respostaWS + "\n\nXML de resposta do Web Service:\n\n" + retorno, "MDFe Belvebex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
        }

        //--Indentar arquivos XML
        private string IndentarXML(string xml)
        {
            // The writer encodes into an in-memory stream, which is later rewound and read back as
            // the result string.
            MemoryStream stringStream = new MemoryStream();
            XmlTextWriter textWriter = new XmlTextWriter(stringStream, System.Text.Encoding.Unicode);
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops `LoadXml` from fetching any external DTD or entity referenced
            // by the response.
            xmlDoc.XmlResolver = null;
            try
            {
                // load the xmlstring to the XmlDocument
                xmlDoc.LoadXml(xml);

                // set the formatting as Indented
                textWriter.Formatting = Formatting.Indented;

                // write dom xml to the xmltextwriter
                xmlDoc.WriteContentTo(textWriter);

                // flush and put the pointer to the start of the stream
                textWriter.Flush();
                // Writing leaves the stream position at the end; without rewinding, `ReadToEnd`
                // would return an empty string.
                stringStream.Seek(0, SeekOrigin.Begin);

                // read the stream
                StreamReader reader = new StreamReader(stringStream);

                // return the formatted string to caller
                return reader.ReadToEnd();
            }
            catch (Exception ex)
            {
                // Parse or write errors are shown to the user, and the method returns an empty
                // string instead of throwing.
                MessageBox.Show(ex.Message);
                return String.Empty;
            }
        }

        private void btCancelarNFe_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens the search dialog modally and, if it was confirmed, loads the matching manifests
        /// into `_gridResumo`. Each record becomes one row: column 0 is the manifest number, 1 the
        /// issue date, 2 the key, 3 an empty checkbox cell, 4 the observation text and 5 the
        /// printed flag.
        /// </summary>
        private void btBuscarNFautorizadas_Click(object sender, EventArgs e)
        {
            FormConsultaNFautorizada buscarNotas = new FormConsultaNFautorizada(this);
            buscarNotas.ShowDialog();
            // `Resumo` runs whether the dialog was confirmed or cancelled; only the loading below
            // depends on `flagRetorno`.
            Resumo();

            if (buscarNotas.flagRetorno == false)
            {
                buscarNotas.Dispose();
                return;
            }

            int nInicial        = buscarNotas.notaInicial;
            int nFinal          = buscarNotas.notaFinal;
            string nLote        = buscarNotas.Lote;
           
            buscarNotas.Dispose();

            // The summary grid is placed in the lot panel before the query runs, so it is shown
            // even when no row comes back.
            painelResumoNFeLote.Controls.Add(_gridResumo);

            Classe.Sessao = _sessaoAmbiente;

            OracleConnection ConecBanco = Classe.ConexaoBanco(); //--Abertura de conexao com o Oracle
            OracleCommand comando = new OracleCommand();
            comando.Connection = ConecBanco;
            comando.CommandType = System.Data.CommandType.Text;
            // Builds the observation text in SQL, for example "Lote Nº: 12.   Autorizado.
            // Impressa: Não.". A null lot shows 0, and situation 0, 1 or 2 becomes authorized,
            // cancelled or closed. Only records with a protocol are listed.
            comando.CommandText = 
                                 "select n.manifesto, n.serie, to_char(n.data_emissao, 'DD/MM/YYYY') emissao, chave_mdfe," +
                                 "'Lote Nº: '||nvl(n.LOTE_NUMERO,0) ||'.   '||decode(n.situacao,0,'Autorizado'," +
                                 "1,'Cancelado',2,'Encerrado')||'.   '||Decode(n.impressa,'S', 'Impressa: Sim.', " +
                                 "'Impressa: Não.')obs, nvl(impressa, 'N') impressa, nvl(mdfe_autorizada, 'N') mdfe_autorizada " +
                                 "from coml_mdfe n " +
                                 " where n.empresa  = :p_empresa " +
                                 "and n.filial   = :p_filial " +
                                 "and n.serie    = :p_serie " +
                                 "and (n.manifesto >= :p_nota_inicial or :p_nota_inicial = 0) " +
                                 "and (n.manifesto <= :p_nota_final or :p_nota_final = 0) " +
                                 "and n.situacao in(0,1,2)  and n.protocolo is not null " +
                                 " order by 1";

            comando.Parameters.Add("p_empresa",     OracleType.Number,  3).Value = _empresa;
            comando.Parameters.Add("p_filial",      OracleType.Number,  3).Value = _filial;
            // A bound of 0 disables that side of the range. For example, start 0 and end 150
            // returns every manifest up to 150, and 0 for both returns the whole series.
            comando.Parameters.Add("p_nota_inicial", OracleType.Number, 10).Value = nInicial;
            comando.Parameters.Add("p_nota_final",  OracleType.Number, 10).Value = nFinal;
            // The series comes from `txtSerieLote`, not from the search dialog, so the series
            // typed on the form filters the search.
            comando.Parameters.Add("p_serie", OracleType.VarChar, 2).Value = txtSerieLote.Text;

            try
            {
                ConecBanco.Open();
                OracleDataReader dr = Classe.DBReader();
                dr = comando.ExecuteReader();

                while (dr.Read())   //--Percorrer cada registro do reader
                {
                    _gridResumo.AddItem(dr["manifesto"] + "\t" + dr["emissao"] + "\t" + dr["chave_mdfe"] + "\t\t" + dr["obs"] + "\t" + dr["impressa"]);
                                       
                    // Column 3 gets an unchecked box on each new row; this is the selection column
                    // read by the batch PDF and XML buttons.
                    _gridResumo.SetCellCheck(_gridResumo.Rows.Count - 1, 3, CheckEnum.Unchecked);
                    // The batch PDF button is enabled only when at least one row was read.
                    btGerarPDFlote.Enabled = true;
                }
            }
            catch (Exception erro)
            {
                comando.Dispose();
                ConecBanco.Close();
                ConecBanco.Dispose();
                MessageBox.Show("Não foi possível obter o intervalo de Manifestos.\n\n" + erro.Message, "MDFe Belvebex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                // The finally block releases the command and connection on both the success and
                // the error path.
                comando.Dispose();
                ConecBanco.Close();
                ConecBanco.Dispose();
            }
        }

        #region Eventos clique [botão enviar e-mail]

        /// <summary>
        /// Sends the selected notes by e-mail, one at a time, and records each outcome in
        /// `gridEmail`. A failure on one note writes its reason in that note's row and moves on to
        /// the next, so a single bad note never stops the batch.
        /// </summary>
        private void btEnviarEmail_Click(object sender, EventArgs e)
        {
            string Select       = string.Empty;
            string boleto       = string.Empty;
            bool ConfirmaSelect = false;

            string nomeHistorico = _pastaNFE + "\\";            

            int linha = 0;
          
            // The zip folder must exist before any database or mail work starts; otherwise the
            // user is asked to create it and nothing else happens.
            if (!criaPastaArquivosZip())
            {
                MessageBox.Show("Não foi possível criar a pasta 'ArquivosZip' em " + nomeHistorico + "\n" + 
                                "Crie a pasta manualmente no endereço indicado e repita o processo.", 
                                "MDFe Belvebex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            try
            {
                Cursor.Current      = System.Windows.Forms.Cursors.WaitCursor;
                // A new `MailMessage` is created on each click, before `dadosRemetenteEmail` sets
                // its sender; the finally block disposes it.
                email               = new System.Net.Mail.MailMessage();

                lbMensagemStatus.Text = "Buscando Dados do Remetente...";

                // Without complete sender settings, no note is processed and the result grid is
                // never built.
                if (dadosRemetenteEmail() == false)
                {
                    MessageBox.Show("Não é possível o Envio de E-mails!\n" + "\n" + resumoEmail, "MDFe Belvebex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return;
                }

                montaGradeEmail();

                for (int i = 1; i < _gridResumo.Rows.Count; i++)
                {
                    // The e-mail run reads its selection from column 6, and column 9 holds the
                    // boleto flag for the same row.
                    Select   = _gridResumo.GetCellCheck(i, 6).ToString(); //--Confirmação de NF-e Impressa
                    boleto   = _gridResumo.GetCellCheck(i, 9).ToString(); //--Confirmação do Boleto na Nota

                    // A checked boleto forces the row to be sent even when its column 6 box is
                    // clear.
                    if(boleto == "Checked")
                        Select = "Checked";     //--com o boleto marcado, a nota é enviada mesmo sem estar marcada

                    if (Select == "Checked")
                    {
                        ConfirmaSelect = true;

                        // Every note uses the form-level `_numeroSerie`, not a series taken from
                        // its grid row.
                        string numeroNota           = _gridResumo.GetData(i, 0).ToString();
                        string numeroSerieNota      = _numeroSerie;
                        // `linha` is incremented before `AddItem`, so it always equals the new
                        // row's index in `gridEmail` (row 0 is the header). For example, the first
                        // selected note lands in row 1.
                        linha++;

                        try
                        {
                            gridEmail.AddItem(numeroNota + "\t" + numeroSerieNota + "\t" + "Aguarde, Processando E-mail...");

                            lbMensagemStatus.Text       = "Preparando Arquivos para o E-mail...";

                            // The note's PDF must already exist under the name note_series.pdf,
                            // for example "123_1.pdf" for note 123 of series 1.
                            if (!File.Exists(nomeHistorico + "\\" + numeroNota + "_" +  numeroSerieNota + ".pdf"))
                            {
                                gridEmail.SetData(linha, 2, "Falha no Envio. É necessária a geração do arquivo PDF desta nota para o envio do E-mail.");
                                continue;
                            }

                            if (boleto == "Checked")    //--Verificar se existe o arquivo PDF do Boleto
                            {
                                // The boleto file name has a space before the extension, for
                                // example "123_1_BoletoNF .pdf", and it must match exactly.
                                if (!File.Exists(nomeHistorico + "\\" + numeroNota + "_" + numeroSerieNota + "_BoletoNF " + ".pdf"))
                                {
                                    gridEmail.SetData(linha, 2, "Falha no Envio. É necessária a geração do arquivo PDF deste boleto para o envio do E-mail.");
                                    continue;
                                }
                            }

                            // The order matters: the XML must exist before `criarArquivoZip` packs
                            // the files, and the recipient lookup comes after packing, so a note
                            // without an address still leaves its zip on disk.
                            if (!geraXml(numeroNota, numeroSerieNota, nomeHistorico))
                            {
                                gridEmail.SetData(linha, 2, "Falha no Envio. Não foi possível gerar o Arquivo XML.");
                                continue;
                            }


                            if (!criarArquivoZip(numeroNota, numeroSerieNota, nomeHistorico, boleto))
                            {
                                gridEmail.SetData(linha, 2, "Falha no Envio. " + resumoEmail);
                                continue;
                            }

                            lbMensagemStatus.Text = "Buscando Dados do Destinatário...";
                            if (dadosDestinatarioEmail(numeroNota, numeroSerieNota) == false)
                            {
                                gridEmail.SetData(linha, 2, resumoEmail);
                                continue;
                            }

                            lbMensagemStatus.Text = "Enviando o E-mail...";
                            if (!enviarEmail(numeroNota, numeroSerieNota, boleto))
                            {
                                gridEmail.SetData(linha, 2, "Falha no Envio. " + resumoEmail);
                                continue;
                            }

                            // The send has already succeeded at this point. If recording the date
                            // fails, the row says "sent" followed by the reason held in
                            // `resumoEmail`.
                            if (salvaDataEnvioEmail(numeroNota, numeroSerieNota))
                            {
                                gridEmail.SetData(linha, 2, "E-mail enviado com Sucesso!");

                                string situacaoEnvio = _gridResumo.GetData(i, 5).ToString();
                                // Rewrites column 5 as "E-mail:   " plus today's short date plus
                                // ".", followed by the previous text. If that text already started
                                // with "E-mail:", its first 21 characters are dropped: a
                                // 10-character prefix, a 10-character date such as "05/03/2024"
                                // and the dot. This keeps only one send date on repeated sends,
                                // provided the short date has 10 characters.
                                _gridResumo.SetData(i, 5, "E-mail:   " + DateTime.Now.ToShortDateString() + "." + situacaoEnvio.Substring(situacaoEnvio.StartsWith("E-mail:") ? 21 : 0));
                                _gridResumo.SetCellImage(i, 5, QuavoVex.Properties.Resources.enviado);
                            }
                            else
                            {
                                gridEmail.SetData(linha, 2, "E-mail enviado com sucesso, " + resumoEmail);
                            }
                        }
                        catch (Exception erroEnvio)
                        {
                            // An exception for one note is written into that note's row, and the
                            // loop continues with the next one.
                            gridEmail.SetData(linha, 2, erroEnvio.Message);
                        }

                    }//--fim do para adicionar os e-mails selecionados na grade        
                }

                // When nothing was selected, the empty result grid is discarded and the user is
                // asked to select notes.
                if (!ConfirmaSelect)
                {
                    gridEmail.Dispose();
                    MessageBox.Show("Selecione as Notas que deseja enviar por E-mail.", "MDFe Belvebex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
                else
                {
                    // The lot menu stays disabled while the summary panel is open;
                    // `btFecharResumo_Click` re-enables it.
                    painelMenuNFeLote.Enabled   = false;
                    panelResumoEmail.Visible    = true;
                }
            }
            catch (Exception erroGeral)
            {
                MessageBox.Show(erroGeral.Message, "MDFe Belvebex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                // Also runs after the early return on missing sender data, so the message, status
                // label and cursor are always reset.
                email.Dispose();
                lbMensagemStatus.Text = "";
                Cursor.Current = System.Windows.Forms.Cursors.Default;
            }

        }
        #endregion
                
        #region Clique, evento de gerar PDF do lote       
        /// <summary>
        /// Builds PDFs for the manifests checked in column 3 of `_gridResumo`, then marks them as
        /// printed in the database.
        /// </summary>
        private void btGerarPDFlote_Click(object sender, EventArgs e)
        {

            try
            {
                Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                string selecionar = string.Empty;

                string mansLote = string.Empty;
                string mansLoteNaoImpressa = string.Empty;

                string impressa = string.Empty;
                for (int linha = 1; linha < _gridResumo.Rows.Count; linha++)
                {
                    selecionar = _gridResumo.GetCellCheck(linha, 3).ToString(); //--Confirmação de mdfe
                    // `impressa` is reset to "N" for every row, so each selected manifest is added
                    // to both comma lists.
                    impressa   = "N";

                    if (selecionar == "Checked")
                    {
                        string manifesto = _gridResumo.GetData(linha, 0).ToString();
                        long numeroManifesto;
                        // Only values that parse as numbers enter the lists, because the lists are
                        // later written directly into SQL `IN` clauses. For example, selecting 10
                        // and 12 gives "10,12".
                        if (!long.TryParse(manifesto, out numeroManifesto))
                        {
                            continue;
                        }

                        if (mansLote != string.Empty)
                        {
                            mansLote += ",";
                        }

                        mansLote += manifesto;

                        if (impressa == "N")
                        {
                            if (mansLoteNaoImpressa != string.Empty)
                            {
                                mansLoteNaoImpressa += ",";
                            }

                            mansLoteNaoImpressa += manifesto;
                        }
                    }
                }

                // Stops before any folder or database work when no numeric manifest was selected.
                if (mansLote == "")
                {
                    MessageBox.Show("Selecione pelo menos uma nota para a Impressão.", "MDFe Belvebex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    return;
                }

                string nomeHistorico = _pastaNFE + "\\";

                try
                {
                    if (!Directory.Exists(nomeHistorico))
                    {
                        Directory.CreateDirectory(nomeHistorico);
                    }
                }
                catch
                {
                    MessageBox.Show("Não foi possível criar a pasta: " + _pastaNFE + ".\nFavor criar manualmente.", "MDFe Belvebex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return;
                }

                string xmlLoteRes   = string.Empty;
                string numlog       = string.Empty;
                
                // The manifest list is embedded in the SQL text, while company, branch and series
                // are bound as parameters.
                string sqlProcxml = " select xml_procmdfe xml " +
                                    " from coml_mdfe " +
                                    " where empresa = :p_empresa" +
                                    " and filial = :p_filial" +
                                    " and manifesto in( " + mansLote + ")" +
                                    "  and serie = :p_serie";

                using (OracleConnection Conec = Classe.ConexaoBanco())
                using (OracleCommand comando = Classe.ConexaoComando(sqlProcxml))
                {
                    comando.Connection      = Conec;
                    comando.CommandType     = System.Data.CommandType.Text;
                    comando.Parameters.Add("p_empresa", OracleType.Number, 3).Value = _empresa;
                    comando.Parameters.Add("p_filial", OracleType.Number, 3).Value = _filial;
                    // A null series is bound as an empty string.
                    comando.Parameters.Add("p_serie", OracleType.VarChar).Value = _numeroSerie ?? "";

                    try
                    {
                        Conec.Open();
                        OracleDataReader read = Classe.DBReader();
                        read = comando.ExecuteReader();

                        while (read.Read())  //--Percorrer cada registro do reader
                        {
                            xmlLoteRes  = read["xml"].ToString();

                            // Renders one PDF per returned XML into `_pastaNFE`, with the file
                            // name taken from the manifest ID pattern. A result of 7902 or more
                            // counts as a failure and shows the log text in `numlog`; any other
                            // result shows a success box, once for each record.
                            int sucessoEnvio = mUtil.geraPdfDAMDFE(xmlLoteRes, "", "N", "[PASTA=" + _pastaNFE + "\\][MDFeId.PDF]", out numlog);

                            if (sucessoEnvio >= 7902)
                            {
                                MessageBox.Show("Processo de geração do PDF falhou..." + numlog);
                            }
                            else
                            {
                                MessageBox.Show("Arquivo PDF gerado na pasta " + _pastaNFE, "MDFe Belvebex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                            }
                        }
                    }
                    catch (Exception erro)
                    {
                        // On a query or rendering exception the method returns here, so the
                        // printed-flag update below is skipped.
                        MessageBox.Show("Erro: " + erro);
                        comando.Dispose();
                        Conec.Dispose();
                        Conec.Close();
                        return;
                    }
                    finally
                    {
                        comando.Dispose();
                        Conec.Dispose();
                        Conec.Close();
                    }
                }

                // Runs after the rendering loop even if some PDFs reported a failure, because
                // those results only produce a message.
                if (mansLoteNaoImpressa != "")
                {
                    Classe.Sessao = _sessaoAmbiente;

                    OracleConnection upConec = Classe.ConexaoBanco();
                    // This statement is built as plain text: company and branch are numeric
                    // fields, the manifest list holds only parsed numbers, and single quotes in
                    // the series are doubled.
                    string sqlImpresa = "update coml_mdfe " +
                                        " set impressa = 'S' " +
                                        " where empresa = " + _empresa +
                                        " and filial = " + _filial +
                                        " and manifesto in( " + mansLoteNaoImpressa + ")" +
                                        "  and serie = '" + (_numeroSerie ?? "").Replace("'", "''") + "'";

                    // On failure the user sees the full SQL text that was attempted.
                    bool sucessoUpd = Classe.ExecutaDML(upConec, sqlImpresa);
                    if (sucessoUpd == false)
                    {
                        MessageBox.Show("Erro na atualização do manifesto como impressa = sim.\n\n" + sqlImpresa, "MDFe Belvebex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    }
                    // Only `Close` is called on this connection.
                    upConec.Close();
                }
            }
            catch (Exception erro)
            {
                MessageBox.Show(erro.Message, "ERRO: ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }
        #endregion
        
        #region Clique, evento de extrair XML [botao geração DANFE]
        /// <summary>
        /// Generates the XML file for each manifest checked in column 3, always passing the series
        /// "0". Failures are collected and reported in a single message at the end.
        /// </summary>
        private void btXMLDanfe_Click(object sender, EventArgs e)
        {
            string nomeHistorico = _pastaNFE + "\\";
            string msgFalha = string.Empty;
            bool retornoGeraXml = false;
            bool selecionar = false;
            string Select = string.Empty;

            try
            {
                // The output folder is created on demand; if that fails, no XML is attempted.
                if (!Directory.Exists(nomeHistorico))
                {
                    Directory.CreateDirectory(nomeHistorico);
                }
            }
            catch
            {
                MessageBox.Show("Não foi possível criar a pasta: " + _pastaNFE + ".\nFavor criar manualmente.", "MDFe Belvebex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            try
            {
                Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                for (int i = 1; i < _gridResumo.Rows.Count; i++)
                {
                    Select = _gridResumo.GetCellCheck(i, 3).ToString();

                    if (Select == "Checked")
                    {
                        selecionar = true;

                        string numeroNota = _gridResumo.GetData(i, 0).ToString();
                        string numeroSerieNota = "0";
                        if (!geraXml(numeroNota, numeroSerieNota, nomeHistorico))
                        {
                            // Collects failures as "12, 15, " so they can be listed together
                            // later.
                            msgFalha = msgFalha + numeroNota + ", ";
                        }
                        else
                        {
                            retornoGeraXml = true;
                        }
                    }
                }
                // There are three outcomes: nothing selected, at least one file generated (with or
                // without some failures), or every selected note failed.
                if (selecionar == false)
                {
                    MessageBox.Show("Selecione pelo menos uma nota para a criação do Arquivo XML.", "MDFe Belvebex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
                else if (retornoGeraXml == true)
                {
                    if (msgFalha.Length >= 1)
                    {
                        // Drops the trailing ", " so the list reads "12, 15".
                        MessageBox.Show("Os Arquivos XML estão sendo gerados na pasta " + _pastaNFE + ".\n\n" + "Porém não foi possível gerar o Arquivo XML da(s) nota(s) " + msgFalha.Substring(0, msgFalha.Length - 2) + ".", "MDFe Belvebex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    }
                    else
                    {
                        MessageBox.Show("Arquivo XML gerado na pasta " + _pastaNFE + ".", "MDFe Belvebex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
                else
                {
                    MessageBox.Show("Não foi possível gerar o Arquivo XML.", "MDFe Belvebex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
            catch (Exception erro)
            {
                MessageBox.Show(erro.Message, "MDFe Belvebex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }
        #endregion
    }
}
