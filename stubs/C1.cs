// Stand-in for ComponentOne's Windows Forms controls (C1FlexGrid, C1Input, C1Command, C1Ribbon, C1BarCode),
// built on Windows Forms' own controls. Only the types and members the program calls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QRCoder;

namespace C1.Win.C1FlexGrid
{
    public enum CheckEnum { None, Checked, Unchecked }

    public enum VisualStyle { Office2007Blue }

    public enum FocusRectEnum { Solid }

    public enum SelectionModeEnum { Row }

    /// <summary>Grade com a linha 0 como cabeçalho (Cols[i].Caption) e os dados a partir da linha 1.</summary>
    public class C1FlexGrid : DataGridView
    {
        public C1FlexGrid()
        {
            AllowUserToAddRows = false;
            RowHeadersVisible = false;
            Cols = new ColumnCollection(this);
            Rows = new RowCollection(this);
            Styles = new CellStyles { Alternate = AlternatingRowsDefaultCellStyle };
            CurrentCellDirtyStateChanged += (s, e) => CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        public new RowCollection Rows { get; }

        public ColumnCollection Cols { get; }

        public CellStyles Styles { get; }

        /// <summary>
        /// This is only stored, as is FocusRect, and neither changes how this grid draws, unlike
        /// ComponentOne, which applies them.
        /// </summary>
        public VisualStyle VisualStyle { get; set; }

        public FocusRectEnum FocusRect { get; set; }

        /// <summary>
        /// Any value set selects full rows and the getter always reports Row, whereas
        /// ComponentOne's grid keeps the mode it was given.
        /// </summary>
        public new SelectionModeEnum SelectionMode
        {
            get { return SelectionModeEnum.Row; }
            set { base.SelectionMode = DataGridViewSelectionMode.FullRowSelect; }
        }

        public int MouseRow => Celula().RowIndex + 1;

        public int MouseCol => Celula().ColumnIndex;

        private HitTestInfo Celula()
        {
            Point p = PointToClient(MousePosition);
            return HitTest(p.X, p.Y);
        }

        private DataGridViewCell Cell(int row, int col) => base.Rows[row - 1].Cells[col];

        public void AddItem(string item)
        {
            base.Rows.Add(item.Split('\t').Take(ColumnCount).ToArray<object>());
        }

        public object GetData(int row, int col) => row == 0 ? Columns[col].HeaderText : Cell(row, col).Value;

        public void SetData(int row, int col, object value) => Cell(row, col).Value = value;

        public void SetCellCheck(int row, int col, CheckEnum check)
        {
            DataGridViewCellCollection celulas = base.Rows[row - 1].Cells;
            if (!(celulas[col] is DataGridViewCheckBoxCell))
            {
                celulas.RemoveAt(col);
                celulas.Insert(col, new DataGridViewCheckBoxCell());
            }
            celulas[col].Value = check == CheckEnum.Checked;
        }

        public CheckEnum GetCellCheck(int row, int col)
        {
            var cell = Cell(row, col) as DataGridViewCheckBoxCell;
            if (cell == null) return CheckEnum.None;
            return true.Equals(cell.EditedFormattedValue) ? CheckEnum.Checked : CheckEnum.Unchecked;
        }

        public void SetCellImage(int row, int col, Image image)
        {
            Cell(row, col).Tag = image;
        }

        public void Select(int row, int col)
        {
            if (row > 0) CurrentCell = Cell(row, col);
        }

        /// <summary>
        /// Writes tab-separated text, header row first and one line per row, not an Excel workbook
        /// as ComponentOne's SaveExcel does.
        /// </summary>
        public void SaveExcel(string fileName)
        {
            File.WriteAllLines(fileName, Enumerable.Range(0, Rows.Count)
                .Select(r => string.Join("\t", Enumerable.Range(0, ColumnCount).Select(c => GetData(r, c)))));
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            if (e.RowIndex >= 0 && base.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag is Image imagem)
            {
                e.Paint(e.CellBounds, DataGridViewPaintParts.All);
                e.Graphics.DrawImage(imagem, e.CellBounds.Location);
                e.Handled = true;
            }
        }

        public class CellStyles
        {
            public DataGridViewCellStyle Alternate { get; set; }
        }

        public class RowCollection
        {
            private readonly C1FlexGrid _grade;

            internal RowCollection(C1FlexGrid grade) { _grade = grade; }

            public int Count
            {
                get { return _grade.RowCount + 1; }
                set { _grade.RowCount = Math.Max(value - 1, 0); }
            }
        }

        public class ColumnCollection
        {
            private readonly C1FlexGrid _grade;

            internal ColumnCollection(C1FlexGrid grade) { _grade = grade; }

            public int Count
            {
                get { return _grade.ColumnCount; }
                set { _grade.ColumnCount = value; }
            }

            /// <summary>
            /// Only stored: no column becomes fixed, unlike ComponentOne, where it sets the number
            /// of fixed columns.
            /// </summary>
            public int Fixed { get; set; }

            public Column this[int index] => new Column(_grade.Columns[index]);
        }

        public class Column
        {
            private readonly DataGridViewColumn _coluna;

            internal Column(DataGridViewColumn coluna) { _coluna = coluna; }

            public string Caption { get { return _coluna.HeaderText; } set { _coluna.HeaderText = value; } }

            public int Width { get { return _coluna.Width; } set { _coluna.Width = value; } }

            public bool AllowEditing { get { return !_coluna.ReadOnly; } set { _coluna.ReadOnly = !value; } }

            /// <summary>
            /// Only stored: in this stub it does not control column dragging.
            /// </summary>
            public bool AllowDragging { get; set; }

            public bool AllowSorting
            {
                get { return _coluna.SortMode != DataGridViewColumnSortMode.NotSortable; }
                set { _coluna.SortMode = value ? DataGridViewColumnSortMode.Automatic : DataGridViewColumnSortMode.NotSortable; }
            }
        }
    }
}

namespace C1.Win.C1Input
{
    public class C1Button : Button { }

