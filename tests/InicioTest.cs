/*
 * Checks the form's start-up in a fresh Tela, with optional SQL applied before the form opens. It
 * covers the title and pending range read from the sample company, and the version stamp written
 * back to the database. It also covers the stops taken when the arguments, the company data or the
 * version write are missing.
 */
using System.IO;
using System.Windows.Forms;
using C1.Win.C1Input;
using Xunit;

namespace ElveTia.Tests
{
    public class InicioTest
    {
        [Fact]
        public void Inicio_mostra_empresa_ambiente_e_intervalo_pendente()
        {
            Tela.Executa(t =>
            {
                Assert.Equal("MDFe  Belvebex     Versão 1.0.0.0     Empresa: EXEMPLO CARGAS     Usuário: operador     Ambiente: TESTES.", t.Form.Text);
                Assert.Equal("1001", t.Controle<C1TextBox>("txtNFinicial").Text);
                Assert.Equal("1003", t.Controle<C1TextBox>("txtNFfinal").Text);
                Assert.Equal(" Lote 1 ", t.Controle<GroupBox>("gbNFeLote").Text);
                Assert.Empty(t.Mensagens);
            });
        }

        [Fact]
        public void Inicio_registra_a_versao_mais_nova_do_programa()
        {
            Tela.Executa(t => Assert.Equal("1.0.0.0", Banco.Valor("select versao_mdfe from sist_empresa")),
                preparo: "update sist_empresa set versao_mdfe = '0.9.0.0'");
        }

        [Fact]
        public void Inicio_sem_argumentos_e_recusado()
        {
            Tela.Executa(t =>
            {
                Assert.Equal(new[] { "Houve Violação nos Parâmetros." }, t.Mensagens);
                // Without the four session fields, the form shows one message and disposes itself;
                // Tela tolerates the ObjectDisposedException this raises in Show.
                Assert.True(t.Form.IsDisposed);
            }, comArgumentos: false);
        }

        [Fact]
        public void Inicio_para_quando_a_empresa_nao_tem_dados_ou_a_versao_nao_e_registrada()
        {
            // Each case pairs preparo SQL with the single message expected; in the second, the
            // added check constraint makes the version write fail.
            foreach (string[] caso in new[]
            {
                new[] { "update sist_empresa set cidade = null", "Não foi possível ler os dados para a empresa 1/1. Utilize o programa 2 para cadastrar as informações para MDFe" },
                new[] { "update sist_empresa set versao_mdfe = '0.9.0.0'; alter table sist_empresa add check (versao_mdfe <> '1.0.0.0')", "Não foi possível registrar a nova versão do programa MDFe Belvebex." }
            })
            {
                Tela.Executa(t =>
                {
                    Assert.Equal(new[] { caso[1] }, t.Mensagens);
                    // Neither failure may leave an ErroXML folder under the run's XML folder.
                    Assert.False(Directory.Exists(Path.Combine(t.Pasta, "MDFE", "ErroXML")));
                }, preparo: caso[0]);
            }
        }
    }
}
