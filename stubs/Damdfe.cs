// Stand-in for the MDF-e vendor's DAMDFE renderer and printer: writes a one-page PDF directly, with the DAMDFE's main
// fields read from the mdfeProc XML. Printing ("S") writes the same PDF, as no printer exists here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace MDFe_Util
{
    internal static class Damdfe
    {
        public static int Gera(string xml, string modelo, out string mensagem)
        {
            var documento = new XmlDocument();
            try { documento.LoadXml(xml); }
            catch (XmlException erro)
            {
                mensagem = "XML do MDF-e inválido: " + erro.Message;
                return 7902;
            }
            var infMDFe = documento.GetElementsByTagName("infMDFe")[0] as XmlElement;
            if (infMDFe == null)
            {
                mensagem = "XML sem o grupo infMDFe";
                return 7903;
            }
            Func<string, string> valor = tag => documento.GetElementsByTagName(tag).Cast<XmlNode>().Select(n => n.InnerText).FirstOrDefault() ?? "";
            string id = infMDFe.GetAttribute("Id");
            var emitente = (XmlElement)documento.GetElementsByTagName("emit")[0];
            var linhas = new List<string>
            {
                "DAMDFE - Documento Auxiliar do Manifesto Eletrônico de Documentos Fiscais",
                "Emitente: " + emitente?["xNome"]?.InnerText + "   CNPJ: " + emitente?["CNPJ"]?.InnerText,
                "Chave de acesso: " + id.Replace("MDFe", ""),
                "Número: " + valor("nMDF") + "   Série: " + valor("serie") + "   Emissão: " + valor("dhEmi"),
                "UF de início: " + valor("UFIni") + "   UF de fim: " + valor("UFFim"),
                "Documentos: " + (documento.GetElementsByTagName("infCTe").Count + documento.GetElementsByTagName("infNFe").Count),
                "Protocolo de autorização: " + valor("nProt") + "   " + valor("dhRecbto")
            };
            if (valor("tpAmb") == "2") linhas.Add("SEM VALOR FISCAL - EMITIDO EM AMBIENTE DE HOMOLOGAÇÃO");

            Match partes = Regex.Match(modelo, @"\[PASTA=(.*?)\]\[(.*?)\]");
            mensagem = Path.Combine(partes.Groups[1].Value, Regex.Replace(partes.Groups[2].Value.Replace("MDFeId", id), @"\.PDF$", ".pdf"));
            File.WriteAllBytes(mensagem, Pdf(linhas));
            return 7901;
        }

        private static byte[] Pdf(IEnumerable<string> linhas)
        {
            string texto = "BT /F1 11 Tf 40 800 Td 16 TL\n" + string.Concat(linhas.Select(l =>
                "(" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj T*\n")) + "ET";
            string[] objetos =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + texto.Length + " >>\nstream\n" + texto + "\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var posicoes = new List<int>();
            for (int i = 0; i < objetos.Length; i++)
            {
                posicoes.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objetos[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objetos.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int posicao in posicoes) pdf.Append(posicao.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objetos.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.GetEncoding(28591).GetBytes(pdf.ToString());
        }
    }
}
