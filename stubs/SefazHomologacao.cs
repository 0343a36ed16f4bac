// Stand-in for SEFAZ's MDF-e homologation web services (recepção, retorno, eventos, não encerrados, status), in process.
// It checks what SEFAZ checks for these calls and keeps what it received and authorized in the folder named by the
// setting SEFAZ_HOMOLOGACAO_PASTA. Like the homologation service it serves tpAmb 2 only, and no licence key is looked at.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace MDFe_Util
{
    internal static class SefazHomologacao
    {
        private const string VerAplic = "SVRS-HOMOLOGACAO";

        private static string Pasta()
        {
            string pasta = Environment.GetEnvironmentVariable("SEFAZ_HOMOLOGACAO_PASTA");
            if (string.IsNullOrEmpty(pasta)) pasta = Path.Combine(Path.GetTempPath(), "sefaz-homologacao");
            Directory.CreateDirectory(pasta);
            return pasta;
        }

        private static string Arquivo(string nome) => Path.Combine(Pasta(), nome);

        private static int Quantos(string padrao) => Directory.GetFiles(Pasta(), padrao).Length;

        private static string Agora() => DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");

        private static string E(string tag, object valor) => Util.E(tag, valor);

        private static XmlDocument Carrega(string xml)
        {
            var documento = new XmlDocument { PreserveWhitespace = true };
            documento.LoadXml(xml);
            return documento;
        }

        private static string Valor(XmlDocument documento, string tag)
        {
            return documento.GetElementsByTagName(tag).Cast<XmlNode>().Select(n => n.InnerText).FirstOrDefault() ?? "";
        }

        private static string Raiz(string cnpj) => cnpj.Length >= 8 ? cnpj.Substring(0, 8) : cnpj;

        // Situação de cada MDF-e autorizado, em <chave>.prot: protocolo|recibo|situação (0 autorizado, 1 cancelado, 2 encerrado)|CNPJ|data
        private static string[] Autorizacao(string chave)
        {
            string arquivo = Arquivo(chave + ".prot");
            return File.Exists(arquivo) ? File.ReadAllText(arquivo).Split('|') : null;
        }

        private static void Grava(string chave, string[] campos) => File.WriteAllText(Arquivo(chave + ".prot"), string.Join("|", campos));

        private static string NovoProtocolo(string cUF, string padrao)
        {
            return "9" + cUF + DateTime.Now.ToString("yy") + (Quantos(padrao) + 1).ToString("D10");
        }

        // Ambiente, assinatura do elemento e CNPJ-base do certificado contra o do emitente.
        private static int Valida(XmlDocument documento, string elemento, string cnpjEmitente, out string motivo)
        {
            motivo = "";
            if (Valor(documento, "tpAmb") != "2")
            {
                motivo = "Rejeição: Ambiente informado diverge do Ambiente de recebimento";
                return 252;
            }
            XmlNodeList assinaturas = documento.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            var alvo = documento.GetElementsByTagName(elemento)[0] as XmlElement;
            if (assinaturas.Count == 0 || alvo == null)
            {
                motivo = "Rejeição: Falta a assinatura digital";
                return 298;
            }
            var assinatura = new SignedXml(documento);
            assinatura.LoadXml((XmlElement)assinaturas[0]);
            X509Certificate2 certificado = assinatura.KeyInfo.OfType<KeyInfoX509Data>()
                .SelectMany(k => k.Certificates.Cast<X509Certificate2>()).FirstOrDefault();
            if (certificado == null || ((Reference)assinatura.SignedInfo.References[0]).Uri != "#" + alvo.GetAttribute("Id")
                || !assinatura.CheckSignature(certificado, true))
            {
                motivo = "Rejeição: Assinatura difere do calculado";
                return 297;
            }
            if (Raiz(Util.CnpjCertificado(certificado)) != Raiz(cnpjEmitente))
            {
                motivo = "Rejeição: CNPJ-Base do Emitente difere do CNPJ-Base do Certificado Digital";
                return 213;
            }
            return 0;
        }

        public static int Recepcao(string xml, out string motivo, out string recibo, out string dataRecibo)
        {
            recibo = dataRecibo = "";
            XmlDocument documento = Carrega(xml);
            string chave = ((XmlElement)documento.GetElementsByTagName("infMDFe")[0]).GetAttribute("Id").Replace("MDFe", "");
            var emitente = (XmlElement)documento.GetElementsByTagName("emit")[0];
            int codigo = Valida(documento, "infMDFe", emitente?["CNPJ"]?.InnerText ?? "", out motivo);
            if (codigo != 0) return codigo;
            if (chave.Length != 44 || Util.DigitoVerificador(chave.Substring(0, 43)).ToString() != chave.Substring(43))
            {
                motivo = "Rejeição: Dígito Verificador da chave de acesso composta inválido";
                return 253;
            }
            // A receipt is issued after only the checks above: environment, signature, certificate
            // CNPJ base and key check digit. The real service also validates the message against
            // the XML schema.
            recibo = Valor(documento, "cUF") + (Quantos("*.recibo") + 1).ToString("D13");
            File.WriteAllText(Arquivo(recibo + ".recibo"), xml);
            dataRecibo = Agora();
            motivo = "Arquivo recebido com sucesso";
            return 103;
        }

        public static string RetRecepcao(int tpAmb, string recibo, out int codigo, out string motivo, out string protocolo, out string data)
        {
            protocolo = data = "";
            string arquivo = Arquivo(recibo + ".recibo");
            if (tpAmb != 2)
            {
                codigo = 252;
                motivo = "Rejeição: Ambiente informado diverge do Ambiente de recebimento";
                return "";
            }
            if (!File.Exists(arquivo))
            {
                codigo = 106;
                motivo = "Rejeição: Recibo não encontrado";
                return "";
            }
            XmlDocument documento = Carrega(File.ReadAllText(arquivo));
            string chave = ((XmlElement)documento.GetElementsByTagName("infMDFe")[0]).GetAttribute("Id").Replace("MDFe", "");
            string[] autorizacao = Autorizacao(chave);
            if (autorizacao != null && autorizacao[1] != recibo)
            {
                codigo = 204;
                motivo = "Rejeição: Duplicidade de MDF-e";
                return "";
            }
            if (autorizacao == null)
            {
                autorizacao = new[] { NovoProtocolo(chave.Substring(0, 2), "*.prot"), recibo, "0", chave.Substring(6, 14), Agora() };
                Grava(chave, autorizacao);
            }
            protocolo = autorizacao[0];
            data = autorizacao[4];
            codigo = 100;
            motivo = "Autorizado o uso do MDF-e";
            string protMDFe = "<protMDFe versao=\"3.00\"><infProt Id=\"MDFe" + protocolo + "\">" + E("tpAmb", 2) + E("verAplic", VerAplic)
                + E("chMDFe", chave) + E("dhRecbto", data) + E("nProt", protocolo) + E("digVal", Valor(documento, "DigestValue"))
                + E("cStat", codigo) + E("xMotivo", motivo) + "</infProt></protMDFe>";
            return "<mdfeProc xmlns=\"" + Util.Namespace + "\" versao=\"3.00\">" + documento.DocumentElement.OuterXml + protMDFe + "</mdfeProc>";
        }

        public static string RecepcaoEvento(string xml, out int codigo, out string motivo, out string xmlRetorno, out string protocolo, out string data)
        {
            protocolo = data = "";
            XmlDocument documento = Carrega(xml);
            string chave = Valor(documento, "chMDFe"), tipo = Valor(documento, "tpEvento");
            string[] autorizacao = Autorizacao(chave);
            codigo = Valida(documento, "infEvento", chave.Length == 44 ? chave.Substring(6, 14) : "", out motivo);
            if (codigo != 0)
            {
                // rejeitado pela validação comum
            }
            else if (autorizacao == null)
            {
                codigo = 217;
                motivo = "Rejeição: MDF-e não consta na base de dados da SEFAZ";
            }
            else if (autorizacao[0] != Valor(documento, "nProt"))
            {
                codigo = 222;
                motivo = "Rejeição: Protocolo de Autorização de Uso difere do cadastrado";
            }
            else if (autorizacao[2] != "0")
            {
                codigo = autorizacao[2] == "1" ? 218 : 609;
                motivo = autorizacao[2] == "1" ? "Rejeição: MDF-e já está cancelado na base de dados da SEFAZ" : "Rejeição: MDF-e já está encerrado na base de dados da SEFAZ";
            }
            else if (tipo == "110111" && (Valor(documento, "xJust").Length < 15 || Valor(documento, "xJust").Length > 255))
            {
                codigo = 215;
                motivo = "Rejeição: Falha no schema XML (xJust de 15 a 255 caracteres)";
            }
            else
            {
                protocolo = NovoProtocolo(chave.Substring(0, 2), "*.evento");
                data = Agora();
                // Any tpEvento other than 110111 marks the MDF-e as closed, whereas the real
                // service handles other event types, such as adding a driver, without closing it.
                autorizacao[2] = tipo == "110111" ? "1" : "2";
                Grava(chave, autorizacao);
                File.WriteAllText(Arquivo(chave + "-" + tipo + ".evento"), xml);
                codigo = 135;
                motivo = "Evento registrado e vinculado a MDF-e";
            }
            // nSeqEvento is always returned as 1 and verAplic is fixed, while the real service
            // echoes the sequence number that was sent.
            string retEvento = "<retEventoMDFe versao=\"3.00\"><infEvento>" + E("tpAmb", 2) + E("verAplic", VerAplic)
                + E("cOrgao", Valor(documento, "cOrgao")) + E("cStat", codigo) + E("xMotivo", motivo) + E("chMDFe", chave)
                + E("tpEvento", tipo) + E("nSeqEvento", 1) + E("dhRegEvento", data) + E("nProt", protocolo) + "</infEvento></retEventoMDFe>";
            xmlRetorno = retEvento.Replace("<retEventoMDFe ", "<retEventoMDFe xmlns=\"" + Util.Namespace + "\" ");
            return codigo != 135 ? "" : "<procEventoMDFe xmlns=\"" + Util.Namespace + "\" versao=\"3.00\">"
                + documento.DocumentElement.OuterXml + retEvento + "</procEventoMDFe>";
        }

        public static string NaoEncerrados(int tpAmb, string cnpj, out int codigo, out string motivo, out string data, out string texto, out int quantidade)
        {
            data = Agora();
            var abertos = Directory.GetFiles(Pasta(), "*.prot")
                .Select(f => new { chave = Path.GetFileNameWithoutExtension(f), campos = File.ReadAllText(f).Split('|') })
                .Where(a => tpAmb == 2 && a.campos[2] == "0" && a.campos[3] == cnpj).ToList();
            quantidade = abertos.Count;
            texto = string.Concat(abertos.Select(a => "Chave: " + a.chave + "   Protocolo: " + a.campos[0] + "\n"));
            codigo = tpAmb != 2 ? 252 : quantidade > 0 ? 111 : 112;
            motivo = codigo == 252 ? "Rejeição: Ambiente informado diverge do Ambiente de recebimento"
                : codigo == 111 ? "Consulta não encerrados localizou MDF-e nessa situação" : "Consulta não encerrados não localizou MDF-e nessa situação";
            return "<retConsMDFeNaoEnc xmlns=\"" + Util.Namespace + "\" versao=\"3.00\">" + E("tpAmb", tpAmb) + E("verAplic", VerAplic)
                + E("cStat", codigo) + E("xMotivo", motivo) + string.Concat(abertos.Select(a => "<infMDFe>" + E("chMDFe", a.chave)
                + E("nProt", a.campos[0]) + "</infMDFe>")) + "</retConsMDFeNaoEnc>";
        }

        public static string Status(int tpAmb, out string xmlRetorno)
        {
            int codigo = tpAmb == 2 ? 107 : 252;
            string motivo = tpAmb == 2 ? "Serviço em Operação" : "Rejeição: Ambiente informado diverge do Ambiente de recebimento";
            // tMed is always 1 here, while the real service reports its measured average response
            // time.
            xmlRetorno = "<retConsStatServMDFe xmlns=\"" + Util.Namespace + "\" versao=\"3.00\">" + E("tpAmb", tpAmb) + E("verAplic", VerAplic)
                + E("cStat", codigo) + E("xMotivo", motivo) + E("dhRecbto", Agora()) + E("tMed", 1) + "</retConsStatServMDFe>";
            return codigo + " - " + motivo;
        }
    }
}
