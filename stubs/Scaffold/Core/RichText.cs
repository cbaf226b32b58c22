// Stand-in for the rich-text markup that the studio framework's console and debug monitors write, and its rendering on a terminal (Scaffold), written from this project's callers.
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Scaffold
{
    /// <summary>
    /// Builds rich-text tags (colour, bold, size) and renders rich text for a terminal: as ANSI colours and bold
    /// on an interactive terminal, as plain text when the output is redirected.
    /// </summary>
    internal static class RichText
    {
        static readonly Regex s_Tag = new Regex(@"<(/?)(color|b|i|size)(=[^>]*)?>", RegexOptions.IgnoreCase);

        internal static string Colour(string text, string colour) => $"<color={colour}>{text}</color>";

        internal static string Bold(string text) => $"<b>{text}</b>";

        internal static string BeginSize(int percent) => $"<size={percent}%>";

        internal const string EndSize = "</size>";

        internal static string ToTerminal(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text ?? "";
            }

            if (System.Console.IsOutputRedirected)
            {
                return s_Tag.Replace(text, "");
            }

            // Colours and bold nest: each closing tag restores what the enclosing tags had set.
            var colours = new System.Collections.Generic.Stack<string>();
            var bold = 0;
            return s_Tag.Replace(text, match =>
            {
                var closing = match.Groups[1].Value == "/";
                var tag = match.Groups[2].Value.ToLowerInvariant();
                switch (tag)
                {
                    case "color":
                        if (closing)
                        {
                            if (colours.Count > 0)
                            {
                                colours.Pop();
                            }
                        }
                        else
                        {
                            colours.Push(AnsiColour(match.Groups[3].Value.TrimStart('=')));
                        }

                        break;
                    case "b":
                        bold = Math.Max(0, bold + (closing ? -1 : 1));
                        break;
                    default:
                        return "";
                }

                var state = new StringBuilder("\u001b[0");
                if (bold > 0)
                {
                    state.Append(";1");
                }

                if (colours.Count > 0)
                {
                    state.Append(';').Append(colours.Peek());
                }

                return state.Append('m').ToString();
            }) + "\u001b[0m";
        }

        static string AnsiColour(string name)
        {
            switch (name.Trim('"').ToLowerInvariant())
            {
                case "red": return "31";
                case "green": return "32";
                case "yellow": return "33";
                case "blue": return "34";
                case "grey":
                case "gray": return "90";
                default: return "37";
            }
        }
    }
}
