// Stand-in for the MDF-e vendor library (MDFe_Util.Util): builds the MDF-e 3.00 XML, signs it with the company's
// certificate and talks to SEFAZ's homologation service, here the in-process stand-in SefazHomologacao.
// Also the stand-in for NFSe_Util.Util, which the program only constructs. Only the members the program calls.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace NFSe_Util
{
    public class Util { }
}

namespace MDFe_Util
{
    public class Util
    {
        internal const string Namespace = "http://www.portalfiscal.inf.br/mdfe";

        // Elemento simples; vazio quando não há valor (elemento opcional omitido).
        internal static string E(string tag, object valor)
        {
            string texto = Convert.ToString(valor, CultureInfo.InvariantCulture);
            return string.IsNullOrEmpty(texto) ? "" : "<" + tag + ">" + SecurityElement.Escape(texto) + "</" + tag + ">";
        }

        // Grupo com os filhos já montados; vazio quando nenhum filho tem conteúdo.
        internal static string G(string tag, params string[] filhos)
        {
            string conteudo = string.Concat(filhos);
            return conteudo.Length == 0 ? "" : "<" + tag + ">" + conteudo + "</" + tag + ">";
        }

        private static string Doc(string cnpjCpf) => E(cnpjCpf.Length > 11 ? "CNPJ" : "CPF", cnpjCpf);

        private static string Num(double valor, string formato) => valor == 0 ? "" : valor.ToString(formato, CultureInfo.InvariantCulture);

        internal static int DigitoVerificador(string chave43)
        {
            int soma = 0, peso = 2;
            for (int i = chave43.Length - 1; i >= 0; i--, peso = peso == 9 ? 2 : peso + 1)
                soma += (chave43[i] - '0') * peso;
            int resto = soma % 11;
            return resto < 2 ? 0 : 11 - resto;
        }

        public int CriaChaveDFe(string cUF, string ano, string mes, string cnpj, string modelo, string serie, string numero,
            string tpEmis, string codigo, out string mensagem, out string codigoNumerico, out string digito, out string chave)
        {
            string[] partes = { cUF, ano, mes, cnpj, modelo, serie, numero, tpEmis, codigo };
            int[] tamanhos = { 2, 2, 2, 14, 2, 3, 9, 1, 8 };
            codigoNumerico = digito = chave = "";
            for (int i = 0; i < partes.Length; i++)
            {
                string parte = (partes[i] ?? "").Trim();
                if (i == 1 && parte.Length == 4) parte = parte.Substring(2);
                if (parte.Length == 0 || parte.Length > tamanhos[i] || !parte.All(char.IsDigit))
                {
                    mensagem = "Campo " + (i + 1) + " da chave inválido: '" + partes[i] + "'";
                    return 5602;
                }
                chave += parte.PadLeft(tamanhos[i], '0');
            }
            codigoNumerico = chave.Substring(35, 8);
            digito = DigitoVerificador(chave).ToString();
            chave += digito;
            mensagem = "Chave gerada";
            return 5601;
        }

        public string ide_v3(int cUF, int tpAmb, int tpEmit, string tpTransp, int mod, int serie, int nMDF, int cMDF, int cDV,
            int modal, string dhEmi, int tpEmis, string procEmi, string verProc, string UFIni, string UFFim,
            string infMunCarrega, string infPercurso, string dhIniViagem)
        {
            return G("ide", E("cUF", cUF), E("tpAmb", tpAmb), E("tpEmit", tpEmit), E("tpTransp", tpTransp), E("mod", mod),
                E("serie", serie), E("nMDF", nMDF), E("cMDF", cMDF.ToString("D8")), E("cDV", cDV), E("modal", modal),
                E("dhEmi", dhEmi), E("tpEmis", tpEmis), E("procEmi", procEmi), E("verProc", verProc), E("UFIni", UFIni),
                E("UFFim", UFFim), infMunCarrega, infPercurso, E("dhIniViagem", dhIniViagem));
        }

