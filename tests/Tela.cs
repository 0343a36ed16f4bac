/*
 * Runs each test's steps on a new STA thread that owns the form. Before that, it reloads the
 * schema and sample data, applies optional SQL, and points the company's XML folder and a
 * homologation environment variable at a fresh temporary folder. A 50 ms WinForms timer on that
 * thread answers open forms: message boxes through Resposta, error grids with OK, and other
 * dialogs by filling Campos and pressing their first button. The text of each one is logged to
 * Mensagens. Private fields of the form are read, set and clicked by reflection, and tests run one
 * at a time because they share one database and a process-wide variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Npgsql;
using QuavoVex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElveTia.Tests
{
    /// <summary>
    /// Drives FormEnvioNF as a user does, on the stand-in database with the sample company loaded anew: the ERP's
    /// arguments, its buttons, and its MessageBoxes and dialogs answered from a WinForms timer.
    /// </summary>
    public sealed class Tela
    {
        public FormEnvioNF Form;

        /// <summary>
        /// A GUID suffix gives each run its own folder under the temp path.
        /// </summary>
        public readonly string Pasta = Path.Combine(Path.GetTempPath(), "elvetia-teste-" + Guid.NewGuid().ToString("N"));

        /// <summary>Texts of the MessageBoxes, in order; a FormErroNF shows as "FormErroNF" and then one line per row.</summary>
        public readonly List<string> Mensagens = new List<string>();

        /// <summary>Answer to a MessageBox with Yes/No: Yes, unless the test says otherwise.</summary>
        public Func<string, DialogResult> Resposta = texto => DialogResult.Yes;

        /// <summary>Fills a dialog (FormCancelarNF, FormConsultaNFautorizada): its text fields in order, then the first button.</summary>
        public string[] Campos = new string[0];

        /// <summary>
        /// Order matters: the database is reset, preparo applied and the XML folder set before the
        /// form starts, since start-up reads the company row.
        /// </summary>
        public static void Executa(Action<Tela> passos, bool comArgumentos = true, string preparo = null)
        {
            var tela = new Tela();
            Banco.Recarrega();
            if (preparo != null) Banco.Executa(preparo);
            Directory.CreateDirectory(tela.Pasta);
            Banco.Executa("update sist_empresa set pasta_xml_nfe = '" + tela.Pasta + "'");
            // This is a process-wide setting, one reason the assembly attribute above disables
            // parallel tests.
            Environment.SetEnvironmentVariable("SEFAZ_HOMOLOGACAO_PASTA", Path.Combine(tela.Pasta, "sefaz"));
            Exception erro = null;
            // Exceptions on the form thread are stored and rethrown on the test thread, together
            // with every recorded message, because xUnit only observes the test thread.
            var ui = new Thread(() =>
            {
                try { tela.Roda(passos, comArgumentos); }
                catch (Exception e) { erro = e; }
            });
            // WinForms forms and dialogs need a single-threaded apartment.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // Join waits at most three minutes, so a dialog left unanswered fails the test instead
            // of hanging the run.
            Assert.True(ui.Join(TimeSpan.FromMinutes(3)), "a tela não respondeu");
            if (erro != null) throw new Exception("Mensagens: " + string.Join(" | ", tela.Mensagens), erro);
        }

        private void Roda(Action<Tela> passos, bool comArgumentos)
        {
            // The timer starts before the form exists, so boxes raised during start-up are
            // answered as well; it still ticks inside modal loops.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate { Responde(); };
            timer.Start();
            Form = new FormEnvioNF();
            if (comArgumentos)
            {
                // Session, user, company and branch fields are set to 1 before Show, since the
                // form checks them at start-up.
                foreach (string[] argumento in new[] { new[] { "_sessaoAmbiente", "1" }, new[] { "_usuarioAmbiente", "1" }, new[] { "_empresaAmbiente", "1" }, new[] { "_filialAmbiente", "1" } })
                    Define(argumento[0], argumento[1]);
            }
            try { Form.Show(); }
            catch (ObjectDisposedException) when (Form.IsDisposed) { }
            Application.DoEvents();
            // Finally stops the timer and closes the form even when an assertion in the steps
            // fails.
            try { passos(this); }
            finally
            {
                timer.Stop();
                if (!Form.IsDisposed) Form.Close();
            }
        }

        private void Responde()
        {
            // The list is copied first because answering a dialog can change OpenForms during the
            // loop.
            foreach (Form aberto in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!aberto.Visible || aberto == Form) continue;
                // The message box form type is not public, so it is matched by type name and its
                // text read from a private field.
                if (aberto.GetType().Name == "MessageBoxForm")
                {
                    string texto = (string)aberto.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(aberto);
                    Mensagens.Add(texto);
                    aberto.DialogResult = Resposta(texto);
                }
                else if (aberto is FormErroNF)
                {
                    C1FlexGrid grade = aberto.Controls.OfType<C1FlexGrid>().First();
                    Mensagens.Add("FormErroNF");
                    // Row 0 is the header, and each later row becomes one line of cells joined by
                    // |, as in 1001|0|252|Rejeição...|.
                    for (int linha = 1; linha < grade.Rows.Count; linha++)
                        Mensagens.Add(string.Join("|", Enumerable.Range(0, grade.Cols.Count).Select(c => grade.GetData(linha, c))));
                    aberto.DialogResult = DialogResult.OK;
                }
                else
                {
                    Mensagens.Add(aberto.Text);
                    var campos = aberto.Controls.OfType<TextBox>().ToList();
                    // Fields are filled only as far as both lists reach, and any extra text boxes
                    // keep their values.
                    for (int i = 0; i < campos.Count && i < Campos.Length; i++) campos[i].Text = Campos[i];
                    aberto.Controls.OfType<Button>().First().PerformClick();
                }
            }
        }

        public T Controle<T>(string nome) => (T)typeof(FormEnvioNF).GetField(nome, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);

        public void Define(string campo, object valor) => typeof(FormEnvioNF).GetField(campo, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Form, valor);

        public void Clica(string botao)
        {
            object controle = typeof(FormEnvioNF).GetField(botao, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
            // PerformClick is looked up at run time, so any control type with that method works;
            // DoEvents then runs the queued messages.
            controle.GetType().GetMethod("PerformClick").Invoke(controle, null);
            Application.DoEvents();
        }

        public C1FlexGrid Grade => Controle<C1FlexGrid>("_gridResumo");

        /// <summary>Checks the MDanfe cell of the result grid's rows, as a click on it does.</summary>
        public void Marca(int coluna)
        {
            // Rows start at 1 to skip the header.
            for (int linha = 1; linha < Grade.Rows.Count; linha++) Grade.SetCellCheck(linha, coluna, CheckEnum.Checked);
        }
    }

    /// <summary>The stand-in database, reached with the program's own settings.</summary>
    public static class Banco
    {
        private static string Conexao()
        {
            // BELVEBEX_BANCO is read as host:port/database, and the user and password come from
            // their own variables.
            string[] servidor = Environment.GetEnvironmentVariable("BELVEBEX_BANCO").Split('/');
            // Pooling is off, so each connection really closes, which the send test's session
            // count relies on.
            return "Host=" + servidor[0].Split(':')[0] + ";Port=" + servidor[0].Split(':')[1] + ";Database=" + servidor[1]
                + ";Username=" + Environment.GetEnvironmentVariable("BELVEBEX_USUARIO") + ";Password=" + Environment.GetEnvironmentVariable("BELVEBEX_SENHA") + ";Pooling=false";
        }

        public static void Recarrega()
        {
            string raiz = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(raiz, "db", "schema.sql"))) raiz = Path.GetDirectoryName(raiz);
            // Schema and sample data run as one batch, which rebuilds the database for every test.
            Executa(File.ReadAllText(Path.Combine(raiz, "db", "schema.sql")) + File.ReadAllText(Path.Combine(raiz, "stubs", "dados_exemplo.sql")));
        }

        public static void Executa(string sql)
        {
            using (var conexao = new NpgsqlConnection(Conexao()))
            {
                conexao.Open();
                new NpgsqlCommand(sql, conexao).ExecuteNonQuery();
            }
        }

        public static string Valor(string sql)
        {
            using (var conexao = new NpgsqlConnection(Conexao()))
            {
                conexao.Open();
                // Convert.ToString turns the scalar into text, so counts and values can be
                // compared as strings.
                return Convert.ToString(new NpgsqlCommand(sql, conexao).ExecuteScalar());
            }
        }
    }
}
