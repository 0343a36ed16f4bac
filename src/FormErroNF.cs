/*
 * Shows a list of manifests and their return messages in a grid, above a bottom-docked Fechar
 * button. The constructor builds only the form and the button. montaGradeResumo must run before
 * any dadosGradeResumo call, because that call adds rows to the grid it creates. Each
 * dadosGradeResumo call appends one row.
 */
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;

namespace QuavoVex
{
    /// <summary>
    /// Lista os manifestos com inconsistências e as mensagens de retorno.
    /// </summary>
    public class FormErroNF : Form
    {
        private readonly FormEnvioNF _formEnvioNF;

        private C1FlexGrid _gridResumo;

        private int _empresa;

        private int _filial;

        private int _usuario;

        private string _sessao = "";

        public FormErroNF(FormEnvioNF formEnvioNF)
        {
            _formEnvioNF = formEnvioNF;
            Text = "MDFe Belvebex - Manifestos com Inconsistências";
            ClientSize = new Size(900, 360);
            StartPosition = FormStartPosition.CenterParent;

            // Both AcceptButton and CancelButton are this button, so Enter and Esc both close the
            // form.
            Button btFechar = new Button { Text = "Fechar", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(btFechar);
            AcceptButton = btFechar;
            CancelButton = btFechar;
        }

        public void parametros(int empresa, int filial, int usuario, string sessao)
        {
            _empresa = empresa;
            _filial = filial;
            _usuario = usuario;
            _sessao = sessao;
        }

        public void montaGradeResumo()
        {
            string[] titulos = { "Manifesto", "Série", "Código", "Mensagem", "Observações" };
            int[] larguras = { 70, 40, 220, 440, 110 };

            _gridResumo = new C1FlexGrid();
            _gridResumo.Dock = DockStyle.Fill;
            _gridResumo.VisualStyle = VisualStyle.Office2007Blue;
            _gridResumo.SelectionMode = SelectionModeEnum.Row;
            // Rows.Count 1 with C1FlexGrid's default of one fixed row leaves just the header row,
            // which shows the captions. Setting Cols.Fixed to 0 removes the row-header column, so
            // column 0 holds Manifesto.
            _gridResumo.Cols.Count = titulos.Length;
            _gridResumo.Rows.Count = 1;
            _gridResumo.Cols.Fixed = 0;

            // titulos and larguras must have the same length. The widths add up to 880 of the
            // 900-pixel client width.
            for (int i = 0; i < titulos.Length; i++)
            {
                _gridResumo.Cols[i].Caption = titulos[i];
                _gridResumo.Cols[i].Width = larguras[i];
                _gridResumo.Cols[i].AllowEditing = false;
            }

            Controls.Add(_gridResumo);
            // Docking is laid out from the back of the z-order. Bringing the Fill grid to the
            // front lets the bottom button dock first, so the grid fills only the space left above
            // it.
            _gridResumo.BringToFront();
        }

        public void dadosGradeResumo(int manifesto, string serie, string codigo, string mensagem, string observacao)
        {
            // AddItem splits the string on tabs into consecutive columns. A value that contains a
            // tab pushes the later values one column to the right.
            _gridResumo.AddItem(manifesto + "\t" + serie + "\t" + codigo + "\t" + mensagem + "\t" + observacao);
        }
    }
}
