// STAND-IN for 12d Model, a CAD host that cannot run here.
// 12d Model keeps its models in a project; this stand-in keeps them as 12d ASCII (*.12da) files in
// the 12d project folder. Each file is a model (named by its `model { name "..." }` block, else by
// the file name) and its `string super { ... }` blocks are the model's strings: name, closed flag
// and the vertices of `data_2d` (x y) or `data_3d` (x y z). Other blocks are skipped.
// It reads the form VPath writes in SteeringPathBase Export12dascii.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace GARDANIA.Interop12D
{
    /// <summary>
    /// A 12d string as the 12d link hands it to VPath: where it lives (model, UIDs, view), its
    /// type, the direction it was picked in and its vertices in the order they are stored.
    /// </summary>
    public class String12d
    {
        /// <summary>Name of the model that holds the string.</summary>
        public string Model { get; set; } = "";

        /// <summary>String name.</summary>
        public string Name { get; set; } = "";

        /// <summary>UID of the model.</summary>
        public string ModelUID { get; set; } = "";

        /// <summary>UID of the string within its model.</summary>
        public string StringUID { get; set; } = "";

        /// <summary>12d string type ("super").</summary>
        public string Type { get; set; } = "super";

        /// <summary>1 when picked in the string's direction, -1 when picked against it.</summary>
        public int PickDirection { get; set; } = 1;

        /// <summary>The view the string was picked in.</summary>
        public string ViewName { get; set; } = "";

        /// <summary>True for a closed string.</summary>
        public bool Closed { get; set; }

        /// <summary>Vertices in stored order.</summary>
        public List<CGpoint2D> Points { get; set; } = new List<CGpoint2D>();
    }

    /// <summary>
    /// A 12d model read from a .12da file.
    /// </summary>
    internal class Model12d
    {
        /// <summary>Model name.</summary>
        public string Name { get; set; } = "";

        /// <summary>The model's super strings in file order.</summary>
        public List<String12d> Strings { get; } = new List<String12d>();

        /// <summary>
        /// Reads the models of one .12da file. A file without a model block is one model named
        /// after the file; strings after a model block belong to that model.
        /// </summary>
        public static List<Model12d> Read(string fileSpec)
        {
            List<Model12d> models = new List<Model12d>();
            Model12d current = null;
            List<string> tokens = Tokenise(File.ReadAllText(fileSpec));
            int i = 0;
            while (i < tokens.Count)
            {
                string token = tokens[i];
                if (token == "model" && i + 1 < tokens.Count && tokens[i + 1] == "{")
                {
                    int end = BlockEnd(tokens, i + 1);
                    current = new Model12d { Name = ValueOf(tokens, i + 2, end, "name") ?? Path.GetFileNameWithoutExtension(fileSpec) };
                    models.Add(current);
                    i = end + 1;
                }
                else if (token == "string" && i + 2 < tokens.Count && tokens[i + 2] == "{")
                {
                    int end = BlockEnd(tokens, i + 2);
                    if (tokens[i + 1] == "super")
                    {
                        if (current == null)
                        {
                            current = new Model12d { Name = Path.GetFileNameWithoutExtension(fileSpec) };
                            models.Add(current);
                        }
                        String12d s = ReadSuperString(tokens, i + 3, end);
                        s.Model = current.Name;
                        s.ModelUID = Uid(current.Name);
                        s.StringUID = (current.Strings.Count + 1).ToString(CultureInfo.InvariantCulture);
                        current.Strings.Add(s);
                    }
                    i = end + 1;
                }
                else if (i + 1 < tokens.Count && tokens[i + 1] == "{")
                {
                    i = BlockEnd(tokens, i + 1) + 1;
                }
                else
                {
                    i++;
                }
            }
            return models;
        }

        /// <summary>A stable model UID made from the model name (FNV-1a of the upper-case name).</summary>
        private static string Uid(string modelName)
        {
            uint hash = 2166136261;
            foreach (char c in modelName.ToUpperInvariant())
            {
                hash ^= c;
                hash *= 16777619;
            }
            return (hash % 1000000).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The model name a .12da file (as VPath writes it) declares, or null.</summary>
        public static string ModelNameOf(string fileSpec)
        {
            List<string> tokens = Tokenise(File.ReadAllText(fileSpec));
            for (int i = 0; i + 1 < tokens.Count; i++)
            {
                if (tokens[i] == "model" && tokens[i + 1] == "{")
                    return ValueOf(tokens, i + 2, BlockEnd(tokens, i + 1), "name");
            }
            return null;
        }

        private static String12d ReadSuperString(List<string> tokens, int start, int end)
        {
            String12d s = new String12d();
            int i = start;
            while (i < end)
            {
                string token = tokens[i];
                if ((token == "data_2d" || token == "data_3d") && tokens[i + 1] == "{")
                {
                    int blockEnd = BlockEnd(tokens, i + 1);
                    int dims = token == "data_2d" ? 2 : 3;
                    List<double> values = new List<double>();
                    for (int k = i + 2; k < blockEnd; k++)
                    {
                        double v;
                        if (double.TryParse(tokens[k], NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                            values.Add(v);
                    }
                    for (int k = 0; k + dims - 1 < values.Count; k += dims)
                        s.Points.Add(new CGpoint2D(values[k], values[k + 1]));
                    i = blockEnd + 1;
                }
                else if (i + 1 < end && tokens[i + 1] == "{")
                {
                    i = BlockEnd(tokens, i + 1) + 1;
                }
                else
                {
                    if (token == "name" && i + 1 < end) s.Name = tokens[++i];
                    else if (token == "closed" && i + 1 < end) s.Closed = tokens[++i] == "1";
                    else if (token == "colour" && i + 1 < end) i++;
                    i++;
                }
            }
            return s;
        }

        private static string ValueOf(List<string> tokens, int start, int end, string key)
        {
            for (int i = start; i + 1 < end; i++)
                if (tokens[i] == key) return tokens[i + 1];
            return null;
        }

        /// <summary>Index of the "}" that closes the "{" at open.</summary>
        private static int BlockEnd(List<string> tokens, int open)
        {
            int depth = 0;
            for (int i = open; i < tokens.Count; i++)
            {
                if (tokens[i] == "{") depth++;
                else if (tokens[i] == "}" && --depth == 0) return i;
            }
            return tokens.Count - 1;
        }

        /// <summary>Words, quoted texts (quotes removed) and braces; "//" comments are dropped.</summary>
        private static List<string> Tokenise(string text)
        {
            List<string> tokens = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '/' && i + 1 < text.Length && text[i + 1] == '/')
                {
                    while (i < text.Length && text[i] != '\n') i++;
                }
                else if (c == '{' || c == '}')
                {
                    tokens.Add(c.ToString());
                    i++;
                }
                else if (c == '"')
                {
                    int close = text.IndexOf('"', i + 1);
                    if (close < 0) close = text.Length;
                    tokens.Add(text.Substring(i + 1, close - i - 1));
                    i = close + 1;
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    while (i < text.Length && !char.IsWhiteSpace(text[i]) && text[i] != '{' && text[i] != '}' && text[i] != '"')
                        sb.Append(text[i++]);
                    tokens.Add(sb.ToString());
                }
            }
            return tokens;
        }
    }
}
