// Stand-in for the studio framework's console help-text builder (Scaffold.Console.UsageFormatter), written from this project's callers.
namespace Scaffold.Console
{
    public static class UsageFormatter
    {
        /// <summary>One usage line: the command with its arguments, then what it does.</summary>
        public static string Line(string commandId, string args, string description)
        {
            var call = string.IsNullOrEmpty(args) ? commandId : $"{commandId} {args}";
            return $"  {call} - {description}";
        }

        /// <summary>The usage text made of the given lines.</summary>
        public static string Usage(params string[] lines) => "Usage:\n" + string.Join("\n", lines);
    }
}
