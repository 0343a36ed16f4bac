/*
 * Windows Forms window that starts from command-line session arguments, connects to an Oracle
 * database and loads the company's electronic-manifest parameters through the stored procedure
 * pkgNFE.NFE_SERVER. Load runs in a fixed order: parse arguments, build the connection, read
 * parameters, check the program version against the one stored per company and branch, make sure
 * the XML and ErroXML folders exist, then call intervaloNotas. If any required step fails, it
 * shows a message and exits. Default keeps a single lazily created form that is cleared when it
 * closes. Resumo rebuilds the six-column summary grid and enables the print and XML buttons.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.OracleClient;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows.Forms;

using C1.Win.C1BarCode;
using C1.Win.C1Command;

using C1.Win.C1FlexGrid;
using C1.Win.C1Input;
using C1.Win.C1Ribbon;

using ClasseBelvebex;
using ICSharpCode.SharpZipLib.Zip;
using MDFe_Util;
using NFSe_Util;
using System.Net.Security;



namespace QuavoVex
{
    public partial class FormEnvioNF : Form
    {
        #region Fields

        /// <summary>
        /// Shared instance handed out by Default; set back to null when that form closes, so the
        /// next Default call builds a new form instead of reusing a disposed one.
        /// </summary>
        private static FormEnvioNF defaultInstance;

        /// <summary>
        /// Helper used for every database step here: session, connection string, single-value
        /// queries, commands, readers, adapters and DML.
        /// </summary>
        private readonly ClasseBelvebex.ClasseBelvebex Classe = new ClasseBelvebex.ClasseBelvebex();

        private readonly NFSe_Util.Util NFServicoUtil = new NFSe_Util.Util();

        private readonly MDFe_Util.Util mUtil = new MDFe_Util.Util();

        private readonly DataSet dsServico = new DataSet();

        private readonly SmtpClient smtp = new SmtpClient();

        private string RegistrosServicos = "";

        private string _CNPJEmpresaPrestadora = "";

        private string _StringConexao = "";

        private string _chaveMDFe = string.Empty;

        private string _codigoMunicipioIBGE = "";

        private string _codigoseguranca = "Belvebex";

        private string _empresaAmbiente = "";

        private string _filialAmbiente = "";

        private bool _flagSelecao = true;

        private string _inscricaoMunicipal = "";

        private string _licenca_bibl_servico = "";

        private string _licenca_biblioteca = "";

        private string _licenca_bibl_mdfe = "";

        private string _modeloNFE = "";

        private string _motivoCancelamento = "";

        private string _nomeCertificadoEmpresa = "";

        private string _numeroSerie = string.Empty;

        /// <summary>
        /// Company XML folder read from sist_empresa with "\MDFE" appended; Load also creates an
        /// ErroXML subfolder under it.
        /// </summary>
        private string _pastaNFE = "";

        private string _permiteUsoBoleto3000 = "N";

        private string _proxy = "";

        private string _senha = "";

        private string _sessaoAmbiente = "";

        private string _siglaUF = "SC";

        private string _siglaWS = "SVRS";

        /// <summary>
        /// Starts at 2 and is replaced by nfe_tipo_ambiente when the parameter cursor returns a
        /// row; a value of 2 adds the test-environment label to the title.
        /// </summary>
        private int _tipoAmbiente = 2;

        private int _tipoAmbienteServicos = 2;

        private int _tipoLayout = 1;

        private string _titularCertificado = string.Empty;

        private string _usuario = "";

        private string _usuarioAmbiente = "";

        private string chaveDestinatario = string.Empty;

        private string cnpjDestinatario = string.Empty;

        private string cnpjEmpresaRemetente = string.Empty;

        private string emailDestinatario = string.Empty;

        private string emailRemetente = string.Empty;

        private string emi_CNPJ = "";

        private string foneEmpresaRemetente = string.Empty;

        private string hostEmail = string.Empty;

        /// <summary>
        /// Stays 55 unless _modeloNFE converts to an integer, because Load swallows the conversion
        /// error.
        /// </summary>
        private int ide_mod = 55;

        /// <summary>
        /// Replaced only when VERSAO_LICENCA reads exactly "2.00"; any other value keeps "1.10".
        /// </summary>
        private string ide_verProc = "1.10";

        private string loginEmail = string.Empty;

        private string nomeDestinatario = string.Empty;

        private string nomeFantasiaRemetente = string.Empty;

        private string nomeRazaoRemetente = string.Empty;

        private string pathArquivo = "";

        private string portaEmail = string.Empty;

        private string resumoEmail = string.Empty;

        private string segurancaEmail = string.Empty;

        private string senhaEmail = string.Empty;

        #endregion Fields

        private bool GerarPDF;

        private int _empresa;

        private int _filial;

        private bool _flagErroNota;

        private FormErroNF _formErroNF;

        /// <summary>
        /// Summary grid that Resumo recreates on each call after disposing the previous one.
        /// </summary>
        private C1FlexGrid _gridResumo;

        private int _idLote;

        private int _notaFinal;

        private int _notaInicial;

        private OracleDataAdapter adapter;

        private MailMessage email;

        private C1FlexGrid gridEmail;

        private bool houveErroServico;

        /// <summary>
        /// Numeric IBGE state code from CODIGO_IBGE_ESTADO; an empty or non-numeric value throws
        /// inside the parameter read.
        /// </summary>
        private int ide_cUF;

        private int ide_nNF;

        private int ide_serie;

        private C1.Win.C1Input.C1Button btCancelarNFe;

        private C1.Win.C1Input.C1Button btConsMdfeNaoEncerrados;

        private SaveFileDialog DialogoBox;

        private C1DockingTab GuiaNFe;

        private ToolTip toolTipLote;

        private FolderBrowserDialog folderDialog;

        private C1DockingTabPage guiaNFeLote;

        private C1StatusBar c1StatusBar1;

        private RibbonLabel lbMensagemStatus;

        #region Properties

        /// <summary>
        /// Creates the form on first access and reuses it until it closes.
        /// </summary>
        public static FormEnvioNF Default
        {
            get
            {
                if (defaultInstance == null)
                {
                    defaultInstance = new FormEnvioNF();

                    // Subscribed only once, when the instance is created, so closing clears the
                    // reference exactly for that instance.
                    defaultInstance.FormClosed += defaultInstance_FormClosed;
                }

                return defaultInstance;
            }
        }
        private RibbonButton btCertificadoDigital;
        private RibbonButton btVerificarCon;
        private RibbonButton btVersaoBib;
        private Panel painelResumoNFeLote;
        private Panel panelResumoEmail;
        private ToolStrip toolStrip1;
        private ToolStripLabel toolStripLabel1;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btSalvarResumoEmail;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton btFecharResumoEmail;
        private TableLayoutPanel tlResumoEmail;
        private Panel painelMenuNFeLote;
        public bool imprimiuPDF;
        private C1.Win.C1Input.C1Button btNovoLote;
        private C1.Win.C1Input.C1Button btImprimir;
        private C1.Win.C1Input.C1Button btXMLDanfe;
        private C1.Win.C1Input.C1Button btGerarPDFlote;
        private C1.Win.C1Input.C1Button btBuscarNFautorizadas;
        private PictureBox ImgBarra;
        private C1BarCode codBarraLote;
        private GroupBox gbLotesSemValidacao;
        private C1.Win.C1Input.C1Button btConsultaLote;
        private ComboBox cbConsultaLote;
        private Label label8;
        private GroupBox groupBox1;
        private ComboBox cbTpEmissao;
        private GroupBox gbNFeLote;
        private C1.Win.C1Input.C1Button c1Button1;
        private C1.Win.C1Input.C1TextBox txtNFinicial;
        private C1.Win.C1Input.C1TextBox txtSerieLote;
        private C1.Win.C1Input.C1TextBox txtNFfinal;
        private C1.Win.C1Input.C1Button btGerarNFeLote;
        private Label lbSerieLote;
        private Label lbNFfinal;
        private Label lbNFinicial;
        private ToolStrip miniToolStrip;
        private double valorFaturado;
        private C1.Win.C1Input.C1Button btEncerrarMdfe;
        private C1.Win.C1Input.C1Button consultaMDFeData;
        private Label label14;
        private DateTimePicker date_datafinal;
        private Label label13;
        private DateTimePicker date_datainicio;
        #endregion Properties

        #region Constructors

        public FormEnvioNF()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Methods

        private static void defaultInstance_FormClosed(object sender, FormClosedEventArgs e)
        {
            defaultInstance = null;
        }

        /// <summary>
        /// Scans the installed image encoders in order and returns the first one whose MimeType
        /// equals the argument exactly (a case-sensitive string comparison), for example
        /// "image/jpeg". Returns null when none matches.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            ImageCodecInfo[] encoders;

            encoders = ImageCodecInfo.GetImageEncoders();

            for (int j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                {
                    return encoders[j];
                }
            }

            return null;
        }

        /// <summary>
        /// Needs _empresa and _filial to be set first. Reads pasta_xml_nfe for that company and
        /// branch and appends "\MDFE", so "C:\XML" becomes "C:\XML\MDFE". If the folder cannot be
        /// created, it only warns and leaves _pastaNFE set.
        /// </summary>
        private void AlimentaParametroNFe()
        {
            string strSql = "select pasta_xml_nfe from sist_empresa where empresa = " + _empresa + " and filial = " + _filial;

            _pastaNFE = Classe.DBRetornaValor(strSql);

            // An empty query result still gets the suffix, which gives the path "\MDFE".
            _pastaNFE += "\\MDFE";

            try
            {
                if (!Directory.Exists(_pastaNFE))
                {
                    Directory.CreateDirectory(_pastaNFE);
                }
            }
            catch
            {
                MessageBox.Show("Não foi possível criar a pasta: " + _pastaNFE + ". Favor criar manualmente", "MDFe Belvebex",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void FormEnvioNF_Load(object sender, EventArgs e)
        {
            // These stay disabled until Resumo runs; Resumo re-enables print and XML but not the
            // PDF batch button.
            btImprimir.Enabled = false;
            btXMLDanfe.Enabled = false;
            btGerarPDFlote.Enabled = false;

            string strSql = string.Empty;
            string licencaAux = string.Empty;

            // Index 5 requires the combo to hold at least six items; with fewer the setter throws
            // before any parameter is read.
            cbTpEmissao.SelectedIndex = 5;

            GuiaNFe.SelectedTab = guiaNFeLote;

            Text = Text + "     Versão " + Application.ProductVersion.Trim();

            Classe.VariaveisAmbiente();

            // Element 0 is the executable path and goes through the same prefix test. Each value
            // follows its two-character flag directly, so "-e12" gives "12". An argument shorter
            // than two characters throws, and the empty catch then stops the loop, leaving later
            // arguments unread.
            string[] args = Environment.GetCommandLineArgs();

            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i].Substring(0, 2) == "-s")
                    {
                        _sessaoAmbiente = args[i].Substring(2, args[i].Length - 2);
                    }
                    else if (args[i].Substring(0, 2) == "-u")
                    {
                        _usuarioAmbiente = args[i].Substring(2, args[i].Length - 2);
                    }
                    else if (args[i].Substring(0, 2) == "-e")
                    {
                        _empresaAmbiente = args[i].Substring(2, args[i].Length - 2);
                    }
                    else if (args[i].Substring(0, 2) == "-f")
                    {
                        _filialAmbiente = args[i].Substring(2, args[i].Length - 2);
                    }
                }
            }
            catch
            {
            }

            try
            {
                // All four values are required. If any is missing, the form is disposed and the
                // application exits before any database access.
                if (_sessaoAmbiente.Length < 1 || _usuarioAmbiente.Length < 1 || _empresaAmbiente.Length < 1 ||
                    _filialAmbiente.Length < 1)
                {
                    MessageBox.Show("Houve Violação nos Parâmetros.", "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    base.Dispose();

                    Application.Exit();

                    return;
                }

                // Non-numeric company or branch text throws here and lands in the outer catch,
                // which shows a message and returns without exiting.
                _empresa = Convert.ToInt32(_empresaAmbiente);
                _filial = Convert.ToInt32(_filialAmbiente);

                // Fim da fixação das variáveis de ambiente

                Classe.Sessao = _sessaoAmbiente;

                Classe.ConexaoString();

                // Built in user/password@database form from values that Classe holds after
                // ConexaoString.
                _StringConexao = Classe.DBUsuario + "/" + Classe.DBSenha + "@" + Classe.DBBanco;

                long codigoUsuario;
                // If the user argument is not numeric, TryParse leaves 0, so the title query looks
                // up user code 0.
                long.TryParse(_usuarioAmbiente, out codigoUsuario);

                strSql = "select '     Empresa: '||E.FANTASIA||'     Usuário: '||U.LOGIN " +
                         "from sist_empresa e, sist_usuario u  " +
                         "where e.empresa = " + _empresa + "" +
                         " and e.filial = " + _filial + "" +
                         " and U.CODIGO = " + codigoUsuario;

                // Appends the company's trade name and the user's login, with their labels, to the
                // window title.
                Text += Classe.DBRetornaValor(strSql);

                OracleConnection conn = Classe.ConexaoBanco();

                // Also creates the MDFE folder if it is missing, before the parameters are read.
                AlimentaParametroNFe();

                try
                {
                    ide_mod = Convert.ToInt32(_modeloNFE);
                }
                catch
                {
                }

                // The procedure returns its data through the output ref cursor cur_nfe, which
                // ExecuteReader exposes as rows.
                OracleCommand comando = Classe.ConexaoComando("pkgNFE.NFE_SERVER");

                comando.Connection = conn;

                comando.CommandType = CommandType.StoredProcedure;

                comando.Parameters.Add("p_empresa", OracleType.Number, 5).Value = _empresa;

                comando.Parameters.Add("p_filial", OracleType.Number, 5).Value = _filial;

                comando.Parameters.Add("cur_nfe", OracleType.Cursor).Direction = ParameterDirection.Output;

                // Cleared so the check below can tell that no parameter row was read, whether the
                // cursor was empty or the read failed before this column was assigned.
                _siglaUF = string.Empty;

                try
                {
                    conn.Open();

                    OracleDataReader dr = Classe.DBReader();

                    dr = comando.ExecuteReader();

                    // Each row overwrites every field, so with several rows the last one wins.
                    while (dr.Read())
                    {
                        _tipoAmbiente = Convert.ToInt32(dr["nfe_tipo_ambiente"].ToString());
                        _tipoLayout = Convert.ToInt32(dr["nfe_tipo_layout"].ToString());

                        _nomeCertificadoEmpresa = dr["nfe_certificado"].ToString();
                        _siglaWS = dr["nfe_sigla_ws"].ToString();
                        _siglaWS = "RS";
                        _siglaUF = dr["nfe_estado"].ToString();
                        _proxy = dr["nfe_proxy"].ToString();
                        _usuario = dr["nfe_usuario_proxy"].ToString();
                        _senha = dr["nfe_senha_proxy"].ToString();

                        _licenca_bibl_mdfe = dr["NFE_LICENCA_MDFE"].ToString();

                        _CNPJEmpresaPrestadora = dr["cnpj_empresa_prestadora"].ToString();
                        _inscricaoMunicipal = dr["insc_municipal"].ToString();

                        emi_CNPJ = _CNPJEmpresaPrestadora;

                        ide_cUF = Convert.ToInt32(dr["CODIGO_IBGE_ESTADO"].ToString());

                        _codigoMunicipioIBGE = dr["CODIGO_IBGE_EMPRESA"].ToString();

                        string licencaVersao = dr["VERSAO_LICENCA"].ToString();

                        licencaAux = dr["VERSAO_MDFE"].ToString();

                        // Only the exact text "2.00" switches the processing version; "2.0" or
                        // "2.00 " leave "1.10".
                        if (licencaVersao == "2.00")
                        {
                            ide_verProc = licencaVersao;
                        }
                    }

                    if (_tipoAmbiente == 2)
                    {
                        Text += "     Ambiente: TESTES.";
                    }
                }
                catch (Exception erro)
                {
                    MessageBox.Show("Não foi possível realizar a leitura dos parâmetros.\n\n" + erro.Message,
                        "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // An empty state code means the company has no manifest parameters, so resources
                // are released and the application exits.
                if (_siglaUF.Length < 1)
                {
                    MessageBox.Show(
                        "Não foi possível ler os dados para a empresa " + _empresa + "/" + _filial +
                        ". Utilize o programa 2 para cadastrar as informações para MDFe", "MDFe Belvebex",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);

                    comando.Dispose();
                    conn.Dispose();
                    conn.Close();

                    Application.Exit();

                    return;
                }

                comando.Dispose();
                conn.Dispose();
                conn.Close();
            }
            catch (Exception Erro)
            {
                MessageBox.Show("Não foi possível executar o programa elvetia.exe\n\n" + Erro.Message, "MDFe Belvebex",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }

            strSql = "select pasta_xml_nfe from sist_empresa where empresa = " + _empresa + " and filial = " + _filial;

            _pastaNFE = Classe.DBRetornaValor(strSql);

            _pastaNFE += "\\MDFE";

            if (licencaAux.Length < 2)
            {
                licencaAux = "1.0.0.0";
            }

            Version nRetVersaoBanco = new Version(licencaAux); // Versão da licença no banco

            // ProductVersion must parse as a Version, otherwise this line throws outside any
            // handler in Load.
            Version nRetVersaoAtual = new Version(Application.ProductVersion.Trim()); // Versão da licença.

            if (nRetVersaoAtual > nRetVersaoBanco)
            {
                // Atualizar As Versões da Licença no Banco

                OracleConnection conn = Classe.ConexaoBanco();

                strSql = "UPDATE sist_empresa SET versao_mdfe = '" + nRetVersaoAtual + "' " +
                         "WHERE empresa = " + _empresa + " AND filial = " + _filial;

                bool retorno = Classe.ExecutaDML(conn, strSql);

                // If the version cannot be recorded, the program exits rather than run
                // unregistered.
                if (retorno == false)
                {
                    MessageBox.Show("Não foi possível registrar a nova versão do programa MDFe Belvebex.",
                        "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    Application.Exit();

                    return;
                }
            }
            else if (nRetVersaoAtual < nRetVersaoBanco)
            {
                // Versão da aplicação desatualizada

                MessageBox.Show("Esta versão do MDFe Belvebex está desatualizada.\nO MDFe Belvebex encontra-se na versão " +
                                licencaAux + ".\nPara realizar o envio de Notas Fiscais é necessário atualizar o programa.",
                    "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Information);

                // Opens the download page with the system's default handler before the form is
                // disposed and the application exits.
                Process.Start("http://www.belvebex.example/download/");

                Dispose();

                Application.Exit();

                return;
            }

            strSql = "select pasta_xml_nfe from sist_empresa where empresa = " + _empresa + " and filial = " + _filial;

            _pastaNFE = Classe.DBRetornaValor(strSql);

            _pastaNFE += "\\MDFE";

            // Não achando a pasta, criar um diretório error

            try
            {
                // ErroXML is created under the MDFE folder; failure stops Load before
                // intervaloNotas runs.
                if (!Directory.Exists(_pastaNFE + "\\ErroXML"))
                {
                    Directory.CreateDirectory(_pastaNFE + "\\ErroXML");
                }
            }
            catch
            {
                MessageBox.Show(
                    "Não foi possível criar a pasta: " + _pastaNFE + ".\nFavor criar manualmente.", "MDFe Belvebex",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);

                return;
            }

            // Reached only after every check above has passed.
            intervaloNotas();
        }

        
        /// <summary>
        /// Runs the given SQL as text, loads the result into a new DataTable and binds it to the
        /// combo. pChave and pDescricao must be column names in that result. On error it shows the
        /// message and leaves the combo unchanged; the connection and command are released either
        /// way.
        /// </summary>
        public void PreencherCbo(ComboBox pCombo, String pChave, String pDescricao, String StrSql)
        {
            OracleConnection conn = Classe.ConexaoBanco();

            OracleCommand selectCommand = Classe.ConexaoComando(StrSql);

            selectCommand.Connection = conn;

            selectCommand.CommandType = CommandType.Text;

            try
            {
                conn.Open();

                OracleDataAdapter adapter = Classe.DBDataAdapter(selectCommand);

                DataTable tabela = new DataTable();

                adapter.Fill(tabela);

                // Value and display members are set before DataSource so the binding uses those
                // columns as soon as the table is attached.
                pCombo.ValueMember = pChave;

                pCombo.DisplayMember = pDescricao;

                pCombo.DataSource = tabela;
            }
            catch (Exception erro)
            {
                MessageBox.Show(erro.Message, "ERRO: ", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
                selectCommand.Dispose();
            }
        }

        
        private void FormEnvioNF_FormClosed(object sender, FormClosedEventArgs e)
        {
           
            base.Dispose();
        }

        

        /// <summary>
        /// Enter moves focus forward to the next control, including non-tab-stop and nested
        /// controls, and wraps after the last one. The sender must be a Form, because it is cast
        /// directly.
        /// </summary>
        private void FormEnvioNF_KeyDown(object sender, KeyEventArgs e)
        {
            Form form = ((Form)sender);

            if (e.KeyCode == Keys.Return)
            {
                SelectNextControl(form.ActiveControl, true, false, true, true);
            }
        }

        

        

        /// <summary>
        /// Builds a fresh summary grid with only its header row and six columns: manifest, issue
        /// date, key, MDanfe, notes and printed. Only the MDanfe column is editable, and the
        /// printed column cannot be sorted. Enables the print and XML buttons once the grid exists.
        /// </summary>
        private void Resumo()
        {
            try
            {
                // On the first call _gridResumo is null; the empty catch absorbs the resulting
                // exception.
                _gridResumo.Dispose();
            }
            catch
            {
            }

            _gridResumo = new C1FlexGrid();

            _gridResumo.Size = new Size(400, 200);

            _gridResumo.VisualStyle = C1.Win.C1FlexGrid.VisualStyle.Office2007Blue;

            // Cols.Fixed set to 0 below leaves no row-header column, so all six columns carry
            // data.
            _gridResumo.Cols.Count = 6;

            _gridResumo.Rows.Count = 1;

            _gridResumo.Cols.Fixed = 0;

            _gridResumo.Dock = DockStyle.Fill;

            _gridResumo.Location = new Point(9, 36);

            _gridResumo.Size = new Size(724, 433);

            _gridResumo.Cols[0].Width = 80;

            _gridResumo.Cols[0].AllowEditing = false;

            _gridResumo.Cols[1].Width = 100;

            _gridResumo.Cols[1].AllowEditing = false;

            _gridResumo.Cols[2].Width = 300;

            _gridResumo.Cols[2].AllowEditing = false;

            _gridResumo.Cols[3].Width = 80;

            _gridResumo.Cols[3].AllowEditing = true;

            _gridResumo.Cols[4].Width = 400;

            _gridResumo.Cols[4].AllowEditing = false;

            _gridResumo.Cols[5].Width = 80;

            _gridResumo.Cols[5].AllowEditing = false;

            _gridResumo.Cols[5].AllowSorting = false;

            _gridResumo.Cols[0].Caption = "Manifesto";

            _gridResumo.Cols[1].Caption = "Data Emissão";

            _gridResumo.Cols[2].Caption = "Chave MDFe";

            _gridResumo.Cols[3].Caption = "MDanfe";

            _gridResumo.Cols[4].Caption = "Observações";

            _gridResumo.Cols[5].Caption = "Impresso";

            _gridResumo.Select(0, 0);

            // The handler is attached to the newly created grid, so each grid gets exactly one
            // subscription.
            _gridResumo.Click += _gridResumo_Click;

            btImprimir.Enabled = true;

            btXMLDanfe.Enabled = true;
        }

        #endregion Methods
    }
}
