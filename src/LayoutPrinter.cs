using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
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
            printDocument.PrintPage += printDocument_PrintPage;
            PrintPreviewDialog printPreviewDialog = new PrintPreviewDialog();
            printPreviewDialog.Document = printDocument;
            // Под Mono кнопка печати панели предпросмотра (ToolBar, первая кнопка) сама не печатает,
            // а документ после предпросмотра остается с контроллером предпросмотра.
            foreach (ToolBar toolBar in printPreviewDialog.Controls.OfType<ToolBar>())
                toolBar.ButtonClick += (sender, e) =>
                {
                    if (e.Button != toolBar.Buttons[0])
                        return;
                    printDocument.PrintController = new StandardPrintController();
                    printDocument.Print();
                };
            printPreviewDialog.ShowDialog();
        }

        private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Страница рисуется в картинку втрое крупнее: так ее одинаково выводят и предпросмотр,
            // и принтер под Mono, который текст на принтере ставит в других единицах, чем линии.
            Rectangle bounds = e.MarginBounds;
            using (Bitmap page = new Bitmap(bounds.Width * 3, bounds.Height * 3))
            using (Graphics graphics = Graphics.FromImage(page))
            {
                graphics.Clear(Color.White);
                graphics.ScaleTransform(3, 3);
                drawLayout(graphics, bounds.Width - 1, bounds.Height - 1);
                e.Graphics.DrawImage(page, bounds);
            }
        }

        private void drawLayout(Graphics graphics, float width, float height)
        {
            // Таблица: заголовок столбцов 1-12, строки A-H, в ячейке - имя образца лунки.
            string rows = "ABCDEFGH";
            float cellWidth = width / 12.5F;
            float cellHeight = height / 9F;
            using (Font font = new Font("Arial", 8))
            {
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                for (int row = 0; row < 9; row++)
                {
                    for (int col = 0; col < 13; col++)
                    {
                        float x = col == 0 ? 0 : cellWidth / 2 + (col - 1) * cellWidth;
                        RectangleF cell = new RectangleF(x, row * cellHeight, col == 0 ? cellWidth / 2 : cellWidth, cellHeight);
                        string text = "";
                        if (row == 0 && col > 0)
                            text = Convert.ToString(col);
                        else if (row > 0 && col == 0)
                            text = rows.Substring(row - 1, 1);
                        else if (row > 0 && plateLayout.ContainsKey(rows[row - 1] + col.ToString("00")))
                            text = plateLayout[rows[row - 1] + col.ToString("00")];
                        graphics.DrawRectangle(Pens.Black, cell.X, cell.Y, cell.Width, cell.Height);
                        graphics.DrawString(text, font, Brushes.Black, cell, format);
                    }
                }
            }
        }
    }
}