        public string emit(string CNPJ, string IE, string xNome, string xFant, string xLgr, string nro, string xCpl,
            string xBairro, string cMun, string xMun, string CEP, string UF, string fone, string email)
        {
            return G("emit", E("CNPJ", CNPJ), E("IE", IE), E("xNome", xNome), E("xFant", xFant),
                G("enderEmit", E("xLgr", xLgr), E("nro", nro), E("xCpl", xCpl), E("xBairro", xBairro), E("cMun", cMun),
                    E("xMun", xMun), E("CEP", CEP), E("UF", UF), E("fone", fone), E("email", email)));
        }

        public string rodo_v3(string versaoModal, string infANTT, string veicTracao, string veicReboque, string codAgPorto, string nLacre)
        {
            return "<infModal versaoModal=\"" + (versaoModal.Length > 0 ? versaoModal : "3.00") + "\">"
                + G("rodo", infANTT, veicTracao, veicReboque, E("codAgPorto", codAgPorto), G("lacRodo", E("nLacre", nLacre)))
                + "</infModal>";
        }

        public string infANTT_NT2020001(string RNTRC, string CIOT, string CNPJCPF_CIOT, string infContratante, string infPag)
        {
            return G("infANTT", E("RNTRC", RNTRC), G("infCIOT", E("CIOT", CIOT), CIOT.Length > 0 ? Doc(CNPJCPF_CIOT) : ""),
                infContratante, infPag);
        }

        public string infCont_NT2020001(string xNome, string CPF, string CNPJ, string idEstrangeiro)
        {
            return G("infContratante", E("xNome", xNome), E("CPF", CPF), E("CNPJ", CNPJ), E("idEstrangeiro", idEstrangeiro));
        }

        public string veicPrincipal_v3(string cInt, string placa, string RENAVAM, string tara, string capKG, string capM3,
            string prop, string condutor, string tpRod, string tpCar, string UF)
        {
            return G("veicTracao", E("cInt", cInt), E("placa", placa), E("RENAVAM", RENAVAM), E("tara", tara), E("capKG", capKG),
                E("capM3", capM3), prop, condutor, E("tpRod", tpRod), E("tpCar", tpCar), E("UF", UF));
        }

        public string veicReboque_v3(string cInt, string placa, string RENAVAM, string tara, string capKG, string capM3,
            string prop, string tpCar, string UF)
        {
            return G("veicReboque", E("cInt", cInt), E("placa", placa), E("RENAVAM", RENAVAM), E("tara", tara), E("capKG", capKG),
                E("capM3", capM3), prop, E("tpCar", tpCar), E("UF", UF));
        }

        public string condutor(string xNome, string CPF) => G("condutor", E("xNome", xNome), E("CPF", CPF));

        public string infPercurso(string UFPer) => G("infPercurso", E("UFPer", UFPer));

        public string infMunCarrega(string cMunCarrega, string xMunCarrega)
        {
            return G("infMunCarrega", E("cMunCarrega", cMunCarrega), E("xMunCarrega", xMunCarrega));
        }

        public string infMunDescarga(string cMunDescarga, string xMunDescarga, string infCTe, string infNFe, string infMDFeTransp)
        {
            return G("infMunDescarga", E("cMunDescarga", cMunDescarga), E("xMunDescarga", xMunDescarga), infCTe, infNFe, infMDFeTransp);
        }

        public string infCTe_v3(string chCTe, string SegCodBarra, string indReentrega, string infUnidTransp, string peri)
        {
            return G("infCTe", E("chCTe", chCTe), E("SegCodBarra", SegCodBarra), E("indReentrega", indReentrega), infUnidTransp, peri);
        }

        public string infNFe_v3(string chNFe, string SegCodBarra, string indReentrega, string infUnidTransp, string peri)
        {
            return G("infNFe", E("chNFe", chNFe), E("SegCodBarra", SegCodBarra), E("indReentrega", indReentrega), infUnidTransp, peri);
        }

