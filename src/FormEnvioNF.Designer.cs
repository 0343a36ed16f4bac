namespace QuavoVex
{
    partial class FormEnvioNF
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormEnvioNF));
            this.DialogoBox = new System.Windows.Forms.SaveFileDialog();
            this.GuiaNFe = new C1.Win.C1Command.C1DockingTab();
            this.guiaNFeLote = new C1.Win.C1Command.C1DockingTabPage();
            this.c1StatusBar1 = new C1.Win.C1Ribbon.C1StatusBar();
            this.lbMensagemStatus = new C1.Win.C1Ribbon.RibbonLabel();
            this.btCertificadoDigital = new C1.Win.C1Ribbon.RibbonButton();
            this.btVerificarCon = new C1.Win.C1Ribbon.RibbonButton();
            this.btVersaoBib = new C1.Win.C1Ribbon.RibbonButton();
            this.painelResumoNFeLote = new System.Windows.Forms.Panel();
            this.panelResumoEmail = new System.Windows.Forms.Panel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btSalvarResumoEmail = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btFecharResumoEmail = new System.Windows.Forms.ToolStripButton();
            this.tlResumoEmail = new System.Windows.Forms.TableLayoutPanel();
            this.painelMenuNFeLote = new System.Windows.Forms.Panel();
            this.btConsMdfeNaoEncerrados = new C1.Win.C1Input.C1Button();
            this.btEncerrarMdfe = new C1.Win.C1Input.C1Button();
            this.btCancelarNFe = new C1.Win.C1Input.C1Button();
            this.btNovoLote = new C1.Win.C1Input.C1Button();
            this.btImprimir = new C1.Win.C1Input.C1Button();
            this.btXMLDanfe = new C1.Win.C1Input.C1Button();
            this.btGerarPDFlote = new C1.Win.C1Input.C1Button();
            this.btBuscarNFautorizadas = new C1.Win.C1Input.C1Button();
            this.ImgBarra = new System.Windows.Forms.PictureBox();
            this.codBarraLote = new C1.Win.C1BarCode.C1BarCode();
            this.gbLotesSemValidacao = new System.Windows.Forms.GroupBox();
            this.btConsultaLote = new C1.Win.C1Input.C1Button();
            this.cbConsultaLote = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbTpEmissao = new System.Windows.Forms.ComboBox();
            this.gbNFeLote = new System.Windows.Forms.GroupBox();
            this.c1Button1 = new C1.Win.C1Input.C1Button();
            this.txtNFinicial = new C1.Win.C1Input.C1TextBox();
            this.txtSerieLote = new C1.Win.C1Input.C1TextBox();
            this.txtNFfinal = new C1.Win.C1Input.C1TextBox();
            this.btGerarNFeLote = new C1.Win.C1Input.C1Button();
            this.lbSerieLote = new System.Windows.Forms.Label();
            this.lbNFfinal = new System.Windows.Forms.Label();
            this.lbNFinicial = new System.Windows.Forms.Label();
            this.toolTipLote = new System.Windows.Forms.ToolTip(this.components);
            this.folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.miniToolStrip = new System.Windows.Forms.ToolStrip();
            this.consultaMDFeData = new C1.Win.C1Input.C1Button();
            this.label14 = new System.Windows.Forms.Label();
            this.date_datafinal = new System.Windows.Forms.DateTimePicker();
            this.label13 = new System.Windows.Forms.Label();
            this.date_datainicio = new System.Windows.Forms.DateTimePicker();
            ((System.ComponentModel.ISupportInitialize)(this.GuiaNFe)).BeginInit();
            this.GuiaNFe.SuspendLayout();
            this.guiaNFeLote.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1StatusBar1)).BeginInit();
            this.painelResumoNFeLote.SuspendLayout();
            this.panelResumoEmail.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.painelMenuNFeLote.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ImgBarra)).BeginInit();
            this.gbLotesSemValidacao.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.gbNFeLote.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtNFinicial)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSerieLote)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNFfinal)).BeginInit();
            this.SuspendLayout();
            // 
            // GuiaNFe
            // 
            this.GuiaNFe.Controls.Add(this.guiaNFeLote);
            this.GuiaNFe.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GuiaNFe.Location = new System.Drawing.Point(0, 0);
            this.GuiaNFe.Name = "GuiaNFe";
            this.GuiaNFe.Size = new System.Drawing.Size(1008, 535);
            this.GuiaNFe.TabIndex = 2;
            this.GuiaNFe.TabsSpacing = 5;
            this.GuiaNFe.TabStyle = C1.Win.C1Command.TabStyleEnum.Office2007;
            this.GuiaNFe.VisualStyle = C1.Win.C1Command.VisualStyle.Office2007Blue;
            this.GuiaNFe.VisualStyleBase = C1.Win.C1Command.VisualStyle.Office2007Blue;
            // 
            // guiaNFeLote
            // 
            this.guiaNFeLote.Controls.Add(this.c1StatusBar1);
            this.guiaNFeLote.Controls.Add(this.painelResumoNFeLote);
            this.guiaNFeLote.Controls.Add(this.painelMenuNFeLote);
            this.guiaNFeLote.Location = new System.Drawing.Point(1, 24);
            this.guiaNFeLote.Name = "guiaNFeLote";
            this.guiaNFeLote.Size = new System.Drawing.Size(1006, 510);
            this.guiaNFeLote.TabIndex = 1;
            this.guiaNFeLote.Text = "MDFe Lote";
            // 
            // c1StatusBar1
            // 
            this.c1StatusBar1.LeftPaneItems.Add(this.lbMensagemStatus);
            this.c1StatusBar1.Name = "c1StatusBar1";
            this.c1StatusBar1.RightPaneItems.Add(this.btCertificadoDigital);
            this.c1StatusBar1.RightPaneItems.Add(this.btVerificarCon);
            this.c1StatusBar1.RightPaneItems.Add(this.btVersaoBib);
            // 
            // lbMensagemStatus
            // 
            this.lbMensagemStatus.ID = "lbMensagemStatus";
            // 
            // btCertificadoDigital
            // 
            this.btCertificadoDigital.ID = "btCertificadoDigital";
            this.btCertificadoDigital.SmallImage = ((System.Drawing.Image)(resources.GetObject("btCertificadoDigital.SmallImage")));
            this.btCertificadoDigital.Text = "Certificado";
            this.btCertificadoDigital.ToolTip = "Informações do certificado";
            this.btCertificadoDigital.Click += new System.EventHandler(this.btCertificadoDigital_Click);
            // 
            // btVerificarCon
            // 
            this.btVerificarCon.ID = "btVerificarCon";
            this.btVerificarCon.SmallImage = global::QuavoVex.Properties.Resources.server_connect;
            this.btVerificarCon.Text = "Conexão";
            this.btVerificarCon.ToolTip = "Verificar Conexão com o Serviço de Recepção de NF-e";
            this.btVerificarCon.Click += new System.EventHandler(this.btVerificarCon_Click);
            // 
            // btVersaoBib
            // 
            this.btVersaoBib.ID = "btVersaoBib";
            this.btVersaoBib.SmallImage = global::QuavoVex.Properties.Resources.book_open;
            this.btVersaoBib.Text = "Bibliotecas";
            this.btVersaoBib.ToolTip = "Verificar a Versão da Biblioteca";
            this.btVersaoBib.Click += new System.EventHandler(this.btVersaoBib_Click);
            // 
            // painelResumoNFeLote
            // 
            this.painelResumoNFeLote.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.painelResumoNFeLote.BackColor = System.Drawing.Color.Silver;
            this.painelResumoNFeLote.Controls.Add(this.panelResumoEmail);
            this.painelResumoNFeLote.Location = new System.Drawing.Point(0, 125);
            this.painelResumoNFeLote.Name = "painelResumoNFeLote";
            this.painelResumoNFeLote.Size = new System.Drawing.Size(1006, 364);
            this.painelResumoNFeLote.TabIndex = 3;
            // 
            // panelResumoEmail
            // 
            this.panelResumoEmail.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelResumoEmail.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panelResumoEmail.Controls.Add(this.toolStrip1);
            this.panelResumoEmail.Controls.Add(this.tlResumoEmail);
            this.panelResumoEmail.Location = new System.Drawing.Point(0, 3);
            this.panelResumoEmail.Name = "panelResumoEmail";
            this.panelResumoEmail.Size = new System.Drawing.Size(1004, 360);
            this.panelResumoEmail.TabIndex = 4;
            this.panelResumoEmail.Visible = false;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.toolStripSeparator1,
            this.btSalvarResumoEmail,
            this.toolStripSeparator2,
            this.btFecharResumoEmail});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1004, 25);
            this.toolStrip1.TabIndex = 150;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(161, 22);
            this.toolStripLabel1.Text = "Resumo de Envios de E-mail";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btSalvarResumoEmail
            // 
            this.btSalvarResumoEmail.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btSalvarResumoEmail.Image = global::QuavoVex.Properties.Resources.disk;
            this.btSalvarResumoEmail.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btSalvarResumoEmail.Name = "btSalvarResumoEmail";
            this.btSalvarResumoEmail.Size = new System.Drawing.Size(23, 22);
            this.btSalvarResumoEmail.Text = "Salvar Conteúdo da Grade de Resumo";
            this.btSalvarResumoEmail.Click += new System.EventHandler(this.btSalvarResumoEmail_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // btFecharResumoEmail
            // 
            this.btFecharResumoEmail.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btFecharResumoEmail.Image = global::QuavoVex.Properties.Resources.cross;
            this.btFecharResumoEmail.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btFecharResumoEmail.Name = "btFecharResumoEmail";
            this.btFecharResumoEmail.Size = new System.Drawing.Size(23, 22);
            this.btFecharResumoEmail.Text = "Fechar Grade de Resumo";
            this.btFecharResumoEmail.Click += new System.EventHandler(this.btFecharResumoEmail_Click);
            // 
            // tlResumoEmail
            // 
            this.tlResumoEmail.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tlResumoEmail.ColumnCount = 1;
            this.tlResumoEmail.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlResumoEmail.Location = new System.Drawing.Point(3, 28);
            this.tlResumoEmail.Name = "tlResumoEmail";
            this.tlResumoEmail.RowCount = 1;
            this.tlResumoEmail.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlResumoEmail.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 355F));
            this.tlResumoEmail.Size = new System.Drawing.Size(1000, 355);
            this.tlResumoEmail.TabIndex = 149;
            // 
            // painelMenuNFeLote
            // 
            this.painelMenuNFeLote.BackColor = System.Drawing.Color.White;
            this.painelMenuNFeLote.Controls.Add(this.consultaMDFeData);
            this.painelMenuNFeLote.Controls.Add(this.label14);
            this.painelMenuNFeLote.Controls.Add(this.date_datafinal);
            this.painelMenuNFeLote.Controls.Add(this.label13);
            this.painelMenuNFeLote.Controls.Add(this.date_datainicio);
            this.painelMenuNFeLote.Controls.Add(this.btConsMdfeNaoEncerrados);
            this.painelMenuNFeLote.Controls.Add(this.btEncerrarMdfe);
            this.painelMenuNFeLote.Controls.Add(this.btCancelarNFe);
            this.painelMenuNFeLote.Controls.Add(this.btNovoLote);
            this.painelMenuNFeLote.Controls.Add(this.btImprimir);
            this.painelMenuNFeLote.Controls.Add(this.btXMLDanfe);
            this.painelMenuNFeLote.Controls.Add(this.btGerarPDFlote);
            this.painelMenuNFeLote.Controls.Add(this.btBuscarNFautorizadas);
            this.painelMenuNFeLote.Controls.Add(this.ImgBarra);
            this.painelMenuNFeLote.Controls.Add(this.codBarraLote);
            this.painelMenuNFeLote.Controls.Add(this.gbLotesSemValidacao);
            this.painelMenuNFeLote.Controls.Add(this.groupBox1);
            this.painelMenuNFeLote.Controls.Add(this.gbNFeLote);
            this.painelMenuNFeLote.Dock = System.Windows.Forms.DockStyle.Top;
            this.painelMenuNFeLote.Location = new System.Drawing.Point(0, 0);
            this.painelMenuNFeLote.Name = "painelMenuNFeLote";
            this.painelMenuNFeLote.Size = new System.Drawing.Size(1006, 125);
            this.painelMenuNFeLote.TabIndex = 0;
            // 
            // btConsMdfeNaoEncerrados
            // 
            this.btConsMdfeNaoEncerrados.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btConsMdfeNaoEncerrados.Image = global::QuavoVex.Properties.Resources.page_find;
            this.btConsMdfeNaoEncerrados.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btConsMdfeNaoEncerrados.Location = new System.Drawing.Point(834, 3);
            this.btConsMdfeNaoEncerrados.Name = "btConsMdfeNaoEncerrados";
            this.btConsMdfeNaoEncerrados.Size = new System.Drawing.Size(147, 46);
            this.btConsMdfeNaoEncerrados.TabIndex = 144;
            this.btConsMdfeNaoEncerrados.Text = "Consultar MDFe \r\nNão Encerrados";
            this.toolTipLote.SetToolTip(this.btConsMdfeNaoEncerrados, "Consultar Notas Fiscais Autorizadas");
            this.btConsMdfeNaoEncerrados.UseVisualStyleBackColor = true;
            this.btConsMdfeNaoEncerrados.Click += new System.EventHandler(this.btConsMdfeNaoEncerrados_Click);
            // 
            // btEncerrarMdfe
            // 
            this.btEncerrarMdfe.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btEncerrarMdfe.Image = global::QuavoVex.Properties.Resources.disk;
            this.btEncerrarMdfe.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btEncerrarMdfe.Location = new System.Drawing.Point(834, 51);
            this.btEncerrarMdfe.Name = "btEncerrarMdfe";
            this.btEncerrarMdfe.Size = new System.Drawing.Size(147, 22);
            this.btEncerrarMdfe.TabIndex = 143;
            this.btEncerrarMdfe.Text = "Encerrar MDFe";
            this.btEncerrarMdfe.UseVisualStyleBackColor = true;
            this.btEncerrarMdfe.Click += new System.EventHandler(this.btEncerrarMdfe_Click);
            // 
            // btCancelarNFe
            // 
            this.btCancelarNFe.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btCancelarNFe.Image = global::QuavoVex.Properties.Resources.page_delete;
            this.btCancelarNFe.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btCancelarNFe.Location = new System.Drawing.Point(834, 76);
            this.btCancelarNFe.Name = "btCancelarNFe";
            this.btCancelarNFe.Size = new System.Drawing.Size(147, 22);
            this.btCancelarNFe.TabIndex = 142;
            this.btCancelarNFe.Text = "Cancelar MDFe";
            this.btCancelarNFe.UseVisualStyleBackColor = true;
            this.btCancelarNFe.Click += new System.EventHandler(this.btCancelarNFe_Click_1);
            // 
            // btNovoLote
            // 
            this.btNovoLote.Image = global::QuavoVex.Properties.Resources.novolote;
            this.btNovoLote.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btNovoLote.Location = new System.Drawing.Point(504, 71);
            this.btNovoLote.Name = "btNovoLote";
            this.btNovoLote.Size = new System.Drawing.Size(24, 23);
            this.btNovoLote.TabIndex = 90;
            this.toolTipLote.SetToolTip(this.btNovoLote, "Novo Lote");
            this.btNovoLote.UseVisualStyleBackColor = true;
            this.btNovoLote.Click += new System.EventHandler(this.btNovoLote_Click);
            // 
            // btImprimir
            // 
            this.btImprimir.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btImprimir.Image = global::QuavoVex.Properties.Resources.printer;
            this.btImprimir.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btImprimir.Location = new System.Drawing.Point(681, 3);
            this.btImprimir.Name = "btImprimir";
            this.btImprimir.Size = new System.Drawing.Size(147, 22);
            this.btImprimir.TabIndex = 30;
            this.btImprimir.Text = "Imprimir";
            this.btImprimir.UseVisualStyleBackColor = true;
            this.btImprimir.Click += new System.EventHandler(this.btImprimir_Click);
            // 
            // btXMLDanfe
            // 
            this.btXMLDanfe.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btXMLDanfe.Enabled = false;
            this.btXMLDanfe.Image = global::QuavoVex.Properties.Resources.script_code;
            this.btXMLDanfe.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btXMLDanfe.Location = new System.Drawing.Point(681, 27);
            this.btXMLDanfe.Name = "btXMLDanfe";
            this.btXMLDanfe.Size = new System.Drawing.Size(147, 22);
            this.btXMLDanfe.TabIndex = 40;
            this.btXMLDanfe.Text = "Gerar XML MDanfe";
            this.btXMLDanfe.UseVisualStyleBackColor = true;
            this.btXMLDanfe.Click += new System.EventHandler(this.btXMLDanfe_Click);
            // 
            // btGerarPDFlote
            // 
            this.btGerarPDFlote.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btGerarPDFlote.Enabled = false;
            this.btGerarPDFlote.Image = global::QuavoVex.Properties.Resources.pdf;
            this.btGerarPDFlote.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btGerarPDFlote.Location = new System.Drawing.Point(681, 51);
            this.btGerarPDFlote.Name = "btGerarPDFlote";
            this.btGerarPDFlote.Size = new System.Drawing.Size(147, 22);
            this.btGerarPDFlote.TabIndex = 50;
            this.btGerarPDFlote.Text = "Gerar PDF";
            this.btGerarPDFlote.UseVisualStyleBackColor = true;
            this.btGerarPDFlote.Click += new System.EventHandler(this.btGerarPDFlote_Click);
            // 
            // btBuscarNFautorizadas
            // 
            this.btBuscarNFautorizadas.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btBuscarNFautorizadas.Image = global::QuavoVex.Properties.Resources.page_find;
            this.btBuscarNFautorizadas.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btBuscarNFautorizadas.Location = new System.Drawing.Point(681, 76);
            this.btBuscarNFautorizadas.Name = "btBuscarNFautorizadas";
            this.btBuscarNFautorizadas.Size = new System.Drawing.Size(147, 22);
            this.btBuscarNFautorizadas.TabIndex = 70;
            this.btBuscarNFautorizadas.Text = "Consultar MDFe Aut.";
            this.toolTipLote.SetToolTip(this.btBuscarNFautorizadas, "Consultar Notas Fiscais Autorizadas");
            this.btBuscarNFautorizadas.UseVisualStyleBackColor = true;
            this.btBuscarNFautorizadas.Click += new System.EventHandler(this.btBuscarNFautorizadas_Click);
            // 
            // ImgBarra
            // 
            this.ImgBarra.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ImgBarra.Location = new System.Drawing.Point(479, 4);
            this.ImgBarra.Name = "ImgBarra";
            this.ImgBarra.Size = new System.Drawing.Size(19, 11);
            this.ImgBarra.TabIndex = 141;
            this.ImgBarra.TabStop = false;
            this.ImgBarra.Visible = false;
            // 
            // codBarraLote
            // 
            this.codBarraLote.CodeType = C1.Win.C1BarCode.CodeTypeEnum.QRCode;
            this.codBarraLote.Location = new System.Drawing.Point(451, 20);
            this.codBarraLote.Name = "codBarraLote";
            this.codBarraLote.Size = new System.Drawing.Size(47, 6);
            this.codBarraLote.TabIndex = 41;
            this.codBarraLote.Visible = false;
            // 
            // gbLotesSemValidacao
            // 
            this.gbLotesSemValidacao.Controls.Add(this.btConsultaLote);
            this.gbLotesSemValidacao.Controls.Add(this.cbConsultaLote);
            this.gbLotesSemValidacao.Controls.Add(this.label8);
            this.gbLotesSemValidacao.ForeColor = System.Drawing.Color.MidnightBlue;
            this.gbLotesSemValidacao.Location = new System.Drawing.Point(233, 6);
            this.gbLotesSemValidacao.Name = "gbLotesSemValidacao";
            this.gbLotesSemValidacao.Size = new System.Drawing.Size(216, 55);
            this.gbLotesSemValidacao.TabIndex = 10;
            this.gbLotesSemValidacao.TabStop = false;
            this.gbLotesSemValidacao.Text = " Lotes sem validação";
            // 
            // btConsultaLote
            // 
            this.btConsultaLote.Enabled = false;
            this.btConsultaLote.Location = new System.Drawing.Point(140, 21);
            this.btConsultaLote.Name = "btConsultaLote";
            this.btConsultaLote.Size = new System.Drawing.Size(67, 22);
            this.btConsultaLote.TabIndex = 12;
            this.btConsultaLote.Text = "Consultar";
            this.btConsultaLote.UseVisualStyleBackColor = true;
            this.btConsultaLote.Click += new System.EventHandler(this.btConsultaLote_Click);
            // 
            // cbConsultaLote
            // 
            this.cbConsultaLote.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbConsultaLote.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbConsultaLote.Enabled = false;
            this.cbConsultaLote.FormattingEnabled = true;
            this.cbConsultaLote.Location = new System.Drawing.Point(52, 21);
            this.cbConsultaLote.Name = "cbConsultaLote";
            this.cbConsultaLote.Size = new System.Drawing.Size(77, 21);
            this.cbConsultaLote.TabIndex = 11;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(12, 26);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(28, 13);
            this.label8.TabIndex = 32;
            this.label8.Text = "Lote";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbTpEmissao);
            this.groupBox1.ForeColor = System.Drawing.Color.MidnightBlue;
            this.groupBox1.Location = new System.Drawing.Point(11, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(216, 55);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = " Tipo de Emissão de MDFe ";
            // 
            // cbTpEmissao
            // 
            this.cbTpEmissao.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbTpEmissao.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTpEmissao.Enabled = false;
            this.cbTpEmissao.FormattingEnabled = true;
            this.cbTpEmissao.Items.AddRange(new object[] {
            "1 - Normal",
            "2 - Contingência FS",
            "3 - Contingência SCAN",
            "4 - DPEC",
            "5 - Contigência FS-DA",
            "6 - MDFE"});
            this.cbTpEmissao.Location = new System.Drawing.Point(26, 21);
            this.cbTpEmissao.Name = "cbTpEmissao";
            this.cbTpEmissao.Size = new System.Drawing.Size(164, 21);
            this.cbTpEmissao.TabIndex = 1;
            // 
            // gbNFeLote
            // 
            this.gbNFeLote.Controls.Add(this.c1Button1);
            this.gbNFeLote.Controls.Add(this.txtNFinicial);
            this.gbNFeLote.Controls.Add(this.txtSerieLote);
            this.gbNFeLote.Controls.Add(this.txtNFfinal);
            this.gbNFeLote.Controls.Add(this.btGerarNFeLote);
            this.gbNFeLote.Controls.Add(this.lbSerieLote);
            this.gbNFeLote.Controls.Add(this.lbNFfinal);
            this.gbNFeLote.Controls.Add(this.lbNFinicial);
            this.gbNFeLote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbNFeLote.ForeColor = System.Drawing.Color.MidnightBlue;
            this.gbNFeLote.Location = new System.Drawing.Point(11, 65);
            this.gbNFeLote.Name = "gbNFeLote";
            this.gbNFeLote.Size = new System.Drawing.Size(487, 45);
            this.gbNFeLote.TabIndex = 20;
            this.gbNFeLote.TabStop = false;
            this.gbNFeLote.Text = " Lote 0 ";
            // 
            // c1Button1
            // 
            this.c1Button1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.c1Button1.Location = new System.Drawing.Point(405, 14);
            this.c1Button1.Name = "c1Button1";
            this.c1Button1.Size = new System.Drawing.Size(67, 22);
            this.c1Button1.TabIndex = 33;
            this.c1Button1.Text = "Consultar";
            this.c1Button1.UseVisualStyleBackColor = true;
            this.c1Button1.Click += new System.EventHandler(this.c1Button1_Click_1);
            // 
            // txtNFinicial
            // 
            this.txtNFinicial.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNFinicial.Enabled = false;
            this.txtNFinicial.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtNFinicial.Location = new System.Drawing.Point(63, 16);
            this.txtNFinicial.MaxLength = 8;
            this.txtNFinicial.Name = "txtNFinicial";
            this.txtNFinicial.Size = new System.Drawing.Size(74, 18);
            this.txtNFinicial.TabIndex = 21;
            this.txtNFinicial.Tag = null;
            this.txtNFinicial.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtNFinicial.TextDetached = true;
            // 
            // txtSerieLote
            // 
            this.txtSerieLote.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSerieLote.Enabled = false;
            this.txtSerieLote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtSerieLote.Location = new System.Drawing.Point(304, 16);
            this.txtSerieLote.MaxLength = 2;
            this.txtSerieLote.Name = "txtSerieLote";
            this.txtSerieLote.Size = new System.Drawing.Size(19, 18);
            this.txtSerieLote.TabIndex = 23;
            this.txtSerieLote.Tag = null;
            this.txtSerieLote.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtSerieLote.TextDetached = true;
            // 
            // txtNFfinal
            // 
            this.txtNFfinal.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNFfinal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtNFfinal.Location = new System.Drawing.Point(195, 16);
            this.txtNFfinal.MaxLength = 8;
            this.txtNFfinal.Name = "txtNFfinal";
            this.txtNFfinal.Size = new System.Drawing.Size(74, 18);
            this.txtNFfinal.TabIndex = 22;
            this.txtNFfinal.Tag = null;
            this.txtNFfinal.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtNFfinal.TextDetached = true;
            this.txtNFfinal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtNFfinal_KeyPress);
            // 
            // btGerarNFeLote
            // 
            this.btGerarNFeLote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btGerarNFeLote.Location = new System.Drawing.Point(329, 14);
            this.btGerarNFeLote.Name = "btGerarNFeLote";
            this.btGerarNFeLote.Size = new System.Drawing.Size(70, 22);
            this.btGerarNFeLote.TabIndex = 24;
            this.btGerarNFeLote.Text = "Gerar Lote";
            this.btGerarNFeLote.UseVisualStyleBackColor = true;
            this.btGerarNFeLote.Click += new System.EventHandler(this.btGerarNFeLote_Click);
            // 
            // lbSerieLote
            // 
            this.lbSerieLote.AutoSize = true;
            this.lbSerieLote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbSerieLote.Location = new System.Drawing.Point(272, 18);
            this.lbSerieLote.Name = "lbSerieLote";
            this.lbSerieLote.Size = new System.Drawing.Size(31, 13);
            this.lbSerieLote.TabIndex = 34;
            this.lbSerieLote.Text = "Série";
            // 
            // lbNFfinal
            // 
            this.lbNFfinal.AutoSize = true;
            this.lbNFfinal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbNFfinal.Location = new System.Drawing.Point(140, 18);
            this.lbNFfinal.Name = "lbNFfinal";
            this.lbNFfinal.Size = new System.Drawing.Size(55, 13);
            this.lbNFfinal.TabIndex = 32;
            this.lbNFfinal.Text = "MDF Final";
            // 
            // lbNFinicial
            // 
            this.lbNFinicial.AutoSize = true;
            this.lbNFinicial.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbNFinicial.Location = new System.Drawing.Point(3, 18);
            this.lbNFinicial.Name = "lbNFinicial";
            this.lbNFinicial.Size = new System.Drawing.Size(60, 13);
            this.lbNFinicial.TabIndex = 31;
            this.lbNFinicial.Text = "MDF Inicial";
            // 
            // toolTipLote
            // 
            this.toolTipLote.AutoPopDelay = 5000;
            this.toolTipLote.InitialDelay = 100;
            this.toolTipLote.ReshowDelay = 100;
            // 
            // miniToolStrip
            // 
            this.miniToolStrip.AutoSize = false;
            this.miniToolStrip.CanOverflow = false;
            this.miniToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.miniToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.miniToolStrip.Location = new System.Drawing.Point(228, 3);
            this.miniToolStrip.Name = "miniToolStrip";
            this.miniToolStrip.Size = new System.Drawing.Size(843, 25);
            this.miniToolStrip.TabIndex = 150;
            // 
            // consultaMDFeData
            // 
            this.consultaMDFeData.Image = global::QuavoVex.Properties.Resources.page_find;
            this.consultaMDFeData.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.consultaMDFeData.Location = new System.Drawing.Point(542, 52);
            this.consultaMDFeData.MaximumSize = new System.Drawing.Size(133, 22);
            this.consultaMDFeData.MinimumSize = new System.Drawing.Size(133, 22);
            this.consultaMDFeData.Name = "consultaMDFeData";
            this.consultaMDFeData.Size = new System.Drawing.Size(133, 22);
            this.consultaMDFeData.TabIndex = 162;
            this.consultaMDFeData.Text = "Consultar MDFe Data";
            this.consultaMDFeData.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolTipLote.SetToolTip(this.consultaMDFeData, "Consultar MDFe Autorizadas");
            this.consultaMDFeData.UseVisualStyleBackColor = true;
            this.consultaMDFeData.Click += new System.EventHandler(this.consultaMDFeData_Click);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label14.Location = new System.Drawing.Point(523, 33);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(55, 13);
            this.label14.TabIndex = 161;
            this.label14.Text = "Data Final";
            // 
            // date_datafinal
            // 
            this.date_datafinal.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.date_datafinal.Location = new System.Drawing.Point(582, 29);
            this.date_datafinal.Margin = new System.Windows.Forms.Padding(2);
            this.date_datafinal.Name = "date_datafinal";
            this.date_datafinal.Size = new System.Drawing.Size(94, 20);
            this.date_datafinal.TabIndex = 160;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(519, 9);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(60, 13);
            this.label13.TabIndex = 159;
            this.label13.Text = "Data Inicial";
            // 
            // date_datainicio
            // 
            this.date_datainicio.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.date_datainicio.Location = new System.Drawing.Point(582, 5);
            this.date_datainicio.Margin = new System.Windows.Forms.Padding(2);
            this.date_datainicio.Name = "date_datainicio";
            this.date_datainicio.Size = new System.Drawing.Size(94, 20);
            this.date_datainicio.TabIndex = 158;
            // 
            // FormEnvioNF
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.ClientSize = new System.Drawing.Size(1008, 535);
            this.Controls.Add(this.GuiaNFe);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "FormEnvioNF";
            this.Text = "MDFe  Belvebex";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormEnvioNF_FormClosed);
            this.Load += new System.EventHandler(this.FormEnvioNF_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormEnvioNF_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.GuiaNFe)).EndInit();
            this.GuiaNFe.ResumeLayout(false);
            this.guiaNFeLote.ResumeLayout(false);
            this.guiaNFeLote.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1StatusBar1)).EndInit();
            this.painelResumoNFeLote.ResumeLayout(false);
            this.panelResumoEmail.ResumeLayout(false);
            this.panelResumoEmail.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.painelMenuNFeLote.ResumeLayout(false);
            this.painelMenuNFeLote.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ImgBarra)).EndInit();
            this.gbLotesSemValidacao.ResumeLayout(false);
            this.gbLotesSemValidacao.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.gbNFeLote.ResumeLayout(false);
            this.gbNFeLote.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtNFinicial)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSerieLote)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNFfinal)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
