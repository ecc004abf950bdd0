/*
 * Main window: an 8×12 plate grid whose cells map to well ids such as A01, buttons that pass the
 * selected ids or the typed name to Program and redraw the grid from the well-to-name dictionary
 * it returns, and a results table filled from semicolon-separated lines. wellIdOf and
 * updateCellsData convert between grid coordinates and ids in opposite directions. Column
 * visibility comes from the user settings at start-up and again after the settings dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SolvoVel
{
    public class Form1 : Form
    {
        private const string rowLetters = "ABCDEFGH";

        private DataGridView plateGrid;
        private TextBox sampleName_TextBox;
        private Button setSource_Button;
        private Button clear_Button;
        private Button rename_Button;
        private Button saveLayout_Button;
        private Button loadLayout_Button;
        private Button openResults_Button;
        private Button analysis_Button;
        private Button tableSettings_Button;
        private Button print_Button;
        private Label generalComment_Label;
        private DataGridView resultsGrid;
        private IContainer components = null;
        public Form1()
        {
            // Must run before the grid setup below, since it creates both grids; the 12 columns go
            // in before the rows so each new row gets 12 cells.
            InitializeComponent();
            // Ячейка строки R, столбца N - лунка R + двузначный N (A01 … H12).
            for (int i = 1; i < 13; i++)
                plateGrid.Columns.Add("col" + i, Convert.ToString(i));
            foreach (char row in rowLetters)
                plateGrid.Rows[plateGrid.Rows.Add()].HeaderCell.Value = Convert.ToString(row);
            applyResultsTableSettings();
        }

        public void updateCellsData(Dictionary<string, string> cells)
        {
            // The key's first character picks the row and the rest is the 1-based column, e.g.
            // "H12" → row 7, column index 11; cells whose ids are absent from the dictionary keep
            // their text.
            foreach (var cell in cells)
                plateGrid[int.Parse(cell.Key.Substring(1)) - 1, rowLetters.IndexOf(cell.Key[0])].Value = cell.Value;
        }

        public void fillResultsTable(string generalComment, List<string> results)
        {
            generalComment_Label.Text = generalComment;
            // Cleared first so a repeated analysis replaces the previous rows; each line's fields
            // fill the columns in order, e.g. "ПКО;19.0;20.0;-1.0;10.8;Прошел;" fills all seven
            // with an empty comment.
            resultsGrid.Rows.Clear();
            foreach (string line in results)
                resultsGrid.Rows.Add(line.Split(';'));
            resultsGrid.AutoResizeColumns();
        }

        private void applyResultsTableSettings()
        {
            // Столбец "Комментарий" показывается всегда.
            StringCollection resultsTableSettings = Properties.Settings.Default.resultsTableSettings;
            // The i-th stored string sets the i-th column, and each must convert with
            // Convert.ToBoolean, such as "True" or "False".
            for (int i = 0; i < 6; i++)
                resultsGrid.Columns[i].Visible = Convert.ToBoolean(resultsTableSettings[i]);
        }

        private string wellIdOf(DataGridViewCell cell)
        {
            // Row index 1, column index 2 gives 'B' + "03" = "B03".
            return rowLetters[cell.RowIndex] + (cell.ColumnIndex + 1).ToString("00");
        }

        private List<string> selectedWellIds()
        {
            List<string> cellIds = new List<string>();
            foreach (DataGridViewCell cell in plateGrid.SelectedCells)
                cellIds.Add(wellIdOf(cell));
            return cellIds;
        }

        private void setSource_Button_Click(object sender, EventArgs e)
        {
            updateCellsData(Program.setSourceForCells(sampleName_TextBox.Text, selectedWellIds()));
        }

        private void clear_Button_Click(object sender, EventArgs e)
        {
            updateCellsData(Program.setBlankCells(selectedWellIds()));
        }

        private void rename_Button_Click(object sender, EventArgs e)
        {
            // The old name is the current cell's text, not the selection; an empty cell gives ""
            // through Convert.ToString.
            updateCellsData(Program.renameSource(Convert.ToString(plateGrid.CurrentCell.Value), sampleName_TextBox.Text));
        }

        private void saveLayout_Button_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Шаблон (*.csv)|*.csv";
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
                Program.savePlateLayoutToPath(saveFileDialog.FileName);
        }

        private void loadLayout_Button_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Шаблон (*.csv)|*.csv";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                Program.loadPlatesLayout(openFileDialog.FileName);
                // The grid is redrawn from Program.plateLayout after the load call returns, not
                // from a returned value.
                updateCellsData(Program.plateLayout);
            }
        }

        private void openResults_Button_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Результаты (*.csv, *.xml)|*.csv;*.xml";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
                Program.setPlatePath(openFileDialog.FileName);
        }

        private void analysis_Button_Click(object sender, EventArgs e)
        {
            Program.processPlates();
        }

        private void tableSettings_Button_Click(object sender, EventArgs e)
        {
            new resultsTableSettingsForm().ShowDialog();
            // ShowDialog blocks until the settings form closes, so the visibility is reread only
            // after any change made there.
            applyResultsTableSettings();
        }

        private void print_Button_Click(object sender, EventArgs e)
        {
            Program.printPlatesLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The resultsGrid columns are added in the order that fillResultsTable's split fields and
        /// the settings indices rely on; plateGrid gets its columns and rows in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            plateGrid = new DataGridView();
            sampleName_TextBox = new TextBox();
            setSource_Button = new Button();
            clear_Button = new Button();
            rename_Button = new Button();
            saveLayout_Button = new Button();
            loadLayout_Button = new Button();
            openResults_Button = new Button();
            analysis_Button = new Button();
            tableSettings_Button = new Button();
            print_Button = new Button();
            generalComment_Label = new Label();
            resultsGrid = new DataGridView();
            SuspendLayout();
            // 
            // plateGrid
            // 
            plateGrid.AllowUserToAddRows = false;
            plateGrid.AllowUserToDeleteRows = false;
            plateGrid.AllowUserToResizeRows = false;
            plateGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            plateGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            plateGrid.Location = new Point(12, 12);
            plateGrid.Name = "plateGrid";
            plateGrid.ReadOnly = true;
            plateGrid.RowHeadersWidth = 50;
            plateGrid.ScrollBars = ScrollBars.None;
            plateGrid.Size = new Size(782, 201);
            plateGrid.TabIndex = 0;
            // 
            // sampleName_TextBox
            // 
            sampleName_TextBox.Location = new Point(806, 12);
            sampleName_TextBox.Name = "sampleName_TextBox";
            sampleName_TextBox.Size = new Size(166, 20);
            sampleName_TextBox.TabIndex = 1;
            // 
            // setSource_Button
            // 
            setSource_Button.Location = new Point(806, 38);
            setSource_Button.Name = "setSource_Button";
            setSource_Button.Size = new Size(166, 23);
            setSource_Button.TabIndex = 2;
            setSource_Button.Text = "Назначить";
            setSource_Button.UseVisualStyleBackColor = true;
            setSource_Button.Click += setSource_Button_Click;
            // 
            // clear_Button
            // 
            clear_Button.Location = new Point(806, 67);
            clear_Button.Name = "clear_Button";
            clear_Button.Size = new Size(166, 23);
            clear_Button.TabIndex = 3;
            clear_Button.Text = "Очистить";
            clear_Button.UseVisualStyleBackColor = true;
            clear_Button.Click += clear_Button_Click;
            // 
            // rename_Button
            // 
            rename_Button.Location = new Point(806, 96);
            rename_Button.Name = "rename_Button";
            rename_Button.Size = new Size(166, 23);
            rename_Button.TabIndex = 4;
            rename_Button.Text = "Переименовать";
            rename_Button.UseVisualStyleBackColor = true;
            rename_Button.Click += rename_Button_Click;
            // 
            // saveLayout_Button
            // 
            saveLayout_Button.Location = new Point(806, 125);
            saveLayout_Button.Name = "saveLayout_Button";
            saveLayout_Button.Size = new Size(166, 23);
            saveLayout_Button.TabIndex = 5;
            saveLayout_Button.Text = "Сохранить шаблон";
            saveLayout_Button.UseVisualStyleBackColor = true;
            saveLayout_Button.Click += saveLayout_Button_Click;
            // 
            // loadLayout_Button
            // 
            loadLayout_Button.Location = new Point(806, 154);
            loadLayout_Button.Name = "loadLayout_Button";
            loadLayout_Button.Size = new Size(166, 23);
            loadLayout_Button.TabIndex = 6;
            loadLayout_Button.Text = "Загрузить шаблон";
            loadLayout_Button.UseVisualStyleBackColor = true;
            loadLayout_Button.Click += loadLayout_Button_Click;
            // 
            // openResults_Button
            // 
            openResults_Button.Location = new Point(806, 183);
            openResults_Button.Name = "openResults_Button";
            openResults_Button.Size = new Size(166, 23);
            openResults_Button.TabIndex = 7;
            openResults_Button.Text = "Открыть результаты";
            openResults_Button.UseVisualStyleBackColor = true;
            openResults_Button.Click += openResults_Button_Click;
            // 
            // analysis_Button
            // 
            analysis_Button.Location = new Point(806, 212);
            analysis_Button.Name = "analysis_Button";
            analysis_Button.Size = new Size(166, 23);
            analysis_Button.TabIndex = 8;
            analysis_Button.Text = "Анализ";
            analysis_Button.UseVisualStyleBackColor = true;
            analysis_Button.Click += analysis_Button_Click;
            // 
            // tableSettings_Button
            // 
            tableSettings_Button.Location = new Point(806, 241);
            tableSettings_Button.Name = "tableSettings_Button";
            tableSettings_Button.Size = new Size(166, 23);
            tableSettings_Button.TabIndex = 9;
            tableSettings_Button.Text = "Настройка таблицы";
            tableSettings_Button.UseVisualStyleBackColor = true;
            tableSettings_Button.Click += tableSettings_Button_Click;
            // 
            // print_Button
            // 
            print_Button.Location = new Point(806, 270);
            print_Button.Name = "print_Button";
            print_Button.Size = new Size(166, 23);
            print_Button.TabIndex = 10;
            print_Button.Text = "Печать";
            print_Button.UseVisualStyleBackColor = true;
            print_Button.Click += print_Button_Click;
            // 
            // generalComment_Label
            // 
            generalComment_Label.AutoSize = true;
            generalComment_Label.Location = new Point(12, 250);
            generalComment_Label.Name = "generalComment_Label";
            generalComment_Label.Size = new Size(0, 13);
            generalComment_Label.TabIndex = 11;
            // 
            // resultsGrid
            // 
            resultsGrid.AllowUserToAddRows = false;
            resultsGrid.AllowUserToDeleteRows = false;
            resultsGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            resultsGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            resultsGrid.Columns.Add("sample_Column", "Образец");
            resultsGrid.Columns.Add("ctFAM_Column", "Ct FAM");
            resultsGrid.Columns.Add("ctHEX_Column", "Ct HEX");
            resultsGrid.Columns.Add("delta_Column", "Дельта");
            resultsGrid.Columns.Add("to_Column", "Точка отсечения");
            resultsGrid.Columns.Add("res_Column", "Результат");
            resultsGrid.Columns.Add("comment_Column", "Комментарий");
            resultsGrid.Location = new Point(12, 299);
            resultsGrid.Name = "resultsGrid";
            resultsGrid.ReadOnly = true;
            resultsGrid.RowHeadersVisible = false;
            resultsGrid.Size = new Size(960, 330);
            resultsGrid.TabIndex = 12;
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(984, 641);
            Controls.Add(resultsGrid);
            Controls.Add(generalComment_Label);
            Controls.Add(print_Button);
            Controls.Add(tableSettings_Button);
            Controls.Add(analysis_Button);
            Controls.Add(openResults_Button);
            Controls.Add(loadLayout_Button);
            Controls.Add(saveLayout_Button);
            Controls.Add(rename_Button);
            Controls.Add(clear_Button);
            Controls.Add(setSource_Button);
            Controls.Add(sampleName_TextBox);
            Controls.Add(plateGrid);
            Name = "Form1";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Анализ JAK2 V617F";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
