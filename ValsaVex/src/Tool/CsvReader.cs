using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ValsaVex.Tool
{
    /// <summary>
    /// Reads a comma separated file one record at a time. Fields may be quoted with double quotes;
    /// inside quotes a doubled quote stands for one quote, and commas and line breaks are part of
    /// the field. A record ends at CR LF, LF or CR outside quotes. A blank line is a record with one
    /// empty field; a line break at the very end of the file does not start another record.
    /// RowIndex is the 1-based number of the record last returned, so the header row is 1.
    /// </summary>
    public class CsvReader : IDisposable
    {
        private const char Separator = ',';
        private const char Quote = '"';

        private TextReader reader;

        public CsvReader(string filePath)
        {
            // Shared for delete and write so the caller may remove the file while it is still
            // open (the billing helpers delete it inside the using block).
            var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            reader = new StreamReader(stream, Encoding.UTF8, true);
        }

        /// <summary>
        /// Number of the record last read; 0 before the first one.
        /// </summary>
        public long RowIndex { get; private set; }

        /// <summary>
        /// The remaining records of the file, each as its array of field values.
        /// </summary>
        public IEnumerable<string[]> RowEnumerator
        {
            get
            {
                string[] row;
                while ((row = ReadRow()) != null)
                {
                    RowIndex++;
                    yield return row;
                }
            }
        }

        private string[] ReadRow()
        {
            if (reader == null)
                throw new ObjectDisposedException(GetType().Name);

            int c = reader.Read();
            if (c == -1)
                return null;

            var fields = new List<string>();
            var field = new StringBuilder();
            bool inQuotes = false;
            bool fieldStarted = false;

            while (true)
            {
                if (c == -1)
                {
                    fields.Add(field.ToString());
                    return fields.ToArray();
                }

                char ch = (char)c;
                if (inQuotes)
                {
                    if (ch == Quote)
                    {
                        if (reader.Peek() == Quote)
                        {
                            reader.Read();
                            field.Append(Quote);
                        }
                        else
                        {
                            inQuotes = false;
                        }
                    }
                    else
                    {
                        field.Append(ch);
                    }
                }
                else if (ch == Quote && !fieldStarted)
                {
                    inQuotes = true;
                    fieldStarted = true;
                }
                else if (ch == Separator)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                    fieldStarted = false;
                }
                else if (ch == '\r' || ch == '\n')
                {
                    if (ch == '\r' && reader.Peek() == '\n')
                        reader.Read();
                    fields.Add(field.ToString());
                    return fields.ToArray();
                }
                else
                {
                    field.Append(ch);
                    fieldStarted = true;
                }

                c = reader.Read();
            }
        }

        public void Dispose()
        {
            if (reader != null)
            {
                reader.Dispose();
                reader = null;
            }
        }
    }
}
