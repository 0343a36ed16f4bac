/*
 * UI tests of the MDF-e consultation screen: each test runs inside Tela.Executa and first clicks
 * btGerarNFeLote, which the assertions show yields manifests 1001 to 1003 in lot 1. The tests then
 * fill the query fields through t.Campos, click buttons by control name and check the grid, the
 * collected messages, rows of coml_mdfe read through Banco, and files under t.Pasta. Linhas
 * reduces the grid to "manifest|column 4" strings for comparison.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Xunit;

namespace ElveTia.Tests
{
    public class ConsultasTest
    {
        private static string[] Linhas(Tela t)
        {
            // Starts at row 1 to skip the header row. For example, a row for 1002 gives "1002|Lote
            // Nº: 1.   Autorizado.   Impressa: Não.".
            return Enumerable.Range(1, t.Grade.Rows.Count - 1).Select(l => t.Grade.GetData(l, 0) + "|" + t.Grade.GetData(l, 4)).ToArray();
        }

        [Fact]
        public void Consultar_autorizados_lista_o_intervalo_e_marca_com_um_clique()
        {
            Tela.Executa(t =>
            {
                t.Clica("btGerarNFeLote");
                // The first two values bound the queried interval, so only 1002 and 1003 are
                // listed.
                t.Campos = new[] { "1002", "1003", "" };
                t.Clica("btBuscarNFautorizadas");

                Assert.Equal(new[] { "1002|Lote Nº: 1.   Autorizado.   Impressa: Não.", "1003|Lote Nº: 1.   Autorizado.   Impressa: Não." }, Linhas(t));

                // Finds the centre of cell (3, 0) in screen coordinates, so that xdotool can send
                // a real mouse click there instead of calling SetCellCheck.
                Rectangle celula = t.Grade.GetCellDisplayRectangle(3, 0, false);
                Point ponto = t.Grade.PointToScreen(new Point(celula.X + celula.Width / 2, celula.Y + celula.Height / 2));
                Process.Start("xdotool", "mousemove " + ponto.X + " " + ponto.Y + " click 1").WaitForExit();
                // Polls at most 40 times with a 50 ms sleep, about 2 seconds, pumping messages so
                // the grid can process the click.
                for (int i = 0; i < 40 && t.Grade.GetCellCheck(1, 3) != CheckEnum.Checked; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                Assert.Equal(CheckEnum.Checked, t.Grade.GetCellCheck(1, 3));
                // Row 2 staying unchecked shows that the single click marked only the clicked row.
                Assert.Equal(CheckEnum.Unchecked, t.Grade.GetCellCheck(2, 3));
            });
        }

        [Fact]
        public void Consultar_por_data_lista_os_do_periodo()
        {
            Tela.Executa(t =>
            {
                t.Clica("btGerarNFeLote");
                // Moving 1001's emission date 40 days back while the start date is yesterday
                // leaves only 1002 and 1003 in the period.
                Banco.Executa("update coml_mdfe set data_emissao = data_emissao - interval '40 days' where manifesto = 1001");
                t.Controle<DateTimePicker>("date_datainicio").Value = DateTime.Today.AddDays(-1);
                t.Clica("consultaMDFeData");

                Assert.Equal(new[] { "1002", "1003" }, Linhas(t).Select(l => l.Split('|')[0]));
            });
        }

        [Fact]
        public void Imprimir_avisa_sem_marcacao_e_imprime_o_marcado()
        {
            Tela.Executa(t =>
            {
                t.Clica("btGerarNFeLote");
                t.Campos = new[] { "", "", "" };
                t.Clica("btBuscarNFautorizadas");
                // Clearing earlier messages lets Single assert that printing produced exactly this
                // one warning.
                t.Mensagens.Clear();
                t.Clica("btImprimir");
                Assert.Equal("Selecione pelo menos uma nota para a Impressão.", t.Mensagens.Single());

                // Row 2 holds manifest 1002, as the impressa check below shows.
                t.Grade.SetCellCheck(2, 3, CheckEnum.Checked);
                t.Clica("btImprimir");

                Assert.Single(t.Mensagens);
                Assert.Equal("1002", Banco.Valor("select string_agg(manifesto::text, ',') from coml_mdfe where impressa = 'S'"));
                // The printed manifest is found by its PDF, named "MDFe" plus its chave_mdfe in
                // the MDFE subfolder.
                Assert.True(File.Exists(Path.Combine(t.Pasta, "MDFE", "MDFe" + Banco.Valor("select chave_mdfe from coml_mdfe where manifesto = 1002") + ".pdf")));
            });
        }

        [Fact]
        public void Gerar_pdf_grava_o_damdfe_e_marca_impresso()
        {
            Tela.Executa(t =>
            {
                t.Clica("btGerarNFeLote");
                t.Campos = new[] { "", "", "" };
                t.Clica("btBuscarNFautorizadas");
                t.Mensagens.Clear();
                t.Grade.SetCellCheck(1, 3, CheckEnum.Checked);
                t.Clica("btGerarPDFlote");

                string chave = Banco.Valor("select chave_mdfe from coml_mdfe where manifesto = 1001");
                Assert.Equal("Arquivo PDF gerado na pasta " + t.Pasta + "\\MDFE", t.Mensagens.Single());
                // The file is read as ISO-8859-1 (code page 28591) so that accented text such as
                // "Número" compares correctly.
                string pdf = File.ReadAllText(Path.Combine(t.Pasta, "MDFE", "MDFe" + chave + ".pdf"), System.Text.Encoding.GetEncoding(28591));
                Assert.StartsWith("%PDF-1.4", pdf);
                Assert.Contains("(Chave de acesso: " + chave + ") Tj", pdf);
                Assert.Contains("(Número: 1001   Série: 0", pdf);
                Assert.Contains("(Protocolo de autorização: " + Banco.Valor("select protocolo from coml_mdfe where manifesto = 1001"), pdf);
                Assert.Equal("1001", Banco.Valor("select string_agg(manifesto::text, ',') from coml_mdfe where impressa = 'S'"));

                // O PDF não pode ser gravado: o manifesto não é marcado como impresso
                Directory.CreateDirectory(Path.Combine(t.Pasta, "MDFE", "MDFe" + Banco.Valor("select chave_mdfe from coml_mdfe where manifesto = 1002") + ".pdf"));
                // A directory created at the PDF's path makes writing that file fail. The grid
                // then shows 1002 as the only checked row.
                t.Grade.SetCellCheck(1, 3, CheckEnum.Unchecked);
                t.Grade.SetCellCheck(2, 3, CheckEnum.Checked);
                t.Mensagens.Clear();
                t.Clica("btGerarPDFlote");

                Assert.StartsWith("Erro: ", t.Mensagens.Single());
                Assert.Equal("1001", Banco.Valor("select string_agg(manifesto::text, ',') from coml_mdfe where impressa = 'S'"));
            });
        }

        [Fact]
        public void Gerar_xml_grava_o_mdfeproc()
        {
            Tela.Executa(t =>
            {
                t.Clica("btGerarNFeLote");
                t.Campos = new[] { "", "", "" };
                t.Clica("btBuscarNFautorizadas");
                t.Mensagens.Clear();
                // Row 3 holds manifest 1003. The expected file name MDFE_1003_0.xml combines the
                // manifest with series 0.
                t.Grade.SetCellCheck(3, 3, CheckEnum.Checked);
                t.Clica("btXMLDanfe");

                Assert.Equal("Arquivo XML gerado na pasta " + t.Pasta + "\\MDFE.", t.Mensagens.Single());
                // The file must match the stored xml_procmdfe text exactly.
                Assert.Equal(Banco.Valor("select xml_procmdfe from coml_mdfe where manifesto = 1003"),
                    File.ReadAllText(Path.Combine(t.Pasta, "MDFE", "MDFE_1003_0.xml")));
            });
        }
    }
}
