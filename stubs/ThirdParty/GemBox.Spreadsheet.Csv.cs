// Stand-in for GemBox.Spreadsheet's CSV support (CsvType, CsvSaveOptions, CsvLoadOptions, reading and writing):
// real CSV with the separator and culture the caller gives.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace GemBox.Spreadsheet
{
    /// <summary>The field separator of a CSV file; new CsvType() is CommaDelimited.</summary>
    public enum CsvType
    {
        CommaDelimited,
        SemicolonDelimited
    }

    public sealed class CsvSaveOptions
    {
        public CsvSaveOptions(CsvType type)
        {
            Separator = type == CsvType.SemicolonDelimited ? ';' : ',';
        }

        /// <summary>Formats numbers and dates in the file. Unset, the invariant culture is used.</summary>
        public IFormatProvider FormatProvider { get; set; }

        internal char Separator { get; private set; }
    }

    public sealed class CsvLoadOptions
    {
        public CsvLoadOptions(CsvType type)
        {
            Separator = type == CsvType.SemicolonDelimited ? ';' : ',';
        }

        internal char Separator { get; private set; }
    }

    /// <summary>Reads and writes CSV for ExcelFile.</summary>
    internal static class CsvFormat
    {
        /// <summary>
        /// Rows from 0 to the last row with a value; each row's fields from column 0 to its last
        /// value. Lines end with CRLF; the file is UTF-8 with a byte order mark (so Excel reads
        /// accents). A field is quoted when it holds the separator, a quote or a line break.
        /// </summary>
        internal static void Save(ExcelWorksheet sheet, string path, CsvSaveOptions options)
        {
            IFormatProvider provider = options.FormatProvider ?? CultureInfo.InvariantCulture;
            var text = new StringBuilder();
            int nextRow = 0;
            foreach (int row in sheet.Cells.Rows())
            {
                var cells = sheet.Cells.Row(row);
                int lastColumn = -1;
                foreach (var pair in cells)
                    if (pair.Value.Value != null) lastColumn = pair.Key;
                if (lastColumn < 0) continue;

                for (; nextRow < row; nextRow++) text.Append("\r\n");
                for (int column = 0; column <= lastColumn; column++)
                {
                    if (column > 0) text.Append(options.Separator);
                    ExcelCell cell;
                    if (cells.TryGetValue(column, out cell))
                        text.Append(Quote(Format(cell.Value, provider), options.Separator));
                }
                text.Append("\r\n");
                nextRow = row + 1;
            }
            File.WriteAllText(path, text.ToString(), new UTF8Encoding(true));
        }

        private static string Format(object value, IFormatProvider provider)
        {
            if (value == null) return "";
            var formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(null, provider) : value.ToString();
        }

        private static string Quote(string field, char separator)
        {
            if (field.IndexOf(separator) < 0 && field.IndexOf('"') < 0 && field.IndexOf('\r') < 0 && field.IndexOf('\n') < 0)
                return field;
            return "\"" + field.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// One worksheet, every non-empty field a text cell at its row and column. With no separator
        /// given, it is the one of ';' and ',' that appears outside quotes; if both or neither do, it
        /// is ';' when the current culture's list separator is ';' and ',' otherwise (as the export
        /// code chooses).
        /// </summary>
        internal static ExcelFile Load(string path, char? given)
        {
            string text = File.ReadAllText(path);
            char separator = given ?? DetectSeparator(text);

            var file = new ExcelFile();
            var sheet = file.Worksheets.Add(Path.GetFileNameWithoutExtension(path));
            var field = new StringBuilder();
            int row = 0, column = 0;
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == separator) { Put(sheet, row, column++, field); }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    Put(sheet, row++, column, field);
                    column = 0;
                }
                else field.Append(c);
            }
            Put(sheet, row, column, field);
            return file;
        }

        private static void Put(ExcelWorksheet sheet, int row, int column, StringBuilder field)
        {
            if (field.Length > 0) sheet.Cells[row, column].Value = field.ToString();
            field.Clear();
        }

        private static char DetectSeparator(string text)
        {
            bool quoted = false, semicolon = false, comma = false;
            foreach (char c in text)
            {
                if (c == '"') quoted = !quoted;
                else if (!quoted && c == ';') semicolon = true;
                else if (!quoted && c == ',') comma = true;
            }
            if (semicolon != comma) return semicolon ? ';' : ',';
            return CultureInfo.CurrentCulture.TextInfo.ListSeparator == ";" ? ';' : ',';
        }
    }
}
