using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace EasyTime.Tests
{
    public class ExportTests
    {
        const string Caption = "notes, \"draft\"";
        readonly string fileName = Path.GetTempFileName();
        readonly DataGridView grid;

        public ExportTests()
        {
            string connectionString = TestDatabase.Create();
            TestDatabase.AddEntry(connectionString, "/usr/bin/xterm", "plain", DateTime.Today.AddHours(9), 60);
            TestDatabase.AddEntry(connectionString, "/usr/bin/xclock", Caption, DateTime.Today.AddHours(10), 120);
            grid = TestDatabase.EntriesGrid(connectionString);
        }

        [Fact]
        public void CsvHoldsTheTitlesAndEveryRowQuotedWhereNeeded()
        {
            ReportExporter.Export(grid, fileName, FileExtensions.Csv, new ExportOptions());

            string[] lines = File.ReadAllLines(fileName);
            Assert.Equal(3, lines.Length);
            Assert.Equal("id,image_name,window_caption,date_started,duration,tag", lines[0]);
            Assert.StartsWith("2,/usr/bin/xclock,\"notes, \"\"draft\"\"\",", lines[1]);
            Assert.EndsWith(",120,", lines[1]);
            Assert.StartsWith("1,/usr/bin/xterm,plain,", lines[2]);
        }

        [Fact]
        public void HtmlOfTheSelectedRowsHoldsOnlyThemEncoded()
        {
            grid.Rows[0].Selected = true;
            ExportOptions options = new ExportOptions();
            options.ExportOnlySelectedRecords = true;

            ReportExporter.Export(grid, fileName, FileExtensions.Html, options);

            string html = File.ReadAllText(fileName);
            Assert.Contains("<tr><th>id</th><th>image_name</th><th>window_caption</th>", html);
            Assert.Contains("<td>notes, &quot;draft&quot;</td>", html);
            Assert.DoesNotContain("plain", html);
        }
    }
}
