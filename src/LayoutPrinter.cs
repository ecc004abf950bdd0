using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace SolvoVel
{
    class LayoutPrinter
    {
        private Dictionary<string, string> plateLayout;

        /// <summary>
        /// Shows the plate in a print preview, from whose print button it goes to the printer.
        /// </summary>
        public void printLayout(Dictionary<string, string> plateLayout)
        {
            this.plateLayout = plateLayout;
            PrintDocument printDocument = new PrintDocument();
            printDocument.DocumentName = "Раскладка планшета";
            printDocument.DefaultPageSettings.Landscape = true;
            printDocument.PrintPage += printDocument_PrintPage;
            PrintPreviewDialog printPreviewDialog = new PrintPreviewDialog();
            printPreviewDialog.Document = printDocument;
            printPreviewDialog.ShowDialog();
        }

        private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Таблица: заголовок столбцов 1-12, строки A-H, в ячейке - имя образца лунки.
            string rows = "ABCDEFGH";
            Rectangle bounds = e.MarginBounds;
            float cellWidth = bounds.Width / 12.5F;
            float cellHeight = bounds.Height / 9F;
            using (Font font = new Font("Arial", 8))
            {
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                for (int row = 0; row < 9; row++)
                {
                    for (int col = 0; col < 13; col++)
                    {
                        float x = bounds.Left + (col == 0 ? 0 : cellWidth / 2 + (col - 1) * cellWidth);
                        RectangleF cell = new RectangleF(x, bounds.Top + row * cellHeight, col == 0 ? cellWidth / 2 : cellWidth, cellHeight);
                        string text = "";
                        if (row == 0 && col > 0)
                            text = Convert.ToString(col);
                        else if (row > 0 && col == 0)
                            text = rows.Substring(row - 1, 1);
                        else if (row > 0 && plateLayout.ContainsKey(rows[row - 1] + col.ToString("00")))
                            text = plateLayout[rows[row - 1] + col.ToString("00")];
                        e.Graphics.DrawRectangle(Pens.Black, cell.X, cell.Y, cell.Width, cell.Height);
                        e.Graphics.DrawString(text, font, Brushes.Black, cell, format);
                    }
                }
            }
        }
    }
}
