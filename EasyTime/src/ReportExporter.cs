using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace EasyTime
{
    /// <summary>
    /// Writes the rows of a report, as its grid shows them, to a CSV or an HTML file.
    /// </summary>
    class ReportExporter
    {
        /// <summary>
        /// Writes a header row of the column titles, then every row or only the selected ones, in
        /// the order shown. Pictures are left out.
        /// </summary>
        public static void Export(DataGridView grid, string fileName, FileExtensions fileType, ExportOptions options)
        {
            List<DataGridViewColumn> columns = new List<DataGridViewColumn>();
            foreach (DataGridViewColumn column in grid.Columns)
            {
                if (column.Visible && !(column is DataGridViewImageColumn))
                {
                    columns.Add(column);
                }
            }
            columns.Sort((a, b) => a.DisplayIndex.CompareTo(b.DisplayIndex));

            List<string[]> lines = new List<string[]>();
            lines.Add(columns.ConvertAll(column => column.HeaderText).ToArray());
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (!row.IsNewRow && (!options.ExportOnlySelectedRecords || row.Selected))
                {
                    lines.Add(columns.ConvertAll(column => Convert.ToString(row.Cells[column.Index].FormattedValue)).ToArray());
                }
            }

            using (StreamWriter writer = new StreamWriter(fileName, false, new UTF8Encoding(false)))
            {
                if (fileType == FileExtensions.Html)
                {
                    writer.WriteLine("<html><head><meta charset=\"utf-8\"></head><body><table border=\"1\">");
                    string cell = "th";
                    foreach (string[] values in lines)
                    {
                        writer.WriteLine("<tr><{0}>{1}</{0}></tr>", cell, string.Join("</" + cell + "><" + cell + ">", Array.ConvertAll(values, WebUtility.HtmlEncode)));
                        cell = "td";
                    }
                    writer.WriteLine("</table></body></html>");
                }
                else
                {
                    foreach (string[] values in lines)
                    {
                        writer.WriteLine(string.Join(",", Array.ConvertAll(values, QuoteCsv)));
                    }
                }
            }
        }

        /// <summary>
        /// Quotes a value that holds a comma, a quote or a line break, doubling its quotes.
        /// </summary>
        private static string QuoteCsv(string value)
        {
            if (value.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) < 0)
            {
                return value;
            }
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