        public string seg(string respSeg, string CNPJCPF, string xResp, string xSeg, string CNPJSeg, string nApol, string nAver)
        {
            return G("seg", G("infResp", E("respSeg", respSeg), CNPJCPF.Length > 0 ? Doc(CNPJCPF) : ""),
                G("infSeg", E("xSeg", xSeg), E("CNPJ", CNPJSeg)), E("nApol", nApol), nAver);
        }

        public string nAver(string nAver) => E("nAver", nAver);

        public string infLotacao(string CEPCarrega, double latCarrega, double lonCarrega, string CEPDescarrega, double latDescarrega, double lonDescarrega)
        {
            return G("infLotacao",
                G("infLocalCarrega", E("CEP", CEPCarrega), E("latitude", Num(latCarrega, "0.000000")), E("longitude", Num(lonCarrega, "0.000000"))),
                G("infLocalDescarrega", E("CEP", CEPDescarrega), E("latitude", Num(latDescarrega, "0.000000")), E("longitude", Num(lonDescarrega, "0.000000"))));
        }

        public string prodPred(string tpCarga, string xProd, string NCM, string cEAN, string infLotacao)
        {
            return tpCarga.Length == 0 ? "" : G("prodPred", E("tpCarga", tpCarga), E("xProd", xProd), E("cEAN", cEAN), E("NCM", NCM), infLotacao);
        }

        public string tot_v3(int qCTe, int qNFe, int qMDFe, double vCarga, string cUnid, double qCarga)
        {
            return G("tot", E("qCTe", Num(qCTe, "0")), E("qNFe", Num(qNFe, "0")), E("qMDFe", Num(qMDFe, "0")),
                E("vCarga", vCarga.ToString("0.00", CultureInfo.InvariantCulture)), E("cUnid", cUnid),
                E("qCarga", qCarga.ToString("0.0000", CultureInfo.InvariantCulture)));
        }

        public string autXML(string CNPJ, string CPF) => G("autXML", E("CNPJ", CNPJ), E("CPF", CPF));

        public string infAdic(string infAdFisco, string infCpl) => G("infAdic", E("infAdFisco", infAdFisco), E("infCpl", infCpl));

        public string infMDFeSupl(string qrCode, string chave, int tpAmb, string certificado, out string urlQrCode, out int retorno, out string urlChave)
        {
            urlChave = qrCode + "?chMDFe=" + chave;
            urlQrCode = urlChave + "&tpAmb=" + tpAmb;
            retorno = 0;
            return "<infMDFeSupl><qrCodMDFe><![CDATA[" + urlQrCode + "]]></qrCodMDFe></infMDFeSupl>";
        }

        public string MDFe_NT2020001(string versao, string chave, string ide, string emit, string infModal, string infMunDescarga,
            string seg, string tot, string infRespTec, string autXML, string infAdic, string lacres, string infMDFeSupl, string prodPred)
        {
            return "<MDFe xmlns=\"" + Namespace + "\"><infMDFe versao=\"" + versao + "\" Id=\"MDFe" + chave + "\">"
                + ide + emit + infModal + G("infDoc", infMunDescarga) + seg + prodPred + tot + lacres + autXML + infAdic + infRespTec
                + "</infMDFe>" + infMDFeSupl + "</MDFe>";
        }

        // ---------------------------------------------------------------- certificado e assinatura

        internal static X509Certificate2 Certificado(string nome)
        {
            var loja = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            loja.Open(OpenFlags.ReadOnly);
            try
            {
                return loja.Certificates.Cast<X509Certificate2>().FirstOrDefault(c => string.IsNullOrEmpty(nome)
                    ? c.HasPrivateKey : c.GetNameInfo(X509NameType.SimpleName, false) == nome);
            }
            finally { loja.Close(); }
        }

        // e-CNPJ: CN = "RAZÃO SOCIAL:CNPJ"
        internal static string CnpjCertificado(X509Certificate2 certificado)
        {
            string nome = certificado.GetNameInfo(X509NameType.SimpleName, false);
            return nome.Contains(":") ? nome.Substring(nome.LastIndexOf(':') + 1) : "";
        }

