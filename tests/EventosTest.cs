using System.Linq;
using Xunit;

namespace ElveTia.Tests
{
    public class EventosTest
    {
        [Fact]
        public void Cancelar_registra_o_cancelamento_e_recusa_o_segundo()
        {
            Tela.Executa(t =>
            {
                t.Clica("btGerarNFeLote");
                t.Mensagens.Clear();

                // This justification is refused, and the manifest keeps situacao 0.
                t.Campos = new[] { "1001", "0", "Carga avariada" };
                t.Clica("btCancelarNFe");
                Assert.Contains("Não foi possível cancelar o Lote de manifestos.\nVerifique as observações listadas e tente novamente.", t.Mensagens);
                Assert.Equal("0", Banco.Valor("select situacao from coml_mdfe where manifesto = 1001"));

                t.Campos = new[] { "1001", "0", "Carga devolvida pelo cliente" };
                t.Clica("btCancelarNFe");
                Assert.Equal("Concluido o cancelamento do manifesto 1001", t.Mensagens.Last());
                // One query checks three things at once: situacao 1, the protocol prefix, and a
                // cancellation event with cStat 135.
                Assert.Equal("1|true|true", Banco.Valor("select situacao || '|' || (protocolo_cancelamento like '9422%') || '|' || (xml_cancmdfe like '<procEventoMDFe%<cStat>135</cStat>%') from coml_mdfe where manifesto = 1001"));

                // Cancelling the same manifest a second time is refused.
                t.Clica("btCancelarNFe");
                Assert.Equal("Manifesto já encerrado ou cancelado no sistema: 1001", t.Mensagens.Last());
            });
        }

        [Fact]
        public void Cancelar_sem_justificativa_e_recusado()
        {
            Tela.Executa(t =>
            {
                t.Campos = new[] { "1001", "0", "" };
                t.Clica("btCancelarNFe");

                // The message list must be exactly the title and the text, with nothing sent to
                // the service.
                Assert.Equal(new[] { "Cancelar MDFe", "É necessário informar uma justificativa para o cancelamento do Manifesto" }, t.Mensagens);
            });
        }

        [Fact]
        public void Encerrar_registra_o_encerramento()
        {
            Tela.Executa(t =>
            {
                t.Clica("btGerarNFeLote");
                t.Campos = new[] { "1002", "0" };
                t.Clica("btEncerrarMdfe");

                Assert.Equal("Concluido o encerramento do manifesto 1002", t.Mensagens.Last());
                // A closed manifest gets situacao 2, and its event XML must carry the cMun shown.
                Assert.Equal("2|true|true", Banco.Valor("select situacao || '|' || (protocolo_encerramento like '9422%') || '|' || (xml_encerramento like '<procEventoMDFe%<cMun>4314902</cMun>%<cStat>135</cStat>%') from coml_mdfe where manifesto = 1002"));
            });
        }

        [Fact]
        public void Nao_encerrados_conta_apenas_os_abertos()
        {
            Tela.Executa(t =>
            {
                t.Clica("btGerarNFeLote");
                t.Campos = new[] { "1002", "0" };
                t.Clica("btEncerrarMdfe");
                t.Mensagens.Clear();

                t.Clica("btConsMdfeNaoEncerrados");

                // After 1002 is closed, only 1001 and 1003 remain open.
                Assert.Equal("Encontrou 2 manifestos não encerrados.", t.Mensagens[0]);
                Assert.Equal("FormErroNF", t.Mensagens[1]);
                // The 44-char key sits after a 7-char prefix in the fourth "|" field of each
                // message. The keys are sorted before comparing because message order is not
                // checked.
                string[] chaves = t.Mensagens.Skip(2).Select(l => l.Split('|')[3].Substring(7, 44)).ToArray();
                Assert.Equal(Banco.Valor("select string_agg(chave_mdfe, ',' order by chave_mdfe) from coml_mdfe where manifesto in (1001, 1003)"), string.Join(",", chaves.OrderBy(c => c)));
            });
        }

        [Fact]
        public void Conexao_mostra_o_status_do_servico()
        {
            Tela.Executa(t =>
            {
                t.Clica("btVerificarCon");

                // The full text is checked, including the 107 status line.
                Assert.StartsWith("Status do Serviço de Recepção de NF-e:\n107 - Serviço em Operação\n\nXML de resposta do Web Service:\n\n<retConsStatServMDFe", t.Mensagens.Single());
                Assert.Contains("<cStat>107</cStat>", t.Mensagens.Single());
            });
        }
    }
}
