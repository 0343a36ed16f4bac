/*
 * Collects a manifest number, a series and a justification in a fixed-size dialog. Campo adds each
 * labelled text box and Botoes adds the Confirmar and Cancelar buttons and sizes the form.
 * Confirmar copies the typed values into the public fields and sets flagRetornoCanc, so the caller
 * reads those fields after the dialog closes. The two builders are internal static, so other
 * dialogs can reuse them with their own handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1Input;

namespace QuavoVex
{
    /// <summary>
    /// Pede o manifesto, a série e a justificativa para cancelar ou encerrar um MDFe (o chamador define o título).
    /// </summary>
    public class FormCancelarNF : Form
    {
        /// <summary>
        /// Only the Confirmar handler sets this to true. It stays false when the dialog is closed
        /// with Cancelar, Esc or the title bar.
        /// </summary>
        public bool flagRetornoCanc;

        /// <summary>
        /// Set to 0 when the manifest field is left empty.
        /// </summary>
        public int notaFiscal;

        public string Serie = "";

        /// <summary>
        /// Holds the trimmed text, unlike Serie, which is copied as typed.
        /// </summary>
        public string justificativa = "";

        private readonly C1TextBox txtManifesto;

        private readonly C1TextBox txtSerie;

        /// <summary>
        /// Protected so that a subclass can disable this field, as FormGerarXMLcancelamento does.
        /// </summary>
        protected readonly C1TextBox txtJustificativa;

        public FormCancelarNF(FormEnvioNF formEnvioNF)
        {
            Text = "MDFe Belvebex";
            // The tops 12, 40 and 68 are 28 pixels apart. The buttons at 100 then give a client
            // height of 136.
            txtManifesto = Campo(this, "Manifesto", 12, true);
            txtSerie = Campo(this, "Série", 40, true);
            txtJustificativa = Campo(this, "Justificativa", 68, false);
            // Set here because Campo only limits the length of numeric fields, to 9.
            txtJustificativa.MaxLength = 255;
            Botoes(this, 100, "Confirmar", delegate
            {
                // Nine digits are at most 999999999, which fits in an int (max 2147483647).
                notaFiscal = txtManifesto.Text.Length == 0 ? 0 : Convert.ToInt32(txtManifesto.Text);
                Serie = txtSerie.Text;
                justificativa = txtJustificativa.Text.Trim();
                flagRetornoCanc = true;
            });
        }

        /// <summary>
        /// Rótulo e campo de texto do diálogo; o campo numérico aceita apenas dígitos.
        /// </summary>
        internal static C1TextBox Campo(Form dialogo, string rotulo, int topo, bool numerico)
        {
            C1TextBox campo = new C1TextBox { Location = new Point(100, topo), Width = numerico ? 90 : 300 };
            if (numerico)
            {
                campo.MaxLength = 9;
                // Setting Handled to true discards the key, so only digits and backspace (char 8)
                // reach the box.
                campo.KeyPress += (sender, e) => e.Handled = !char.IsDigit(e.KeyChar) && e.KeyChar != (char)8;
            }
            // Labels sit at x 12 and 3 pixels below the field's top. Fields start at x 100.
            dialogo.Controls.Add(new Label { Text = rotulo, Location = new Point(12, topo + 3), AutoSize = true });
            dialogo.Controls.Add(campo);
            return campo;
        }

        /// <summary>
        /// Botões de confirmação e de cancelamento do diálogo, e o seu tamanho.
        /// </summary>
        internal static void Botoes(Form dialogo, int topo, string confirmar, Action aoConfirmar)
        {
            // The DialogResult values make these buttons close a dialog shown with ShowDialog as
            // OK or Cancel.
            C1Button btConfirmar = new C1Button { Text = confirmar, Location = new Point(100, topo), Width = 90, DialogResult = DialogResult.OK };
            C1Button btCancelar = new C1Button { Text = "Cancelar", Location = new Point(200, topo), Width = 90, DialogResult = DialogResult.Cancel };
            btConfirmar.Click += delegate { aoConfirmar(); };
            dialogo.Controls.Add(btConfirmar);
            dialogo.Controls.Add(btCancelar);
            dialogo.AcceptButton = btConfirmar;
            dialogo.CancelButton = btCancelar;
            // Width 420 fits the 300-wide field placed at x 100. The height leaves 36 pixels below
            // the buttons' top, e.g. 100 gives 136.
            dialogo.ClientSize = new Size(420, topo + 36);
            dialogo.FormBorderStyle = FormBorderStyle.FixedDialog;
            dialogo.MaximizeBox = false;
            dialogo.MinimizeBox = false;
            dialogo.StartPosition = FormStartPosition.CenterParent;
        }
    }
}
