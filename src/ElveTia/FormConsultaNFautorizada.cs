/*
 * Dialog that asks for a range of authorized MDFe numbers and a batch, laying out its three fields
 * and its button through the Campo and Botoes helpers of FormCancelarNF. The Consultar callback
 * stores the inputs in the public fields and sets flagRetorno, which tells the caller that the
 * user confirmed.
 */
using QuavoVex;
using C1.Win.C1Input;

namespace ElveTia
{
    /// <summary>
    /// Pede o intervalo de MDFe autorizados a consultar (0 ou vazio: sem limite).
    /// </summary>
    public class FormConsultaNFautorizada : System.Windows.Forms.Form
    {
        public bool flagRetorno;

        public int notaInicial;

        public int notaFinal;

        public string Lote = "";

        public FormConsultaNFautorizada(FormEnvioNF formEnvioNF)
        {
            Text = "MDFe Belvebex - Consultar MDFe Autorizados";
            C1TextBox txtMDFinicial = FormCancelarNF.Campo(this, "MDF Inicial", 12, true);
            C1TextBox txtMDFfinal = FormCancelarNF.Campo(this, "MDF Final", 40, true);
            C1TextBox txtLote = FormCancelarNF.Campo(this, "Lote", 68, true);
            FormCancelarNF.Botoes(this, 100, "Consultar", delegate
            {
                // Non-numeric text makes Convert.ToInt32 throw before flagRetorno is set.
                notaInicial = txtMDFinicial.Text.Length == 0 ? 0 : System.Convert.ToInt32(txtMDFinicial.Text);
                notaFinal = txtMDFfinal.Text.Length == 0 ? 0 : System.Convert.ToInt32(txtMDFfinal.Text);
                Lote = txtLote.Text;
                flagRetorno = true;
            });
        }
    }
}