        public int PegaDadosCertificado(ref string nome, out string mensagem, out string titular, out string cnpj,
            out string serie, out string emissor, out string validoDesde, out string validoAte)
        {
            mensagem = titular = cnpj = serie = emissor = validoDesde = validoAte = "";
            X509Certificate2 certificado = Certificado(nome);
            if (certificado == null)
            {
                mensagem = "Certificado não encontrado: " + nome;
                return 6004;
            }
            if (certificado.NotAfter < DateTime.Now)
            {
                mensagem = "Certificado vencido em " + certificado.NotAfter.ToString("dd/MM/yyyy");
                return 6005;
            }
            nome = certificado.GetNameInfo(X509NameType.SimpleName, false);
            titular = nome.Split(':')[0];
            cnpj = CnpjCertificado(certificado);
            serie = certificado.SerialNumber;
            emissor = certificado.GetNameInfo(X509NameType.SimpleName, true);
            validoDesde = certificado.NotBefore.ToString("dd/MM/yyyy");
            validoAte = certificado.NotAfter.ToString("dd/MM/yyyy");
            return 6001;
        }

        // Assinatura XMLDSig envelopada do elemento com Id (infMDFe ou infEvento), como a SEFAZ pede.
        internal static string Assina(string xml, string elemento, X509Certificate2 certificado)
        {
            var documento = new XmlDocument { PreserveWhitespace = true };
            documento.LoadXml(xml);
            var alvo = (XmlElement)documento.GetElementsByTagName(elemento)[0];
            var assinatura = new SignedXml(documento) { SigningKey = certificado.PrivateKey };
            assinatura.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;
            var referencia = new Reference("#" + alvo.GetAttribute("Id")) { DigestMethod = SignedXml.XmlDsigSHA1Url };
            referencia.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            referencia.AddTransform(new XmlDsigC14NTransform());
            assinatura.AddReference(referencia);
            assinatura.KeyInfo = new KeyInfo();
            assinatura.KeyInfo.AddClause(new KeyInfoX509Data(certificado));
            assinatura.ComputeSignature();
            documento.DocumentElement.AppendChild(documento.ImportNode(assinatura.GetXml(), true));
            return documento.OuterXml;
        }

        // ---------------------------------------------------------------- serviços da SEFAZ

        public string EnviaMDFe(string siglaWS, string certificado, string versao, string xml, out string mensagemErro,
            out string descResposta, out int codigo, out string codigoRecepcao, out string recibo, out string dataRecibo,
            out string erroDescricao, string proxy, string usuario, string senha, string licenca)
        {
            // siglaWS, proxy, usuario, senha and licenca are ignored in this stub, and nothing
            // leaves the process. The vendor library sends the signed XML to the SEFAZ web
            // service.
            mensagemErro = erroDescricao = recibo = dataRecibo = "";
            X509Certificate2 cert = Certificado(certificado);
            if (cert == null)
            {
                codigo = 6004;
                codigoRecepcao = codigo.ToString();
                descResposta = mensagemErro = "Certificado não encontrado: " + certificado;
                return "";
            }
            string assinado = Assina(xml, "infMDFe", cert);
            codigo = SefazHomologacao.Recepcao(assinado, out descResposta, out recibo, out dataRecibo);
            codigoRecepcao = codigo.ToString();
            if (codigo != 103) erroDescricao = mensagemErro = descResposta;
            return assinado;
        }

        public string BuscaMDFe(string siglaWS, int tpAmb, string certificado, string versao, string recibo, string xmlAssinado,
            out string mensagemErro, out string erroDescricao, out int codigo, out string erroCodigo, out string protocolo,
            out string numeroProtocolo, out string dataProtocolo, string proxy, string usuario, string senha)
        {
            string mdfeProc = SefazHomologacao.RetRecepcao(tpAmb, recibo, out codigo, out erroDescricao, out protocolo, out dataProtocolo);
            numeroProtocolo = protocolo;
            erroCodigo = codigo.ToString();
            mensagemErro = codigo == 100 ? "" : erroDescricao;
            return mdfeProc;
        }