    public class C1TextBox : TextBox, ISupportInitialize
    {
        /// <summary>
        /// Only stored, with no effect in this stub.
        /// </summary>
        public bool TextDetached { get; set; }

        public void BeginInit() { }

        public void EndInit() { }
    }
}

namespace C1.Win.C1Command
{
    public enum TabStyleEnum { Office2007 }

    public enum VisualStyle { Office2007Blue }

    public class C1DockingTab : TabControl, ISupportInitialize
    {
        /// <summary>
        /// These style settings are only stored and change nothing drawn, unlike ComponentOne.
        /// </summary>
        public int TabsSpacing { get; set; }

        public TabStyleEnum TabStyle { get; set; }

        public VisualStyle VisualStyle { get; set; }

        public VisualStyle VisualStyleBase { get; set; }

        public void BeginInit() { }

        public void EndInit() { }
    }

    public class C1DockingTabPage : TabPage { }
}

namespace C1.Win.C1Ribbon
{
    /// <summary>Barra de status: LeftPaneItems à esquerda, RightPaneItems à direita.</summary>
    public class C1StatusBar : StatusStrip, ISupportInitialize
    {
        private readonly ToolStripStatusLabel _divisao = new ToolStripStatusLabel { Spring = true };

        public C1StatusBar()
        {
            Dock = DockStyle.Bottom;
            Items.Add(_divisao);
            LeftPaneItems = new PaneItems(item => Items.Insert(Items.IndexOf(_divisao), item));
            RightPaneItems = new PaneItems(item => Items.Add(item));
        }

        public PaneItems LeftPaneItems { get; }

        public PaneItems RightPaneItems { get; }

        public void BeginInit() { }

        public void EndInit() { }

        public class PaneItems
        {
            private readonly Action<ToolStripItem> _adiciona;

            internal PaneItems(Action<ToolStripItem> adiciona) { _adiciona = adiciona; }

            public void Add(ToolStripItem item) => _adiciona(item);
        }
    }

    public class RibbonLabel : ToolStripStatusLabel
    {
        public string ID { get; set; }
    }

    public class RibbonButton : ToolStripButton
    {
        public string ID { get; set; }

        public Image SmallImage { get { return Image; } set { Image = value; } }

        public string ToolTip { get { return ToolTipText; } set { ToolTipText = value; } }
    }
}

namespace C1.Win.C1BarCode
{
    public enum CodeTypeEnum { QRCode }

    /// <summary>Código de barras QR do Text, desenhado pelo QRCoder.</summary>
    public class C1BarCode : Control
    {
        public CodeTypeEnum CodeType { get; set; }

        public Image GetImage(ImageFormat format)
        {
            byte[] png = new PngByteQRCode(new QRCodeGenerator().CreateQrCode(Text, QRCodeGenerator.ECCLevel.M)).GetGraphic(4);
            var saida = new MemoryStream();
            using (Image imagem = Image.FromStream(new MemoryStream(png)))
                imagem.Save(saida, format);
            return Image.FromStream(saida);
        }
    }
}
