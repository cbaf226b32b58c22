// Stand-in for the studio framework's parsed console command (Scaffold.Console.Command), written from this project's callers.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Scaffold.Console
{
    /// <summary>
    /// A typed console line split into the command id and its parameters. Words are separated by white space;
    /// a double-quoted part is one word. Parameter 0 is the first word after the id.
    /// </summary>
    public class Command
    {
        readonly string[] m_Parameters;

        Command(string id, string[] parameters)
        {
            Id = id;
            m_Parameters = parameters;
        }

        internal string Id { get; }

        public int NumParameters => m_Parameters.Length;

        /// <summary>The parameter at the index, or null when there is none.</summary>
        public string GetParameter(int index) => index >= 0 && index < m_Parameters.Length ? m_Parameters[index] : null;

        public bool TryGetStringParameter(int index, out string value)
        {
            value = GetParameter(index);
            return value != null;
        }

        public bool TryGetIntParameter(int index, out int value)
        {
            value = 0;
            var text = GetParameter(index);
            return text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>Parses a typed line; null when it holds no word.</summary>
        internal static Command Parse(string line)
        {
            var words = Split(line ?? "");
            if (words.Count == 0)
            {
                return null;
            }

            return new Command(words[0], words.GetRange(1, words.Count - 1).ToArray());
        }

        static List<string> Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            var inWord = false;
            var inQuotes = false;

            foreach (var c in line)
            {
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                    inWord = true;
                }
                else if (char.IsWhiteSpace(c) && !inQuotes)
                {
                    if (inWord)
                    {
                        words.Add(word.ToString());
                        word.Clear();
                        inWord = false;
                    }
                }
                else
                {
                    word.Append(c);
                    inWord = true;
                }
            }

            if (inWord)
            {
                words.Add(word.ToString());
            }

            return words;
        }
    }
}