        public string CancelaMDFe(string siglaWS, int tpAmb, string certificado, string versao, out string status, out string motivo,
            out int codigo, out string xmlRetorno, string chave, string protocolo, string justificativa, string dhEvento,
            out string protocoloEvento, out string dataEvento, string proxy, string usuario, string senha, string licenca)
        {
            string detalhe = "<evCancMDFe><descEvento>Cancelamento</descEvento>" + E("nProt", protocolo) + E("xJust", justificativa) + "</evCancMDFe>";
            return Evento("110111", tpAmb, certificado, chave, protocolo, dhEvento, detalhe, justificativa, out status, out motivo,
                out codigo, out xmlRetorno, out protocoloEvento, out dataEvento);
        }

        public string EncerraMDFe(string siglaWS, int tpAmb, string certificado, string versao, out string status, out string motivo,
            out int codigo, out string xmlRetorno, string chave, string protocolo, string dtEnc, string cUF, string cMun,
            string dhEvento, out string protocoloEvento, out string dataEvento, string proxy, string usuario, string senha, string licenca)
        {
            string detalhe = "<evEncMDFe><descEvento>Encerramento</descEvento>" + E("nProt", protocolo) + E("dtEnc", dtEnc)
                + E("cUF", cUF) + E("cMun", cMun) + "</evEncMDFe>";
            return Evento("110112", tpAmb, certificado, chave, protocolo, dhEvento, detalhe, null, out status, out motivo,
                out codigo, out xmlRetorno, out protocoloEvento, out dataEvento);
        }

        private static string Evento(string tipo, int tpAmb, string certificado, string chave, string protocolo, string dhEvento,
            string detalhe, string justificativa, out string status, out string motivo, out int codigo, out string xmlRetorno,
            out string protocoloEvento, out string dataEvento)
        {
            protocoloEvento = dataEvento = xmlRetorno = "";
            string procEvento = "";
            X509Certificate2 cert = Certificado(certificado);
            if (cert == null)
            {
                codigo = 6004;
                motivo = "Certificado não encontrado: " + certificado;
            }
            else
            {
                string evento = "<eventoMDFe xmlns=\"" + Namespace + "\" versao=\"3.00\"><infEvento Id=\"ID" + tipo + chave + "01\">"
                    + E("cOrgao", chave.Length > 2 ? chave.Substring(0, 2) : "") + E("tpAmb", tpAmb) + E("CNPJ", CnpjCertificado(cert))
                    + E("chMDFe", chave) + E("dhEvento", string.IsNullOrEmpty(dhEvento) ? DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz") : dhEvento)
                    + E("tpEvento", tipo) + "<nSeqEvento>1</nSeqEvento><detEvento versaoEvento=\"3.00\">" + detalhe + "</detEvento></infEvento></eventoMDFe>";
                procEvento = SefazHomologacao.RecepcaoEvento(Assina(evento, "infEvento", cert), out codigo, out motivo, out xmlRetorno,
                    out protocoloEvento, out dataEvento);
            }
            status = codigo.ToString();
            return procEvento;
        }

        public string ConsMDFeNaoEnc(string siglaWS, string siglaUF, int tpAmb, string certificado, string versao, out string xMotivo,
            out string dhResp, out int cStat, out string xmlRetorno, string CNPJ, out string retornoConsulta, out int quantidade,
            string proxy, string usuario, string senha, string licenca)
        {
            xmlRetorno = SefazHomologacao.NaoEncerrados(tpAmb, CNPJ, out cStat, out xMotivo, out dhResp, out retornoConsulta, out quantidade);
            return retornoConsulta;
        }

        public string StatusServico(string siglaWS, int tpAmb, string certificado, string versao, out string xmlRetorno)
        {
            return SefazHomologacao.Status(tpAmb, out xmlRetorno);
        }

        public int geraPdfDAMDFE(string xml, string logotipo, string imprimir, string modelo, out string mensagem)
        {
            return Damdfe.Gera(xml, modelo, out mensagem);
        }
    }
}
