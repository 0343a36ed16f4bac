namespace QuavoVex
{
    /// <summary>
    /// Pede o manifesto e a série cujo XML de cancelamento será gravado.
    /// </summary>
    public class FormGerarXMLcancelamento : FormCancelarNF
    {
        public FormGerarXMLcancelamento(FormEnvioNF formEnvioNF) : base(formEnvioNF)
        {
            Text = "MDFe Belvebex - Gerar XML de Cancelamento";
            // No justification is asked here; only manifesto and série are entered.
            txtJustificativa.Enabled = false;
        }

        public int NotaFiscal
        {
            get { return notaFiscal; }
        }
    }
}
