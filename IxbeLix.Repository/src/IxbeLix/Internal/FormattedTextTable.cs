/*
 * Collects named cell values row by row and renders them as a box-drawn, fixed-width text table.
 * Cells are added to the current row, either directly or by reflecting over an object's properties
 * and fields or a dictionary entry, and each value becomes a string when it is added. ToString
 * replays every row into a fresh TextTableBuilder. The builder creates columns in the order their
 * names first appear, widens each column to fit its longest text, and applies any alignments set
 * earlier. It then writes the title, the header, the rows and the borders, with an optional
 * leading row-number column.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace IxbeLix.Internal
{
	using System;
	using System.Collections;
	using System.Text;
    using System.Reflection;
    using System.Collections.Generic;
    using System.Linq;

    [System.Reflection.Obfuscation]
    internal class FormattedTextTable
    {
        /// <summary>
        /// Public and non-public instance members are read, so compiler-generated backing fields of
        /// auto-properties can appear as columns beside their properties.
        /// </summary>
        private static BindingFlags _flags =
            BindingFlags.Instance |
            BindingFlags.Public |
            BindingFlags.NonPublic |
            BindingFlags.GetField |
            BindingFlags.GetProperty;

        /// <summary>
        /// Printed above the header, and a title longer than the columns widens the double-line
        /// borders to fit it.
        /// </summary>
        public string Title;
        public bool ShowRowNumbers = true;

        /// <summary>
        /// Keeps cells in insertion order. Each value is formatted with "{0}" when added, so a null
        /// value is stored as an empty string.
        /// </summary>
        private class Row
        {
            public List<Tuple<string,string>> Values = new List<Tuple<string, string>>();
            public void Add(string name, object value)
            {
                Values.Add(new Tuple<string, string>(name, string.Format("{0}",value)));
            }
        }
        private List<Row> _rows = new List<Row>();
        /// <summary>
        /// The row that AddCell writes to; stays null until AddRow runs or the first AddCell
        /// creates a row.
        /// </summary>
        private Row _currentRow = null;

        public FormattedTextTable()
        {
        }

        public FormattedTextTable(string title)
        {
            Title = title;
        }

        public void AddRow()
        {
            _currentRow = new FormattedTextTable.Row();
            _rows.Add(_currentRow);
        }

        /// <summary>
        /// Adds one row per item, using the optional columnNames as a filter. An empty list renders
        /// only the borders and header lines.
        /// </summary>
        public static string GetAutoTable(IEnumerable list, params string[] columnNames)
        {
            FormattedTextTable fmt = new FormattedTextTable();

            foreach (object o in list)
            {
                fmt.AddRowFromObject(o, columnNames);
            }

            return fmt.ToString();
        }
        /// <summary>
        /// Produces one row per entry, with a Key column and a Value column.
        /// </summary>
        public static string GetAutoTable(IDictionary dictionary)
        {
            FormattedTextTable fmt = new FormattedTextTable();

            foreach (DictionaryEntry o in dictionary)
            {
                fmt.AddRowFromDictionaryEntry(o);
            }

            return fmt.ToString();
        }
        public void AddCell(string name, object value)
        {

            // Creates a first row on demand, so callers may add cells without calling AddRow
            // first.
            if (_currentRow == null) this.AddRow();
            _currentRow.Add(name, value);
        }
        public void AddCell(string name, string format, params object[] outputValues)
        {

            if (_currentRow == null) this.AddRow();
            // With no arguments, the format text is stored as it is and its braces are not parsed.
            // For example, AddCell("Note", "{x}") stores "{x}", and a null format stores an empty
            // string.
            if (format == null || outputValues == null || outputValues.Length == 0)
            {
                _currentRow.Add(name, string.Format("{0}", format));
            }
            else
            {
                _currentRow.Add(name, string.Format(format, outputValues));
            }
        }
        /// <summary>
        /// Every row gets a RowType cell holding the type's short name. The cell is empty for a
        /// null object. An empty columnNames list keeps all members, and otherwise names must match
        /// exactly, since List.Contains is case-sensitive.
        /// </summary>
        public void AddRowFromObject(object obj, params string[] columnNames)
        {
            var names = new List<string>(columnNames);
            this.AddRow();
            if (obj == null)
            {
                this.AddCell("RowType", null);
            }
            else
            {

                Type t = obj.GetType();
                this.AddCell("RowType", t.Name);
                foreach (PropertyInfo info in t.GetProperties(_flags))
                {
                    if (names.Count == 0 || names.Contains(info.Name))
                    {
                        // Indexers need arguments to be read, so they are skipped instead of being
                        // given a column.
                        if (info.GetIndexParameters().Length == 0)
                        {
                            this.AddCell(info.Name, ReadProp(info, obj));
                        }
                    }

                }
                foreach (FieldInfo info in t.GetFields(_flags))
                {
                    if (names.Count == 0 || names.Contains(info.Name))
                    {
                        this.AddCell(info.Name, ReadField(info, obj));
                    }
                }

            }
        }
        /// <summary>
        /// Same as the filtered overload above, but every readable member becomes a cell.
        /// </summary>
        public void AddRowFromObject(object obj)
        {
            this.AddRow();
            if (obj == null)
            {
                this.AddCell("RowType", null);
            }
            else
            {

                Type t = obj.GetType();
                this.AddCell("RowType", t.Name);
                foreach (PropertyInfo info in t.GetProperties(_flags))
                {

                    if (info.GetIndexParameters().Length == 0)
                    {
                        this.AddCell(info.Name, ReadProp(info, obj));
                    }


                }
                foreach (FieldInfo info in t.GetFields(_flags))
                {

                    this.AddCell(info.Name, ReadField(info, obj));

                }

            }
        }

        /// <summary>
        /// A failing read becomes the text "#Err" plus the message, so one bad member does not stop
        /// the whole table.
        /// </summary>
        private static string ReadField(FieldInfo info, object targetObject)
        {
            string value = "";
            try
            {
                value = String.Format("{0}", info.GetValue(targetObject));
            }
            catch (Exception ex)
            {
                value = "#Err" + ex.Message;
            }
            return value;
        }
        private static string ReadProp(PropertyInfo info, object targetObject)
        {
            string value = "";
            try
            {
                // Reflection wraps an exception thrown inside a getter, so the captured message is
                // the wrapper's and not the getter's own.
                value = String.Format("{0}", info.GetValue(targetObject, null));
            }
            catch (Exception ex)
            {
                value = "#Err" + ex.Message;
            }
            return value;
        }
        public void AddRowFromDictionaryEntry(DictionaryEntry entry)
        {
            this.AddRow();
            this.AddCell("Key", entry.Key);
            this.AddCell("Value", entry.Value);
        }
        /// <summary>
        /// Allow the columns to be right aligned.
        /// </summary>
        public enum ColumnAlign
        {
            Left,
            Right,
            Center
        }
        /// <summary>
        /// Alignments are keyed by column name and applied only when rendering. Naming a column
        /// that no row uses still creates it, as a header over empty cells.
        /// </summary>
        Dictionary<string, ColumnAlign> _columnAlign = new Dictionary<string, ColumnAlign>();
        public void SetColumnAlign(string name, ColumnAlign align)
        {
            _columnAlign[name] = align;
        }

        /// <summary>
        /// Rebuilds the whole layout on each call, so cells added later appear in the next output.
        /// </summary>
        public override string ToString()
        {
            TextTableBuilder builder = new TextTableBuilder();
            builder.ShowRowNumbers = ShowRowNumbers;
            foreach (Row row in _rows)
            {
                builder.AddRowFromTextDumpLine(row);
            }
            foreach (KeyValuePair<string, ColumnAlign> colAlign in _columnAlign)
            {
                builder.SetColAlign(colAlign.Key, colAlign.Value);
            }
            builder.Title = Title;
            return builder.ToFixedWidthTable();
        }

        private class TextTableBuilder
        {
            public string Title;
            /// <summary>
            /// Column objects are held twice: the list fixes the output order, and the hashtable
            /// finds a column by name.
            /// </summary>
            private ArrayList _textTableRows = new ArrayList();
            private ArrayList _textTableColList = new ArrayList();
            private Hashtable _textTableColTable = new Hashtable();
            public bool ShowRowNumbers = true;
            /// <summary>
            /// Every line ends with CRLF, whatever the platform.
            /// </summary>
            private static string crlf = "\r\n";
            private class TextOutputRow
            {
                /// <summary>
                /// Zero-based, so the first data row is printed as 0.
                /// </summary>
                public int RowIndex;
                private Hashtable _cells = new Hashtable();
                /// <summary>
                /// Widens the column before storing the text. If a row repeats a name, the later
                /// value replaces the earlier one, but both have already counted toward the width.
                /// </summary>
                public void SetValue(TextOutputColumn column, string value)
                {
                    column.CheckWidth(value);
                    _cells[column.Name] = value;
                }
                public string GetStringValue(TextOutputColumn column)
                {
                    var o = _cells[column.Name];
                    if (o == null)
                    {
                        return "";
                    }
                    else
                    {
                        try
                        {
                            return String.Format("{0}", o);
                        }
                        catch (Exception ex)
                        {
                            return String.Format("#Err:" + ex.Message);
                        }
                    }
                }
            }
            private class TextOutputColumn
            {
                public int MaxWidth;
                public string Name;
                public ColumnAlign Align;
                public TextOutputColumn(string name)
                {
                    this.Name = name;
                    // The width starts at the header length, so a column is never narrower than
                    // its name.
                    this.MaxWidth = name.Length;
                }
                public void CheckWidth(string text)
                {
                    if (text == null) return;
                    this.MaxWidth = Math.Max(text.Length, this.MaxWidth);
                }
                public string ToFixedWidth(string text)
                {
                    if (text == null)
                    {
                        // Returns blanks of the full width, so the border characters stay aligned.
                        return "".PadLeft(MaxWidth);
                    }
                    switch (Align)
                    {
                        case ColumnAlign.Left:
                            return text.PadRight(MaxWidth);
                        case ColumnAlign.Right:
                            return text.PadLeft(MaxWidth);
                        // Covers Center and any other value. The odd leftover space goes on the
                        // right. For example, "abc" in width 6 gives padL = 1, then PadRight(5)
                        // gives "abc  ", and PadLeft(6) gives " abc  ".
                        default:
                            int padL = (this.MaxWidth - text.Length) / 2;
                            return text.PadRight(MaxWidth - padL).PadLeft(MaxWidth);
                    }
                }
            }
            /// <summary>
            /// Writes, in order: the top double border, the optional title, the top rule, the
            /// header, the header rule, one line per row, the bottom rule and the bottom double
            /// border. Every line except the double borders is indented two spaces.
            /// </summary>
            internal string ToFixedWidthTable()
            {
                StringBuilder ret = new StringBuilder();
                this.AppendDoubleThickSepLine(ret, "╔═", '═', "═╗");
                if (Title != null)
                {
                    ret.Append("  ").Append(Title).Append(crlf);
                }
                ret.Append("  ");
                this.AppendColHeadLine(ret, '─', '┌', '┬', '┐');
                ret.Append("  ");
                this.AppendColHeads(ret, '│');
                ret.Append("  ");
                this.AppendColHeadLine(ret, '─', '├', '┼', '┤');
                foreach (TextOutputRow row in _textTableRows)
                {
                    ret.Append("  ");
                    this.AppendRowText(ret, row, '│');
                }
                ret.Append("  ");
                this.AppendColHeadLine(ret, '─', '└', '┴', '┘');
                this.AppendDoubleThickSepLine(ret, "╚═", '═', "═╝");
                return ret.ToString();
            }
            private void AppendRowText(StringBuilder ret, TextOutputRow row, char lineChar)
            {
                ret.Append(lineChar);
                if (this.ShowRowNumbers)
                {
                    // Row numbers are right-aligned within RowNumberWidth.
                    ret.Append(row.RowIndex.ToString().PadLeft(this.RowNumberWidth));
                    ret.Append(lineChar);
                }
                foreach (TextOutputColumn col in _textTableColList)
                {
                    ret.Append(col.ToFixedWidth(row.GetStringValue(col)));
                    ret.Append(lineChar);
                }
                ret.Append(crlf);
            }
            private void AppendColHeads(StringBuilder ret, char lineChar)
            {
                ret.Append(lineChar);
                if (this.ShowRowNumbers)
                {
                    ret.Append("#".PadLeft(this.RowNumberWidth));
                    ret.Append(lineChar);
                }
                foreach (TextOutputColumn col in _textTableColList)
                {
                    ret.Append(col.ToFixedWidth(col.Name));
                    ret.Append(lineChar);
                }
                ret.Append(crlf);
            }
            private void AppendDoubleThickSepLine(StringBuilder ret, string leftChars, char lineChar, string rightChars)
            {
                int w = this.TotalWidth;
                if (this.Title != null)
                {
                    w = Math.Max(w, this.Title.Length);
                }
                ret.Append(leftChars);
                ret.Append(new string(lineChar, w));
                ret.Append(rightChars);
                ret.Append(crlf);
            }
            private bool IsLastColumn(TextOutputColumn col)
            {
                // Uses a linear search, so each rule line costs quadratic time in the number of
                // columns. The last column is closed with the right corner character instead of a
                // junction.
                return _textTableColList.IndexOf(col) == _textTableColList.Count - 1;
            }
            private void AppendColHeadLine(StringBuilder ret, char horizontalChar, char leftLineChar, char midLineChar, char rightLineChar)
            {
                ret.Append(leftLineChar);
                if (this.ShowRowNumbers)
                {
                    ret.Append(new string(horizontalChar, this.RowNumberWidth));
                    ret.Append(midLineChar);
                }
                foreach (TextOutputColumn col in _textTableColList)
                {
                    ret.Append(new string(horizontalChar, col.MaxWidth));
                    if (IsLastColumn(col))
                    {
                        ret.Append(rightLineChar);
                    }
                    else
                    {
                        ret.Append(midLineChar);
                    }
                }
                ret.Append(crlf);
            }
            private int RowNumberWidth
            {
                get
                {
                    if (this.ShowRowNumbers)
                    {
                        // Uses the digit count of the row total plus two. For example, 120 rows
                        // give 3 + 2 = 5, which fits the largest index, 119, plus padding.
                        return this._textTableRows.Count.ToString().Length + 2;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            private int TotalWidth
            {
                get
                {
                    // Counts each column's width plus one border character. The double-line
                    // borders use this value unless the title is longer.
                    int ret = this.RowNumberWidth;
                    foreach (TextOutputColumn col in this._textTableColList)
                    {
                        ret += col.MaxWidth + 1;
                    }
                    return ret;
                }
            }
            private TextOutputColumn GetColumn(string name)
            {
                // Creates and registers a column the first time its name is seen. This first-seen
                // order decides the left-to-right column order.
                TextOutputColumn col = (TextOutputColumn)_textTableColTable[name];
                if (col == null)
                {
                    col = new TextOutputColumn(name);
                    _textTableColTable[name] = col;
                    _textTableColList.Add(col);
                }
                return col;
            }
            internal void AddRowFromTextDumpLine(Row line)
            {
                TextOutputRow row = new TextOutputRow();
                // Assigns the index before the row is added, giving 0, 1, 2 and so on in insertion
                // order.
                row.RowIndex = _textTableRows.Count;
                _textTableRows.Add(row);
                foreach (Tuple<string,string> pair in line.Values)
                {
                    row.SetValue(GetColumn(pair.Item1), pair.Item2);
                }
            }
            internal void SetColAlign(string p, ColumnAlign columnAlign)
            {
                this.GetColumn(p).Align = columnAlign;
            }
        }
    }
}
