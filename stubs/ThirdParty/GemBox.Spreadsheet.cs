// Stand-in for GemBox.Spreadsheet (not served by any registry here): only the members the export
// code calls. A workbook holds worksheets of cells; it is saved to and loaded from CSV only (see
// GemBox.Spreadsheet.Csv.cs). Column widths, styles and colours are kept but have no effect on CSV.
// SpreadsheetInfo.SetLicense accepts its key and unlocks nothing: this stand-in has no limits.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GemBox.Spreadsheet
{
    /// <summary>Library-wide settings.</summary>
    public static class SpreadsheetInfo
    {
        /// <summary>Accepts any key and does nothing: there is nothing to unlock.</summary>
        public static void SetLicense(string serialKey)
        {
        }
    }

    /// <summary>A workbook: a list of worksheets.</summary>
    public sealed class ExcelFile
    {
        public ExcelFile()
        {
            Worksheets = new ExcelWorksheetCollection();
        }

        public ExcelWorksheetCollection Worksheets { get; private set; }

        /// <summary>Loads a CSV file into a workbook with one worksheet; every value loads as text.</summary>
        public static ExcelFile Load(string path)
        {
            return CsvFormat.Load(path, null);
        }

        /// <summary>Loads a CSV file with the separator of <paramref name="options"/>.</summary>
        public static ExcelFile Load(string path, CsvLoadOptions options)
        {
            return CsvFormat.Load(path, options.Separator);
        }

        /// <summary>Writes the first worksheet to <paramref name="path"/> as CSV.</summary>
        public void Save(string path, CsvSaveOptions options)
        {
            if (options == null) throw new ArgumentNullException("options");
            if (Worksheets.Count == 0) throw new InvalidOperationException("The workbook has no worksheet to save.");
            CsvFormat.Save(Worksheets[0], path, options);
        }
    }

    public sealed class ExcelWorksheetCollection
    {
        private readonly List<ExcelWorksheet> sheets = new List<ExcelWorksheet>();

        public ExcelWorksheet this[int index]
        {
            get { return sheets[index]; }
        }

        internal int Count
        {
            get { return sheets.Count; }
        }

        /// <summary>Adds an empty worksheet at the end and returns it.</summary>
        public ExcelWorksheet Add(string name)
        {
            var sheet = new ExcelWorksheet();
            sheets.Add(sheet);
            return sheet;
        }
    }

    public sealed class ExcelWorksheet
    {
        internal ExcelWorksheet()
        {
            Cells = new CellCollection();
            Columns = new ExcelColumnCollection();
        }

        /// <summary>Cells by zero-based row and column.</summary>
        public CellCollection Cells { get; private set; }

        public ExcelColumnCollection Columns { get; private set; }

        /// <summary>Kept only; CSV has no column widths.</summary>
        public int DefaultColumnWidth { get; set; }

        /// <summary>
        /// The rows in use, or null when none. With <paramref name="ignoreCellsWithoutValue"/>
        /// true only cells holding a value count; otherwise cells that only have a style count too.
        /// </summary>
        public CellRange GetUsedCellRange(bool ignoreCellsWithoutValue)
        {
            var usedRows = Cells.Rows()
                .Where(r => Cells.Row(r).Values.Any(c => c.Value != null || (!ignoreCellsWithoutValue && c.HasStyle)))
                .ToList();
            if (usedRows.Count == 0) return null;
            return new CellRange(usedRows.First(), usedRows.Last());
        }
    }

    public sealed class CellCollection
    {
        private readonly SortedDictionary<int, SortedDictionary<int, ExcelCell>> rows =
            new SortedDictionary<int, SortedDictionary<int, ExcelCell>>();

        /// <summary>The cell at a zero-based row and column, created empty on first use.</summary>
        public ExcelCell this[int row, int column]
        {
            get
            {
                if (row < 0) throw new ArgumentOutOfRangeException("row");
                if (column < 0) throw new ArgumentOutOfRangeException("column");
                SortedDictionary<int, ExcelCell> cells;
                if (!rows.TryGetValue(row, out cells))
                {
                    cells = new SortedDictionary<int, ExcelCell>();
                    rows.Add(row, cells);
                }
                ExcelCell cell;
                if (!cells.TryGetValue(column, out cell))
                {
                    cell = new ExcelCell();
                    cells.Add(column, cell);
                }
                return cell;
            }
        }

        /// <summary>Indexes of the rows that have cells, ascending.</summary>
        internal IEnumerable<int> Rows()
        {
            return rows.Keys;
        }

        /// <summary>The cells of one row by column index, ascending.</summary>
        internal SortedDictionary<int, ExcelCell> Row(int row)
        {
            return rows[row];
        }
    }

    /// <summary>Something that holds a value (here only a single cell).</summary>
    public abstract class AbstractRange
    {
        public abstract object Value { get; set; }
    }

    public sealed class ExcelCell : AbstractRange
    {
        private CellStyle style;

        internal ExcelCell()
        {
        }

        /// <summary>Any object; written to CSV through the save options' FormatProvider.</summary>
        public override object Value { get; set; }

        /// <summary>Kept only; CSV has no styles.</summary>
        public CellStyle Style
        {
            get { return style ?? (style = new CellStyle()); }
        }

        internal bool HasStyle
        {
            get { return style != null; }
        }
    }

    /// <summary>A block of rows, as returned by GetUsedCellRange.</summary>
    public sealed class CellRange
    {
        internal CellRange(int firstRowIndex, int lastRowIndex)
        {
            FirstRowIndex = firstRowIndex;
            LastRowIndex = lastRowIndex;
        }

        public int FirstRowIndex { get; private set; }

        public int LastRowIndex { get; private set; }
    }

    public sealed class ExcelColumnCollection
    {
        private readonly Dictionary<int, ExcelColumn> columns = new Dictionary<int, ExcelColumn>();

        public ExcelColumn this[int index]
        {
            get
            {
                if (index < 0) throw new ArgumentOutOfRangeException("index");
                ExcelColumn column;
                if (!columns.TryGetValue(index, out column))
                {
                    column = new ExcelColumn();
                    columns.Add(index, column);
                }
                return column;
            }
        }
    }

    public sealed class ExcelColumn
    {
        internal ExcelColumn()
        {
        }

        /// <summary>Kept only; CSV has no column widths.</summary>
        public int Width { get; set; }
    }

    public sealed class CellStyle
    {
        internal CellStyle()
        {
            Font = new ExcelFont();
        }

        public ExcelFont Font { get; private set; }
    }

    public sealed class ExcelFont
    {
        internal ExcelFont()
        {
        }

        public SpreadsheetColor Color { get; set; }
    }

    /// <summary>A colour given by a <see cref="ColorName"/> number.</summary>
    public struct SpreadsheetColor
    {
        private readonly ColorName name;

        private SpreadsheetColor(ColorName name)
        {
            this.name = name;
        }

        public static SpreadsheetColor FromName(ColorName name)
        {
            return new SpreadsheetColor(name);
        }

        public override string ToString()
        {
            return name.ToString();
        }
    }

    /// <summary>Colour numbers; the callers cast them from integers, so no names are listed.</summary>
    public enum ColorName
    {
    }
}
