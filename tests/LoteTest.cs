/*
 * Drives the batch-send, batch-query and certificate buttons against the sample company. It checks
 * the messages shown, the rows in coml_mdfe and the stored processed XML. Failing cases assert
 * that no manifest received a receipt. The successful case also verifies the XML signature, the
 * protocol and the document and route nodes. Steps share state through private form fields set
 * with Tela.Define and through t.Resposta, which answers each Yes/No box.
 */
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using System.Xml;
using C1.Win.C1Input;
using Xunit;

namespace ElveTia.Tests
{
    public class LoteTest
    {
        [Fact]
        public void Gerar_lote_autoriza_os_manifestos_pendentes()
        {
            Tela.Executa(t =>
            {
                string chaveNaGrade = null;
                // The answer delegate doubles as a probe: at the first success message it reads
                // grid row 1, column 3 while the box is still open, and it answers Yes to every
                // box.
                t.Resposta = texto =>
                {
                    if (texto == "Lote Enviado com Sucesso." && chaveNaGrade == null) chaveNaGrade = (string)t.Grade.GetData(1, 3);
                    return DialogResult.Yes;
                };
                // Server time taken before the click bounds which backend sessions count as opened
                // by the send.
                string inicio = Banco.Valor("select now()::text");
                t.Clica("btGerarNFeLote");

                // No other session of this user that started after the click may still be alive,
                // so every connection the send opened must have been closed.
                Assert.Equal("0", Banco.Valor("select count(*) from pg_stat_activity where usename = current_user and pid <> pg_backend_pid() and backend_start >= '" + inicio + "'"));
                Assert.Contains("MDFE: 1003 validado com sucesso!", t.Mensagens);
                // All three sample manifests must be authorized in batch 1, with both protocol
                // columns equal and a stored image whose first three bytes have that hex value.
                Assert.Equal("3", Banco.Valor("select count(*) from coml_mdfe where mdfe_autorizada = 'S' and protocolo = numero_protocolo and lote_numero = 1 and encode(substr(codigo_barras_mdfe, 1, 3), 'hex') = 'ffd8ff'"));
                Assert.Equal(Banco.Valor("select chave_mdfe from coml_mdfe where manifesto = 1001"), chaveNaGrade);
                // The expected key prefix is assembled from fixed pieces, the current yyMM and the
                // number 1001, so this check follows the machine clock.
                Assert.StartsWith("42" + System.DateTime.Now.ToString("yyMM") + "12345678000195" + "58" + "000" + "000001001" + "1", chaveNaGrade);

                // PreserveWhitespace keeps the text exactly as signed; otherwise CheckSignature
                // could fail on a changed digest.
                var proc = new XmlDocument { PreserveWhitespace = true };
                proc.LoadXml(Banco.Valor("select xml_procmdfe from coml_mdfe where manifesto = 1003"));
                var assinatura = new SignedXml(proc);
                assinatura.LoadXml((XmlElement)proc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
                Assert.True(assinatura.CheckSignature());
                Assert.Equal(Banco.Valor("select protocolo from coml_mdfe where manifesto = 1003"), proc.GetElementsByTagName("nProt")[0].InnerText);
                Assert.Equal(2, proc.GetElementsByTagName("infNFe").Count);
                Assert.Equal(1, proc.GetElementsByTagName("infCTe").Count);
                Assert.Equal("PR", proc.GetElementsByTagName("UFPer")[0].InnerText);

                // Manifest 1002 is loaded without preserving whitespace, since only its traction
                // vehicle's plate and driver are read.
                var semReboque = new XmlDocument();
                semReboque.LoadXml(Banco.Valor("select xml_procmdfe from coml_mdfe where manifesto = 1002"));
                var tracao = (XmlElement)semReboque.GetElementsByTagName("veicTracao")[0];
                Assert.Equal("ABC1D23", tracao["placa"].InnerText);
                Assert.NotNull(tracao["condutor"]);
            }, preparo: "insert into coml_mdfe_documento values (1, 1, 1003, '0', '42261212345678000195570010000009991876543219', 3, null)");
        }

        [Fact]
        public void Gerar_lote_recusa_intervalo_invalido()
        {
            Tela.Executa(t =>
            {
                var final = t.Controle<C1TextBox>("txtNFfinal");
                // The three clicks trigger one refusal each, in order: an empty final number, 1000
                // below the initial 1001, and 1004, which the form counts as too many for one
                // batch.
                final.Text = "";
                t.Clica("btGerarNFeLote");
                final.Text = "1000";
                t.Clica("btGerarNFeLote");
                final.Text = "1004";
                t.Clica("btGerarNFeLote");

                Assert.Equal(new[]
                {
                    "Informe o número do Manifesto Final.",
                    "O número do Manifesto Final não pode ser menor que o número do Manifesto Inicial.",
                    "O intervalo informado excede o número de Manifestos permitidos por Lote."
                }, t.Mensagens);
                // No refused attempt may have got as far as storing a receipt.
                Assert.Equal("0", Banco.Valor("select count(*) from coml_mdfe where recibo is not null"));
            });
        }

        [Fact]
        public void Gerar_lote_recusa_certificado_de_outro_cnpj()
        {
            Tela.Executa(t =>
            {
                // The certificate name ends in a CNPJ that differs from the company's, which the
                // form rejects before sending.
                t.Define("_nomeCertificadoEmpresa", "OUTRA TRANSPORTADORA LTDA:98765432000198");
                // Answering No to the reselect prompt avoids a certificate picker and leads to the
                // final refusal checked below.
                t.Resposta = texto => texto.Contains("Deseja selecionar um novo Certificado?") ? DialogResult.No : DialogResult.Yes;
                t.Clica("btGerarNFeLote");

                Assert.Contains("Este Certificado não pertence a esta empresa.\nDeseja selecionar um novo Certificado?", t.Mensagens);
                Assert.Equal("Não foi possível realizar o envio do Lote por falta de um Certificado válido!", t.Mensagens.Last());
                Assert.Equal("0", Banco.Valor("select count(*) from coml_mdfe where recibo is not null"));
            });
        }

        [Fact]
        public void Gerar_lote_em_producao_e_rejeitado_pela_sefaz_de_homologacao()
        {
            Tela.Executa(t =>
            {
                t.Clica("btGerarNFeLote");

                Assert.Equal("Não foi possível enviar o Lote de manifestos.\nVerifique as observações listadas e tente novamente.", t.Mensagens[0]);
                // Index 2 is the first grid row: it comes after the error text and the FormErroNF
                // marker that Tela records.
                Assert.Equal("1001|0|252|Rejeição: Ambiente informado diverge do Ambiente de recebimento|", t.Mensagens[2]);
                Assert.Equal("0", Banco.Valor("select count(*) from coml_mdfe where recibo is not null"));
            }, preparo: "update sist_empresa set nfe_tipo_ambiente = 1");
        }

        [Fact]
        public void Consultar_lote_autoriza_lote_enviado_antes()
        {
            Tela.Executa(t =>
            {
                // Enviado, mas a consulta do recibo falha: o lote fica sem validação
                t.Define("_tipoAmbiente", 1);
                t.Clica("btGerarNFeLote");
                Assert.Contains("Erro ao validar manifesto.", t.Mensagens);
                Assert.Contains("1001|0|252|Rejeição: Ambiente informado diverge do Ambiente de recebimento|", t.Mensagens);
                Assert.Equal("Existem Lotes Enviados com Manifestos Não Autorizados.", t.Mensagens.Last());
                // The batch that was sent but not confirmed is offered in the query combo as 1.
                Assert.Equal("1", t.Controle<ComboBox>("cbConsultaLote").Text);

                // Restoring ambient 2 before the query lets the same batch be authorized without a
                // new send.
                t.Define("_tipoAmbiente", 2);
                t.Clica("btConsultaLote");

                Assert.Equal("MDFE: 1003 validado com sucesso!", t.Mensagens.Last());
                // Each of the three must now hold a processed XML whose root starts with mdfeProc.
                Assert.Equal("3", Banco.Valor("select count(*) from coml_mdfe where mdfe_autorizada = 'S' and xml_procmdfe like '<mdfeProc%'"));
            });
        }

        [Fact]
        public void Certificado_mostra_o_certificado_da_empresa()
        {
            Tela.Executa(t =>
            {
                t.Clica("btCertificadoDigital");

                // Single fails on anything but one message; the two checks cover its head and its
                // tail, with the serial in hex digits and the validity as two dd/MM/yyyy dates.
                Assert.StartsWith("Certificado: TRANSPORTES EXEMPLO LTDA:12345678000195\nTitular: TRANSPORTES EXEMPLO LTDA\nCPF/CNPJ: 12345678000195\n", t.Mensagens.Single());
                Assert.Matches(@"\nsérie: [0-9A-F]+\nEmissor: TRANSPORTES EXEMPLO LTDA:12345678000195\nValidade: \d\d/\d\d/\d{4} à \d\d/\d\d/\d{4}$", t.Mensagens.Single());
            });
        }
    }
}
