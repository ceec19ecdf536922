using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace GARDANIA.GenioIO
{
    /// <summary>One point of a GENIO string (its level is not kept).</summary>
    public class GenioPoint
    {
        public double X { get; set; }
        public double Y { get; set; }

        public GenioPoint(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>A string read from a GENIO file: its label and its points in file order.</summary>
    public class GenioString
    {
        public string Label { get; set; }
        public List<GenioPoint> Points { get; private set; }

        public GenioString(string label)
        {
            Label = label;
            Points = new List<GenioPoint>();
        }
    }

    /// <summary>
    /// Reads the strings (label and points) of a GENIO text file. A major option starts with a
    /// line beginning GENIO and ends with a 999 line; FINISH ends the file. Lines starting with
    /// "***", or with three spaces and holding no numbers, are comments. 001FORMAT(...) gives the
    /// Fortran field widths of the coordinate records and 003 ORDR the number and order of the
    /// coordinates per point. Each string opens with an 080 record (label after the first comma,
    /// or in columns 4-7), then coordinate records follow, several points per line allowed; a
    /// point with x = 0 and y = 0 closes the string.
    /// </summary>
    public class GenioReader
    {
        private static readonly Regex FormatItem = new Regex(@"^(\d*)([A-Z])(\d+)(?:\.\d+)?$", RegexOptions.IgnoreCase);

        private List<int> fieldWidths;      // negative width = columns to skip (nX)
        private int coordinatesPerPoint = 3;
        private int[] coordinateOrder = { 1, 2, 3 };
        private GenioString current;

        /// <summary>The strings read, in file order; strings without points are left out.</summary>
        public List<GenioString> Strings { get; private set; }

        public GenioReader()
        {
            Strings = new List<GenioString>();
        }

        /// <summary>Reads the strings of a GENIO file.</summary>
        public static List<GenioString> ReadFile(string fileSpec)
        {
            GenioReader reader = new GenioReader();
            reader.Read(File.ReadLines(fileSpec));
            return reader.Strings;
        }

        /// <summary>True when the first line that is not blank or a comment begins with GENIO.</summary>
        public static bool IsGenioFile(string fileSpec)
        {
            foreach (string line in File.ReadLines(fileSpec))
            {
                if (line.Trim().Length == 0 || line.StartsWith("***") || line.StartsWith("   ")) continue;
                return line.TrimStart().StartsWith("GENIO", StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }

        /// <summary>Reads GENIO lines, adding the strings found to Strings.</summary>
        public void Read(IEnumerable<string> lines)
        {
            bool inOption = false;
            foreach (string rawLine in lines)
            {
                string line = rawLine.TrimEnd('\r', '\n');
                string trimmed = line.Trim();
                if (trimmed.Length == 0 || line.StartsWith("***")) continue;
                string upper = trimmed.ToUpperInvariant();

                if (upper.StartsWith("FINISH"))
                {
                    CloseString();
                    break;
                }
                if (upper.StartsWith("GENIO"))
                {
                    CloseString();
                    inOption = true;
                    continue;
                }
                if (trimmed == "999" || upper.StartsWith("999 ") || upper.StartsWith("999,"))
                {
                    CloseString();
                    inOption = false;
                    continue;
                }
                if (!inOption) continue;

                if (IsOptionRecord(trimmed))
                {
                    if (upper.StartsWith("001") && upper.Contains("FORMAT")) ReadFormat(upper);
                    else if (upper.StartsWith("003") && upper.Contains("ORDR")) ReadOrder(upper);
                    else if (upper.StartsWith("080")) OpenString(trimmed);
                    continue;
                }

                List<double> values = ReadValues(line);
                if (values == null) continue;                   // a comment
                if (current != null) AddPoints(values);
            }
            CloseString();
        }

        /// <summary>An option record starts with three digits and then a letter or a comma (e.g. "080,", "001FORMAT").</summary>
        private static bool IsOptionRecord(string trimmed)
        {
            return trimmed.Length > 3 && char.IsDigit(trimmed[0]) && char.IsDigit(trimmed[1]) && char.IsDigit(trimmed[2])
                && (char.IsLetter(trimmed[3]) || trimmed[3] == ',');
        }

        private void ReadFormat(string upper)
        {
            int open = upper.IndexOf('(');
            int close = upper.LastIndexOf(')');
            if (open < 0 || close <= open) return;
            List<int> widths = new List<int>();
            foreach (string item in upper.Substring(open + 1, close - open - 1).Split(','))
            {
                Match m = FormatItem.Match(item.Trim());
                if (!m.Success) continue;
                int repeat = m.Groups[1].Value.Length > 0 ? int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 1;
                int width = int.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture);
                // nX skips n columns: kept as a negative width.
                if (m.Groups[2].Value == "X")
                {
                    widths.Add(-width * repeat);
                    continue;
                }
                for (int i = 0; i < repeat; i++) widths.Add(width);
            }
            fieldWidths = widths.Any(w => w > 0) ? widths : null;
        }

        /// <summary>"003ORDR n,a,b,c" or "003,ORDR,4=n,a,b,c": n coordinates per point, in the order a, b, c (1 = x, 2 = y, 3 = z).</summary>
        private void ReadOrder(string upper)
        {
            string rest = upper.Substring(upper.IndexOf("ORDR", StringComparison.Ordinal) + 4);
            if (rest.Contains("=")) rest = rest.Substring(rest.IndexOf('=') + 1);
            List<int> numbers = new List<int>();
            foreach (string token in rest.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int n;
                if (int.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) numbers.Add(n);
            }
            if (numbers.Count == 0 || numbers[0] < 2) return;
            coordinatesPerPoint = numbers[0];
            coordinateOrder = new int[coordinatesPerPoint];
            for (int i = 0; i < coordinatesPerPoint; i++)
                coordinateOrder[i] = i + 1 < numbers.Count ? numbers[i + 1] : i + 1;
        }

        private void OpenString(string trimmed)
        {
            CloseString();
            string label;
            if (trimmed[3] == ',')
                label = trimmed.Split(',')[1].Trim();
            else
                label = trimmed.Substring(3, Math.Min(4, trimmed.Length - 3)).Trim();
            current = new GenioString(label);
        }

        private void CloseString()
        {
            if (current != null && current.Points.Count > 0) Strings.Add(current);
            current = null;
        }

        /// <summary>
        /// The numbers of a coordinate record: by the declared field widths when they all read,
        /// else split by whitespace or commas. Null when the line holds something else.
        /// </summary>
        private List<double> ReadValues(string line)
        {
            if (fieldWidths != null)
            {
                List<double> byWidth = new List<double>();
                int column = 0;
                bool ok = true;
                foreach (int width in fieldWidths)
                {
                    if (column >= line.Length) break;
                    if (width < 0)
                    {
                        column -= width;
                        continue;
                    }
                    string field = line.Substring(column, Math.Min(width, line.Length - column)).Trim();
                    column += width;
                    if (field.Length == 0) continue;
                    double v;
                    if (!TryParseNumber(field, out v))
                    {
                        ok = false;
                        break;
                    }
                    byWidth.Add(v);
                }
                if (ok && byWidth.Count > 0 && column >= line.TrimEnd().Length) return byWidth;
            }
            List<double> values = new List<double>();
            foreach (string token in line.Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                double v;
                if (!TryParseNumber(token, out v)) return null;
                values.Add(v);
            }
            return values.Count > 0 ? values : null;
        }

        /// <summary>A Fortran number: D as well as E marks the exponent.</summary>
        private static bool TryParseNumber(string text, out double value)
        {
            return double.TryParse(text.Replace('D', 'E').Replace('d', 'e'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private void AddPoints(List<double> values)
        {
            for (int start = 0; start + coordinatesPerPoint <= values.Count; start += coordinatesPerPoint)
            {
                double[] xyz = new double[3];
                for (int k = 0; k < coordinatesPerPoint; k++)
                {
                    int which = coordinateOrder[k];
                    if (which >= 1 && which <= 3) xyz[which - 1] = values[start + k];
                }
                if (xyz[0] == 0.0 && xyz[1] == 0.0)
                {
                    CloseString();
                    return;
                }
                current.Points.Add(new GenioPoint(xyz[0], xyz[1]));
            }
        }
    }
}
