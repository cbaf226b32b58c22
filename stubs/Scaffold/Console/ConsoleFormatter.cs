// Stand-in for the studio framework's console text formatter (IConsoleManager.Formatter), written from this project's callers.
namespace Scaffold.Console
{
    /// <summary>Marks up console text with the engine's rich-text tags; the console renders them for its output.</summary>
    public class ConsoleFormatter
    {
        public string Green(string text) => RichText.Colour(text, "green");

        public string Red(string text) => RichText.Colour(text, "red");

        public string Success(string text) => Green(text);

        public string Error(string text) => RichText.Colour(RichText.Bold(text), "red");
    }
}
