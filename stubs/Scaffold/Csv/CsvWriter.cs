// Stand-in for the studio framework's CSV text builder (Scaffold.Csv.CsvWriter), written from this project's callers.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Scaffold.Csv
{
    /// <summary>Builds CSV text row by row; a cell holding a comma, quote or line break is quoted.</summary>
    public class CsvWriter
    {
        readonly StringBuilder m_Text = new StringBuilder();

        public void AddRow(params string[] cells) => AddRow((IEnumerable<string>)cells);

        public void AddRow(IEnumerable<string> cells) => m_Text.Append(string.Join(",", cells.Select(Escape))).Append("\r\n");

        public override string ToString() => m_Text.ToString();

        static string Escape(string cell)
        {
            cell = cell ?? "";
            return cell.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + cell.Replace("\"", "\"\"") + "\"" : cell;
        }
    }
}
