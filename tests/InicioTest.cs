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
                Assert.Equal("Houve Violação nos Parâmetros.", t.Mensagens[0]);
                Assert.True(t.Form.IsDisposed);
            }, comArgumentos: false);
        }
    }
}
