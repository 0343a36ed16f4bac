/*
 * Helper code for a form that lists manifests (MDFe) in a grid and sends electronic invoices
 * (NF-e) by e-mail, using an Oracle database and files under _pastaNFE. A certificate check ties
 * the chosen certificate to the company's CNPJ and stores its name. XML helpers wrap an invoice
 * and its authorization protocol into an nfeProc document. The e-mail path is meant to run in
 * order: dadosDestinatarioEmail loads the recipient into shared fields, criaPastaArquivosZip and
 * criarArquivoZip build the ZIP, enviarEmail attaches the files and sends, and salvaDataEnvioEmail
 * records the date. Failures are reported through the shared resumoEmail text instead of
 * exceptions.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Data.OracleClient;
using System.Net.Mail;
using MDFe_Util;
using C1.Win.C1BarCode;
using C1.Win.C1Input;                  // Biblioteca para componentes Button
using C1.Win.C1FlexGrid;               // Biblioteca para personalizar o Grid
using C1.Win.C1Command;
using ClasseBelvebex;

using ICSharpCode.SharpZipLib.Zip;

namespace QuavoVex
{
	public partial class FormEnvioNF : System.Windows.Forms.Form
	{
		//================================================================================= Private Method
		private void _gridResumo_Click(object sender, EventArgs e)
		{
			// A click on the header row (row 0) over column 6 or 9 checks or unchecks every data
			// row in that column; the loops start at 1 to skip the header.
			if (_gridResumo.MouseRow == 0 && _gridResumo.MouseCol == 6)
			{
				// _flagSelecao is shared by both columns, so it holds one state: true means the
				// next header click checks everything, false means it unchecks, and each click
				// flips it.
				if (_flagSelecao)
				{
					for (int i = 1; i < _gridResumo.Rows.Count; i++)
						_gridResumo.SetCellCheck(i, 6, C1.Win.C1FlexGrid.CheckEnum.Checked);
					_flagSelecao = false;
				}
				else
				{
					for (int i = 1; i < _gridResumo.Rows.Count; i++)
						_gridResumo.SetCellCheck(i, 6, C1.Win.C1FlexGrid.CheckEnum.Unchecked);
					_flagSelecao = true;
				}
			}
			if (_gridResumo.MouseRow == 0 && _gridResumo.MouseCol == 9)
			{
				if (_flagSelecao)
				{
					for (int i = 1; i < _gridResumo.Rows.Count; i++)
						_gridResumo.SetCellCheck(i, 9, C1.Win.C1FlexGrid.CheckEnum.Checked);
					_flagSelecao = false;
				}
				else
				{
					for (int i = 1; i < _gridResumo.Rows.Count; i++)
						_gridResumo.SetCellCheck(i, 9, C1.Win.C1FlexGrid.CheckEnum.Unchecked);
					_flagSelecao = true;
				}
			}
		}

		/// <summary>
		/// Loops until the certificate is valid or the user declines a new pick, then saves its
		/// name for the company and branch and records its holder in _titularCertificado.
		/// </summary>
		private string nomeCertificado(string pNome, string pCNPJ)
		{
			string msgErro = String.Empty;
			string _Titular = String.Empty;
			string _Cnpj = String.Empty;
			string _DiasVencimento = String.Empty;
			string _Emissor = String.Empty;
			string _Serie = String.Empty;
			string _VencimentoCertificado = String.Empty;
			bool _continua = true;
			DialogResult _opcaoSelect;

			do
			{
				// Reset on each pass so only an explicit Yes in one of the dialogs below repeats
				// the loop.
				_opcaoSelect = DialogResult.No;

				// Pesquisa a chave dos certificados
				int _Retorno = mUtil.PegaDadosCertificado(ref pNome, out msgErro, out _Titular, out _Cnpj, out _DiasVencimento, out _Emissor, out _Serie, out _VencimentoCertificado);
				// Return codes of 6004 and above are treated as errors, and the utility's message
				// is shown to the user.
				if (_Retorno >= 6004)
				{
					_opcaoSelect = MessageBox.Show(msgErro + "\nDeseja selecionar um novo Certificado?", "MDFe Belvebex", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
					_continua = false;
					// Clearing the name means the next pass calls PegaDadosCertificado with an
					// empty name instead of the rejected one.
					pNome = string.Empty;
				}
				else if (_Cnpj.Substring(0, 8) != pCNPJ.Substring(0, 8))
				{
					// Only the first 8 digits, the CNPJ root shared by a company's branches, are
					// compared: 12345678000199 and 12345678000280 match. Substring throws if
					// either CNPJ has fewer than 8 characters.
					_opcaoSelect = MessageBox.Show("Este Certificado não pertence a esta empresa.\nDeseja selecionar um novo Certificado?", "MDFe Belvebex", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
					_continua = false;
					pNome = string.Empty;
				}
				else
					_continua = true;

			} while (_opcaoSelect == DialogResult.Yes);

			// After a No, _continua stays false, nothing is written and an empty name is returned.
			if (_continua)
			{
				OracleConnection _conexao = Classe.ConexaoBanco();
				// Single quotes in the name are doubled so it stays one SQL string literal.
				string _Insert = "UPDATE sist_empresa SET nfe_certificado = '" + (pNome ?? string.Empty).Replace("'", "''") + "' WHERE empresa = " + _empresa + " AND filial = " + _filial;
				bool _sucesso = Classe.ExecutaDML(_conexao, _Insert);
				if(!_sucesso)
				{
					MessageBox.Show("Não foi possível realizar a atualização do Certificado no Banco de Dados da Empresa: " + _Insert, "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}

			// Set on every exit, so after a failure it holds the holder of the last certificate
			// read.
			_titularCertificado = _Titular;
			return pNome;
		}

		/// <summary>
		/// Rebuilds the summary grid from scratch and puts it in painelResumoNFeLote, leaving only
		/// the header row.
		/// </summary>
		private void montaGradeResumo()
		{
			try
			{
				// Errors from disposing the previous grid are ignored.
				_gridResumo.Dispose();
			}
			catch
			{
			}
			btImprimir.Enabled = true;
			btXMLDanfe.Enabled = true;
			btGerarPDFlote.Enabled = true;
			_gridResumo = new C1.Win.C1FlexGrid.C1FlexGrid();
			// Define as propriedades do Grid 
			_gridResumo.Size = new System.Drawing.Size(400, 200);
			_gridResumo.Dock = DockStyle.Fill;
			_gridResumo.VisualStyle = C1.Win.C1FlexGrid.VisualStyle.Office2007Blue;
			_gridResumo.Styles.Alternate.BackColor = System.Windows.Forms.ProfessionalColors.ToolStripGradientMiddle;
			_gridResumo.FocusRect = FocusRectEnum.Solid;
			_gridResumo.SelectionMode = SelectionModeEnum.Row;                                    
			// Define as colunas do grid                                                         
			_gridResumo.Cols.Count = 6;            
			// One row, row 0, which holds the captions set below.
			_gridResumo.Rows.Count = 1;            
			// No fixed columns, so column 0 is an ordinary data column and not a row header.
			_gridResumo.Cols.Fixed = 0;            

			_gridResumo.Location = new System.Drawing.Point(0, 0);

			// Define as propriedades das colunas do Grid 
			// CNF
			_gridResumo.Cols[0].AllowEditing = false;
			_gridResumo.Cols[0].AllowDragging = false;
			_gridResumo.Cols[0].Width = 65;
			// SERIE
			_gridResumo.Cols[1].AllowEditing = false;
			_gridResumo.Cols[1].AllowDragging = false;
			_gridResumo.Cols[1].Width = 35;
			// DATA EMISSAO
			_gridResumo.Cols[2].AllowEditing = false;
			_gridResumo.Cols[2].AllowDragging = false;
			_gridResumo.Cols[2].Width = 95;
			// CHAVE DE ACESSO
			_gridResumo.Cols[3].AllowEditing = false;
			_gridResumo.Cols[3].AllowDragging = false;
			_gridResumo.Cols[3].Width = 360;
			// DANFE
			_gridResumo.Cols[4].AllowEditing = true;
			_gridResumo.Cols[4].AllowDragging = true;
			_gridResumo.Cols[4].Width = 60;
			// Impresso
			_gridResumo.Cols[5].AllowEditing = false;
			_gridResumo.Cols[5].AllowDragging = false;
			_gridResumo.Cols[5].Width = 60;

			// Nomeia as colunas do grid
			_gridResumo.Cols[0].Caption = "Manifesto";
			_gridResumo.Cols[1].Caption = "Série";
			_gridResumo.Cols[2].Caption = "Data Emissão";
			_gridResumo.Cols[3].Caption = "Chave MDFe";
			_gridResumo.Cols[4].Caption = "MDanfe";
			_gridResumo.Cols[5].Caption = "Impresso";

			_gridResumo.Select(0, 0);
			// The handler is attached to the new instance; handlers on the disposed grid do not
			// carry over.
			_gridResumo.Click +=new EventHandler(_gridResumo_Click);

			painelResumoNFeLote.Controls.Add(_gridResumo);
		}

		/// <summary>
		/// Método para criar arquivo XML sem correspondência no protocolo
		/// </summary>
		/// <param name="pNotaSerie"></param>
		/// <param name="pXmlNfe"></param>
		/// <returns></returns>
		private string criaArquivo(string pNotaSerie, string pXmlNfe)
		{
			// The path is joined without a separator after _pastaNFE, so that folder string must
			// end with one, and the ErroXML subfolder must already exist. For lot 15 and "34-4"
			// the file is ErroXML\Lote-15-Nota-34-4.xml.
			string _pathXML = _pastaNFE + "ErroXML\\" + "Lote-" + _idLote + "-Nota-" + pNotaSerie + ".xml";
			// FileMode.Append adds to an existing file, so repeated calls for the same lot and
			// note put several XML texts in one file.
			FileStream arquivo = new FileStream(_pathXML, FileMode.Append);
			StreamWriter sw = new StreamWriter(arquivo, Encoding.UTF8);
			sw.Write(pXmlNfe);
			sw.Flush();
			sw.Close();
			arquivo.Close();
			return _pathXML;
		}

		/// <summary>
		/// Método para ajustar arquivo XML da NFe e concatenar os arquivo XML de resposta da Sefaz.
		/// </summary>
		/// <param name="xmlNota"></param>
		/// <param name="xmlResposta"></param>
		/// <returns></returns>
		private string ajustaXML(string xmlNota, string xmlResposta)
		{
			// Opens an nfeProc root whose versao attribute comes from ide_verProc. The invoice and
			// the protocol taken from the response go inside it.
			string _xml = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><nfeProc xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" versao=\"" + ide_verProc + "\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">";

			// Takes the first protNFe element at or after index 1. If it is missing, _pos1 is -1
			// and the next IndexOf throws.
			int _pos1 = xmlResposta.IndexOf("<protNFe versao", 1);
			// Adding 10, the length of "</protNFe>", keeps the closing tag in the substring.
			int _pos2 = xmlResposta.IndexOf("</protNFe>", _pos1) + 10;
			string _xmlResposta = xmlResposta.Substring(_pos1, (_pos2 - _pos1));

			// Only a declaration written exactly as <?xml version="1.0" encoding="UTF-8"?> is
			// removed; any other form stays inside the root.
			_xml = _xml + (xmlNota.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "")) + _xmlResposta;
			_xml = _xml + "</nfeProc>";

			return _xml;
		}

		/// <summary>
		/// Método para ajustar XML de Retorno do evento de Cancelamento no Sefaz
		/// </summary>
		/// <param name="xmlNota"></param>
		/// <param name="xmlResposta"></param>
		/// <param name="pChaveNFE"></param>
		/// <returns></returns>
		private string ajustaXMLRetorno(string xmlNota, string xmlResposta, string pChaveNFE)
		{
			// Each field is cut between its tags, and the number added is the opening tag's length
			// (7 for <nProt>, 10 for <verAplic> and <dhRecbto>, 8 for <digVal>). Each search takes
			// the first tag at or after index 1.
			int _pos = xmlResposta.IndexOf(@"<nProt>", 1) + 7;
			int _fim = xmlResposta.IndexOf(@"</nProt>", _pos);
			string _protocolo = xmlResposta.Substring(_pos, (_fim - _pos));
			_pos = xmlResposta.IndexOf(@"<verAplic>", 1) + 10;
			_fim = xmlResposta.IndexOf(@"</verAplic>", _pos);
			string _ver = xmlResposta.Substring(_pos, (_fim - _pos));
			_pos = xmlResposta.IndexOf(@"<digVal>", 1) + 8;
			_fim = xmlResposta.IndexOf(@"</digVal>", _pos);
			string _digVal = xmlResposta.Substring(_pos, (_fim - _pos));
			_pos = xmlResposta.IndexOf(@"<dhRecbto>", 1) + 10;
			_fim = xmlResposta.IndexOf(@"</dhRecbto>", _pos);
			string _data = xmlResposta.Substring(_pos, (_fim - _pos));

			// Builds a protNFe from the extracted values, with tpAmb 1, cStat 100 and its
			// authorization text fixed. The Id is "ID" plus the protocol number, and the key comes
			// from pChaveNFE, not from the response.
			string XML = "<protNFe versao=\"" + ide_verProc + "\"><infProt Id=\"ID" + _protocolo + "\"><tpAmb>1</tpAmb><verAplic>" + _ver + "</verAplic><chNFe>" + pChaveNFE + "</chNFe><dhRecbto>" + _data + "</dhRecbto><nProt>" + _protocolo + "</nProt><digVal>" + _digVal + "</digVal><cStat>100</cStat><xMotivo>Autorizado o uso da NF-e</xMotivo></infProt></protNFe>";

			// Same envelope as ajustaXML, with the built protNFe placed after the invoice.
			string _xml = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><nfeProc xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" versao=\"" + ide_verProc + "\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">";
			_xml = _xml + (xmlNota.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "")) + XML;
			_xml = _xml + "</nfeProc>";

			return _xml;
		}

		// Teste para gravação de BLOB 
		private void btteste_Click(object sender, EventArgs e)
		{
			// Stores a barcode JPEG in a BLOB column of a fixed row of coml_nota inside one
			// transaction.
			Classe.Sessao = _sessaoAmbiente;
			OracleConnection sqlcon = Classe.ConexaoBanco();
			sqlcon.Open();
			OracleCommand sSQL = new OracleCommand();

			//Cria os objetos de command para LOB e popula os mesmos com referências válidas dos respectivos objetos no banco de dados
			sSQL = sqlcon.CreateCommand();
			OracleTransaction cTrans = sqlcon.BeginTransaction();
			sSQL.Transaction = cTrans;
			// The anonymous PL/SQL block creates temporary LOBs and returns them as output
			// parameters, giving the client LOB locators it can write into.
			sSQL.CommandText = "declare xx clob; yy blob; begin dbms_lob.createtemporary(xx, false, 0); :tempclob := xx;  dbms_lob.createtemporary(yy, false, 0); :tempblob := yy; end;";
			sSQL.Parameters.Add(new OracleParameter("tempclob", OracleType.Clob)).Direction = ParameterDirection.Output;
			sSQL.Parameters.Add(new OracleParameter("tempblob", OracleType.Blob)).Direction = ParameterDirection.Output;
			sSQL.ExecuteNonQuery();

			//Cria os objetos de memória Stream para BLOB e popula o mesmo com referências válidas dos objetos que pretendemos para o repositório
			MemoryStream memSblob = new MemoryStream();
			codBarraLote.Text = "42100982915620000115550040000000341233689484";
			ImgBarra.Image = codBarraLote.GetImage(ImageFormat.Jpeg);
			ImgBarra.Image.Save(memSblob, System.Drawing.Imaging.ImageFormat.Jpeg);

			// Criar e popular o respectivo array de bytes
			byte[] blobbytes = memSblob.ToArray();

			//Copia os objetos e os dados do Stream para LOB e passa os mesmo para os parâmetros de memórias, posteriormente executa o comando e realiza o COMMIT
			OracleLob blotemp = null;
			// Parameters[1] is the BLOB parameter, the second one added.
			blotemp = (OracleLob)sSQL.Parameters[1].Value;
			// Writes between BeginBatch and EndBatch go to the LOB as one batch.
			blotemp.BeginBatch(OracleLobOpenMode.ReadWrite);
			blotemp.Write(blobbytes, 0, blobbytes.Length);
			blotemp.EndBatch();

			// The same command and transaction are reused: the old parameters are cleared and the
			// filled LOB is bound to the UPDATE.
			sSQL.Parameters.Clear();
			sSQL.CommandType = CommandType.Text;
			sSQL.CommandText = "UPDATE coml_nota set codigo_barras_nfe= :blb  where empresa = 999 and filial = 0 and nota_fiscal = 34 and serie = '4'";
			sSQL.Parameters.Add(new OracleParameter("blb", OracleType.Blob)).Value = blotemp;

			try
			{
				sSQL.ExecuteNonQuery();
				cTrans.Commit();
			}
			catch (OracleException ex)
			{
				// Only OracleException is wrapped; the finally block still disposes the command
				// and transaction and closes the connection.
				throw new Exception("Erro na atualização do xml na nota ", ex);
			}
			finally
			{
				sSQL.Dispose();
				cTrans.Dispose();
				sqlcon.Close();
			}
		}

		/// <summary>
		/// Método para gerar o arquivo xml na pasta para ser escolhido no Anexo do Email.
		/// </summary>
		/// <param name="pNotaFiscal"></param>
		/// <param name="pSerie"></param>
		/// <param name="pCaminho"></param>
		/// <returns></returns>
		private bool geraXml(string pNotaFiscal, string pSerie, string pCaminho)
		{
			// Reads the stored manifest XML for situations 0 and 2; quotes in the series are
			// doubled for the SQL literal.
			string _sXml = Classe.DBRetornaValor(@"SELECT xml_procmdfe FROM coml_mdfe WHERE empresa = " + _empresa + @" AND filial = " + _filial + @" AND manifesto = " + pNotaFiscal + @" AND serie = '" + (pSerie ?? string.Empty).Replace("'", "''") + @"' and situacao in( 0, 2)");
			// An empty result means no file is written and false is returned.
			if (_sXml.Length < 1)
			{
				pCaminho = "";
				return false;
			}
			
			pCaminho = _pastaNFE + "\\MDFE_" + pNotaFiscal + "_" + pSerie + ".xml";
			// FileMode.Create replaces a file of the same name, so the file always holds only the
			// last XML read.
			FileStream arquivo = new FileStream(pCaminho, FileMode.Create);
			StreamWriter sw = new StreamWriter(arquivo, Encoding.UTF8);
			sw.Write(_sXml);
			sw.Flush();
			sw.Close();
			arquivo.Close();

			return true;
		}

		/// <summary>
		/// Método para atualizar o campo envio_email quando o Email da NFe é enviado
		/// </summary>
		/// <param name="nota"></param>
		/// <returns></returns>
		private bool salvaDataEnvioEmail(string nota, string serie)
		{
			Classe.Sessao = _sessaoAmbiente;
			OracleConnection sqlcon = Classe.ConexaoBanco();
			try
			{
				// nota is placed inside IN(...), so it may be one number or a comma-separated list
				// such as "34,35". The date is the current date as a short-date string in the
				// current culture.
				string sSQL = "UPDATE coml_nota SET envio_email = '" + System.DateTime.Now.ToShortDateString() + "' WHERE empresa = " + _empresa + " AND filial = " + _filial + " AND nota_fiscal in( " + nota + ")  AND serie = '" + (serie ?? string.Empty).Replace("'", "''") + "'";
				bool retorno = Classe.ExecutaDML(sqlcon, sSQL);
				if (!retorno)
				{
					// This text is shown after the e-mail itself succeeded, which is why it begins
					// with "Porém" ("However").
					resumoEmail = "Porém não foi possível salvar a Data de Envio.";
					return false;
				}
				return true;
			}
			catch (Exception exception)
			{
				resumoEmail = "Porém não foi possível salvar a Data de Envio. " + exception.Message;
				return false;
			}
			finally
			{
				// Closed and disposed whatever the outcome, including after an exception.
				sqlcon.Close();
				sqlcon.Dispose();
			}		
		}

		/// <summary>
		/// Método para criar Arquivo ZIP
		/// </summary>
		/// <param name="nota"></param>
		/// <param name="serie"></param>
		/// <returns></returns>
		private bool criarArquivoZip(string nota, string serie, string caminhoXML, string EnviaBoleto)
		{
			// The ZIP goes to an ArquivosZip subfolder of caminhoXML, which must exist (see
			// criaPastaArquivosZip), and is named like 34_4.zip.
			ZipFile arquivoZip = ZipFile.Create(caminhoXML + @"\ArquivosZip\" + nota + "_" + serie + ".zip");
			try
			{
				arquivoZip.BeginUpdate();
				string caminho = caminhoXML + @"\" + nota + "_" + serie + ".xml";
				// The transform strips the folder part, so each entry holds only the file name,
				// e.g. 34_4.xml instead of the full path.
				arquivoZip.NameTransform = new ZipNameTransform(caminho.Substring(0, caminho.LastIndexOf("\\")));
				arquivoZip.Add(caminho);

				caminho = caminhoXML + @"\" + nota + "_" + serie + ".pdf";
				arquivoZip.NameTransform = new ZipNameTransform(caminho.Substring(0, caminho.LastIndexOf("\\")));
				arquivoZip.Add(caminho);

				// EnviaBoleto is compared with the text "Checked", the name of the check state, so
				// any other value leaves the boleto out.
				if (EnviaBoleto == "Checked")
				{
					// The file name has a space before ".pdf" and must match the name of the file
					// on disk.
					caminho = caminhoXML + @"\" + nota + "_" + serie + "_BoletoNF .pdf";
					arquivoZip.NameTransform = new ZipNameTransform(caminho.Substring(0, caminho.LastIndexOf("\\")));
					arquivoZip.Add(caminho);
				}
				// Changes are written to the archive at CommitUpdate; any exception up to here
				// sets resumoEmail and returns false, and the archive is still closed in finally.
				arquivoZip.CommitUpdate();
				return true;
			}
			catch (Exception exception)
			{
				resumoEmail = "Não foi possível criar o arquivo ZIP. " + exception.Message;
				return false;
			}
			finally
			{
				arquivoZip.Close();
			}
		}

		/// <summary>
		/// Método de criação da pasta ArquivosZip para envio de E-mail
		/// </summary>
		/// <returns></returns>
		private bool criaPastaArquivosZip()
		{
			try
			{
				// The folder is created only when missing, so repeat calls do nothing; any
				// exception returns false.
				if (!System.IO.Directory.Exists(_pastaNFE + "\\ArquivosZip"))
				{
					System.IO.Directory.CreateDirectory(_pastaNFE + "\\ArquivosZip");
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Método para o envio de email formatado
		/// </summary>
		/// <param name="nota"></param>
		/// <param name="serie"></param>
		/// <returns></returns>
		private bool enviarEmail(string nota, string serie, string EnviaBoleto)
		{
			try
			{
				//formatação do assunto do email
				email.Subject = "NFe " + nota + "_" + serie + " - " + nomeFantasiaRemetente;
				email.IsBodyHtml = true;
				email.Body = "<font face='calibri'>Prezado (a)" +
					"<br><br>Em Anexo segue Nota Fiscal eletrônica (NFe) da Empresa:" +
					"<br><b>" + nomeFantasiaRemetente + "<br>CNPJ: " + cnpjEmpresaRemetente + "</b>" +
					"<br><br>Para a Empresa:" +
					"<br><b>" + nomeDestinatario + "<br>CNPJ: " + cnpjDestinatario + "</b>" +
					"<br><br>Número da NFe: " + nota +
					"<br>Série da NFe: " + serie +
					"<br>Valor Faturado: R$ " + valorFaturado.ToString("##,###,###,##0.00") +
					"<br>Chave de Acesso: <b>" + chaveDestinatario + "</b>" +
					"<br><br><p align='justify'>Caso não consiga abrir o arquivo pdf ou xml, favor descompactar o arquivo " + nota + "_" + serie + ".zip. " +
					"Caso seja necessário a mudança do e-mail para enviar a NFe, favor responder este e-mail, " +
					"informando o novo e-mail para mudança.</p>" +
					"<p align='justify'>Para verificar a validade da assinatura e autenticidade do arquivo XML o destinatário tem à disposição o aplicativo \"visualizador\", " +
					"desenvolvido pela Receita Federal do Brasil - disponível na opção \"download\" do " +
					"Portal Nacional da NF-e (<a href='www.nfe.fazenda.gov.br'>www.nfe.fazenda.gov.br</a>)." +
					" Tanto o emitente, quanto o destinatário da NF-e deverão conservar a NF-e em arquivo XML " +
					"pelo prazo previsto na legislação, para apresentação ao fisco quando solicitado, " +
					"e utilizar o código \"55\" na escrituração da NF-e para identificar o modelo.</p>" +
					"<p>Nota eletrônica gerada por Belvebex® Tecnologia - <a href='www.fornecedor.example'>www.fornecedor.example</a>.</p>" +
					"<br>Atenciosamente<br><br>___________________________________________" +
					"<br><b>" + nomeFantasiaRemetente + "</b>" +
					"<br>" + nomeRazaoRemetente +
					"<br>" + cnpjEmpresaRemetente +
					"<br>" + foneEmpresaRemetente + ".</font>";

				//Anexos
				foreach (Attachment anexoAnterior in email.Attachments) anexoAnterior.Dispose();
				// The shared message is reused for each note, so the old attachments are disposed
				// first to release their files, then cleared.
				email.Attachments.Clear();

				Attachment anexo;
				// Attachments are read from _pastaNFE, so the XML, PDF and the ZIP from
				// criarArquivoZip must already exist there under the nota_serie names.
				anexo = new Attachment(_pastaNFE + "\\" + nota + "_" + serie + ".xml");
				email.Attachments.Add(anexo);

				anexo = new Attachment(_pastaNFE + "\\" + nota + "_" + serie + ".pdf");
				email.Attachments.Add(anexo);

				if (EnviaBoleto == "Checked")
				{
					anexo = new Attachment(_pastaNFE + "\\" + nota + "_" + serie + "_BoletoNF .pdf");
					email.Attachments.Add(anexo);
				}

				anexo = new Attachment(_pastaNFE + "\\ArquivosZip\\" + nota + "_" + serie + ".zip");
				email.Attachments.Add(anexo);

				// Any failure while attaching or sending, such as a missing file, returns false
				// with the exception message in resumoEmail.
				smtp.Send(email);
				return true;
			}
			catch (Exception exception)
			{
				resumoEmail = exception.Message;
				return false;
			}
		}

		/// <summary>
		/// Método para obter informações do destinatário para o envio do e-mail formatado
		/// </summary>
		/// <param name="nota"></param>
		/// <param name="serie"></param>
		/// <returns></returns>
		private bool dadosDestinatarioEmail(string nota, string serie)
		{
			Classe.Sessao = _sessaoAmbiente;
			OracleConnection sqlcon = Classe.ConexaoBanco();
			OracleDataAdapter adapter = new OracleDataAdapter();
			DataSet ds = new DataSet();

			// Joins the correspondent, the client and the invoice to get the recipient's document
			// number, name, NF-e e-mail, invoice value and access key.
			adapter.SelectCommand = new OracleCommand("SELECT a.cpf_cnpj cnpj, a.nome nome, b.email_nfe email, c.valor_nota valor, c.chave_nfe chave FROM sist_correntista a, coml_cliente b, coml_nota c WHERE a.codigo = b.codigo AND a.codigo = c.cliente AND c.nota_fiscal = :p_nota AND c.serie = :p_serie AND c.empresa = :p_empresa AND c.filial = :p_filial", sqlcon);
			try
			{
				// nota must parse as an integer; if not, Convert throws and the catch returns
				// false.
				adapter.SelectCommand.Parameters.Add(":p_nota", OracleType.Number, 10).Value = Convert.ToInt32(nota);
				adapter.SelectCommand.Parameters.Add(":p_serie", OracleType.VarChar, 2).Value = serie;
				adapter.SelectCommand.Parameters.Add(":p_empresa", OracleType.Number, 3).Value = _empresa;
				adapter.SelectCommand.Parameters.Add(":p_filial", OracleType.Number, 3).Value = _filial;
				adapter.Fill(ds, "Dest");
				// Only the first row is used. If nothing matched, Rows[0] throws and the catch
				// reports it.
				cnpjDestinatario = ds.Tables["Dest"].Rows[0]["cnpj"].ToString();
				// Fewer than 12 characters is treated as a CPF (format 1), otherwise as a CNPJ
				// (format 0).
				if (cnpjDestinatario.Length < 12)
					cnpjDestinatario = FormataCPFeCNPJ(cnpjDestinatario, 1);
				else
					cnpjDestinatario = FormataCPFeCNPJ(cnpjDestinatario, 0);
				nomeDestinatario = ds.Tables["Dest"].Rows[0]["nome"].ToString();
				emailDestinatario = ds.Tables["Dest"].Rows[0]["email"].ToString();
				// The value goes through its text form and is parsed with the current culture.
				valorFaturado = Convert.ToDouble(ds.Tables["Dest"].Rows[0]["valor"].ToString());
				chaveDestinatario = ds.Tables["Dest"].Rows[0]["chave"].ToString();

				// The recipient list is cleared so an address from an earlier note is not kept.
				email.To.Clear();
				if (emailDestinatario != "")
				{
					email.To.Add(emailDestinatario);
				}
				else
				{
					resumoEmail = "Endereço de E-mail do Destinatário não definido. Informe o e-mail no campo 'E-mail para NFe' do programa 203.";
					return false;
				}
				return true;
			}
			catch (Exception exception)
			{
				resumoEmail = "Não foi possível obter os dados do destinatário do E-mail. " + exception.Message;
				return false;
			}
			finally
			{
				// The data set, the adapter and the connection are disposed in every case.
				ds.Dispose();
				adapter.Dispose();
				sqlcon.Dispose();
			}
		}
	}
}
