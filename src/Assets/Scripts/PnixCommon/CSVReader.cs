/*
 * Splits CSV text into a grid indexed [column, row]. The grid is one larger than the widest row
 * and the line count, and cells with no field stay null.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace PnixCommon
{
	// CSV 텍스트를 grid[열, 행] 으로 나눈다. 마지막 줄 뒤의 빈 행까지 포함한 크기.
	public class CSVReader
	{
		public static string[,] SplitCsvGrid(string csvText)
		{
			string[] lines = csvText.Split('\n');

			int width = 0;
			for (int i = 0; i < lines.Length; i++) {
				string[] row = SplitCsvLine(lines[i]);
				width = System.Math.Max(width, row.Length);
			}

			string[,] outputGrid = new string[width + 1, lines.Length + 1];
			for (int y = 0; y < lines.Length; y++) {
				string[] row = SplitCsvLine(lines[y]);
				for (int x = 0; x < row.Length; x++) {
					// Quoted fields arrive without their outer quotes, and doubled quotes inside
					// them become single quotes here.
					outputGrid[x, y] = row[x].Replace("\"\"", "\"");
				}
			}
			return outputGrid;
		}

		static string[] SplitCsvLine(string line)
		{
			// Each match is one field: an empty field just before a comma, a quoted field, or a
			// plain run of characters; a trailing \r left by the \n split belongs to no field.
			return (from Match m in Regex.Matches(line,
				@"(((?<x>(?=[,\r\n]+))|""(?<x>([^""]|"""")+)""|(?<x>[^,\r\n]+)),?)",
				RegexOptions.ExplicitCapture)
				select m.Groups[1].Value).ToArray();
		}
	}
}
