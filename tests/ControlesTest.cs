/*
 * Exercises single controls of the main form through the Tela harness. It checks that a new batch
 * rereads the pending manifest range after a row is added, that Enter moves focus, that the
 * final-number box filters keys, and that the libraries button shows one message.
 */
using System.Reflection;
using System.Windows.Forms;
using C1.Win.C1Input;
using Xunit;

namespace ElveTia.Tests
{
    public class ControlesTest
    {
        [Fact]
        public void Novo_lote_recarrega_o_intervalo()
        {
            Tela.Executa(t =>
            {
                // Manifest 1004 extends the sample range, which ends at 1003, so the reload must
                // move the final box to 1004.
                Banco.Executa("insert into coml_mdfe (empresa, filial, manifesto, serie, uf_carrega, cidade_carrega, uf_descarrega, cidade_descarrega, veiculo, motorista, valor_carga, peso_carga) values (1, 1, 1004, '0', 'SC', 1, 'PR', 2, 'ABC1D23', 1, 100, 10)");
                t.Clica("btNovoLote");

                Assert.Equal("1004", t.Controle<C1TextBox>("txtNFfinal").Text);
                Assert.False(t.Controle<C1Button>("btGerarPDFlote").Enabled);
            });
        }

        [Fact]
        public void Enter_avanca_e_mdf_final_aceita_so_digitos()
        {
            Tela.Executa(t =>
            {
                var final = t.Controle<C1TextBox>("txtNFfinal");
                t.Form.ActiveControl = final;
                // OnKeyDown is protected, so it is invoked by reflection on the form itself; with
                // the final box active, Enter must move focus to the send button.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(t.Form, new object[] { new KeyEventArgs(Keys.Return) });
                Assert.Same(t.Controle<C1Button>("btGerarNFeLote"), t.Form.ActiveControl);

                MethodInfo teclou = typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
                var letra = new KeyPressEventArgs('a');
                var digito = new KeyPressEventArgs('7');
                var apagar = new KeyPressEventArgs((char)8);
                teclou.Invoke(final, new object[] { letra });
                teclou.Invoke(final, new object[] { digito });
                teclou.Invoke(final, new object[] { apagar });
                // Handled true means the key was swallowed: the letter is rejected, while the
                // digit and backspace, char 8, pass through.
                Assert.Equal(new[] { true, false, false }, new[] { letra.Handled, digito.Handled, apagar.Handled });
            });
        }

        [Fact]
        public void Bibliotecas_mostra_as_bibliotecas()
        {
            Tela.Executa(t =>
            {
                t.Clica("btVersaoBib");

                // Assert.Single fails unless exactly one message box appeared, and then returns
                // its text for the prefix check.
                Assert.StartsWith("NFe_Util:\n.\n\nSilk icon set 1.3:", Assert.Single(t.Mensagens));
            });
        }
    }
}
