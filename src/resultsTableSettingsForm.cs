/*
 * Dialog for choosing which results-table columns are active. It loads the check-box states from
 * the saved resultsTableSettings string collection and writes them back when the done button is
 * clicked. Index 0 and the last index hold fixed placeholder strings, and indices 1 to 5 map to
 * the five check boxes in order.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SolvoVel
{
    public class resultsTableSettingsForm : Form
    {

        private CheckBox ctFAM_CheckBox;
        private CheckBox ctHEX_CheckBox;
        private CheckBox delta_CheckBox;
        private CheckBox to_CheckBox;
        private Label label1;
        private Button button1;
        private CheckBox res_CheckBox;
        private IContainer components = null;
        public resultsTableSettingsForm()
        {
            InitializeComponent();
            // The stored collection needs at least six entries, or the indexer throws.
            StringCollection resultsTableSettings = Properties.Settings.Default.resultsTableSettings;
            ctFAM_CheckBox.Checked = Convert.ToBoolean(resultsTableSettings[1]);
            ctHEX_CheckBox.Checked = Convert.ToBoolean(resultsTableSettings[2]);
            delta_CheckBox.Checked = Convert.ToBoolean(resultsTableSettings[3]);
            to_CheckBox.Checked = Convert.ToBoolean(resultsTableSettings[4]);
            res_CheckBox.Checked = Convert.ToBoolean(resultsTableSettings[5]);
            button1.DialogResult = DialogResult.OK;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            StringCollection resultsTableSettings = new StringCollection();
            // The placeholder at index 0 shifts the check-box values to indices 1 to 5, which is
            // where the constructor reads them.
            resultsTableSettings.Add("true"); // запая строка для первого столбца
            // bool.ToString yields "True" or "False", which Convert.ToBoolean parses back.
            resultsTableSettings.Add(ctFAM_CheckBox.Checked.ToString());
            resultsTableSettings.Add(ctHEX_CheckBox.Checked.ToString());
            resultsTableSettings.Add(delta_CheckBox.Checked.ToString());
            resultsTableSettings.Add(to_CheckBox.Checked.ToString());
            resultsTableSettings.Add(res_CheckBox.Checked.ToString());
            resultsTableSettings.Add("false"); // запая строка для конца
            Properties.Settings.Default.resultsTableSettings = resultsTableSettings;
            // Save persists the replaced collection, so the next dialog opens with these choices.
            Properties.Settings.Default.Save();
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never creates components, so it stays null here.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            ctFAM_CheckBox = new CheckBox();
            ctHEX_CheckBox = new CheckBox();
            delta_CheckBox = new CheckBox();
            to_CheckBox = new CheckBox();
            label1 = new Label();
            button1 = new Button();
            res_CheckBox = new CheckBox();
            SuspendLayout();
            // 
            // ctFAM_CheckBox
            // 
            ctFAM_CheckBox.AutoSize = true;
            ctFAM_CheckBox.Location = new Point(24, 67);
            ctFAM_CheckBox.Name = "ctFAM_CheckBox";
            ctFAM_CheckBox.Size = new Size(61, 17);
            ctFAM_CheckBox.TabIndex = 0;
            ctFAM_CheckBox.Text = "Ct FAM";
            ctFAM_CheckBox.UseVisualStyleBackColor = true;
            // 
            // ctHEX_CheckBox
            // 
            ctHEX_CheckBox.AutoSize = true;
            ctHEX_CheckBox.Location = new Point(24, 90);
            ctHEX_CheckBox.Name = "ctHEX_CheckBox";
            ctHEX_CheckBox.Size = new Size(61, 17);
            ctHEX_CheckBox.TabIndex = 3;
            ctHEX_CheckBox.Text = "Ct HEX";
            ctHEX_CheckBox.UseVisualStyleBackColor = true;
            // 
            // delta_CheckBox
            // 
            delta_CheckBox.AutoSize = true;
            delta_CheckBox.Location = new Point(24, 113);
            delta_CheckBox.Name = "delta_CheckBox";
            delta_CheckBox.Size = new Size(64, 17);
            delta_CheckBox.TabIndex = 4;
            delta_CheckBox.Text = "Дельта";
            delta_CheckBox.UseVisualStyleBackColor = true;
            // 
            // to_CheckBox
            // 
            to_CheckBox.AutoSize = true;
            to_CheckBox.Location = new Point(24, 138);
            to_CheckBox.Name = "to_CheckBox";
            to_CheckBox.Size = new Size(111, 17);
            to_CheckBox.TabIndex = 5;
            to_CheckBox.Text = "Точка отсечения";
            to_CheckBox.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(21, 21);
            label1.Name = "label1";
            label1.Size = new Size(103, 13);
            label1.TabIndex = 9;
            label1.Text = "Активные столбцы";
            // 
            // button1
            // 
            button1.BackColor = Color.Transparent;
            button1.BackgroundImage = Properties.Resources.button_done;
            button1.BackgroundImageLayout = ImageLayout.Stretch;
            button1.FlatAppearance.BorderSize = 0;
            button1.FlatStyle = FlatStyle.Flat;
            button1.Location = new Point(64, 223);
            button1.Name = "button1";
            button1.Size = new Size(107, 28);
            button1.TabIndex = 10;
            button1.UseVisualStyleBackColor = false;
            button1.Click += button1_Click;
            // 
            // res_CheckBox
            // 
            res_CheckBox.AutoSize = true;
            res_CheckBox.Location = new Point(24, 161);
            res_CheckBox.Name = "res_CheckBox";
            res_CheckBox.Size = new Size(78, 17);
            res_CheckBox.TabIndex = 11;
            res_CheckBox.Text = "Результат";
            res_CheckBox.UseVisualStyleBackColor = true;
            // 
            // resultsTableSettingsForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(244, 263);
            Controls.Add(res_CheckBox);
            Controls.Add(button1);
            Controls.Add(label1);
            Controls.Add(to_CheckBox);
            Controls.Add(delta_CheckBox);
            Controls.Add(ctHEX_CheckBox);
            Controls.Add(ctFAM_CheckBox);
            Name = "resultsTableSettingsForm";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Настройка таблицы";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
