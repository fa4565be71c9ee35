/*
 * Builds CSV text in memory one row at a time and writes it out as UTF-8. StartWrite must run
 * first, because it creates the buffer the other methods use. AppendLine, or AppendText followed
 * by NextLine, adds rows, and EndWrite returns the text or saves it to a file.
 */
namespace CxLanguage
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    public class Export_CSV
    {
        private StringBuilder m_builder;
        private int m_lineCount;
        private int m_indexInLine;
        private char m_separator = ',';

        public Export_CSV(char Separator = ',')
        {
            this.m_separator = Separator;
        }

        public void EndWrite(string filePath)
        {
            File.WriteAllText(filePath, this.m_builder.ToString(), Encoding.UTF8);
        }

        public string EndWrite()
        {
            return this.m_builder.ToString();
        }

        public void AppendLine(List<string> list)
        {
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                this.AppendText(list[i]);
            }
            this.NextLine();
        }

        public void AppendText(string text)
        {
            // Puts the separator before every field except the first in a line. A null or empty
            // field adds nothing, which leaves an empty cell between separators.
            if (this.m_indexInLine++ != 0)
            {
                this.m_builder.Append(this.m_separator);
            }
            if (!string.IsNullOrEmpty(text))
            {
                // Fields holding the separator, a line feed or a quote are wrapped in quotes with
                // inner quotes doubled, so a"b becomes "a""b".
                if (text.IndexOfAny((this.m_separator + "\n\"").ToCharArray()) >= 0)
                {
                    text = text.Replace("\"", "\"\"");
                    this.m_builder.AppendFormat("\"{0}\"", text);
                }
                else
                {
                    this.m_builder.Append(text);
                }
            }
        }

        public void NextLine()
        {
            this.m_builder.Append('\n');
            this.m_indexInLine = 0;
            this.m_lineCount++;
        }

        public void StartWrite()
        {
            this.m_builder = new StringBuilder();
            this.m_lineCount = 0;
            this.m_indexInLine = 0;
        }
    }
}
