// Stand-in for the phone: the commands a person types (or a script pipes) on standard input.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Threading;

namespace SydaRel.Infopoint.Phone
{
    public sealed partial class StandInPhone
    {
        /// <summary>
        /// The commands, for the help text and the README.
        /// </summary>
        public const string CommandHelp =
            "tap N | tap TEXT         tap element N (or the one showing TEXT)\n" +
            "type N TEXT              type TEXT into entry/editor N (replaces its text)\n" +
            "enter N                  press return in entry/editor/search N\n" +
            "pick N OPTION            choose OPTION (text or number) in picker N\n" +
            "toggle N                 turn switch/check box N over\n" +
            "date N YYYY-MM-DD        set date picker N\n" +
            "time N HH:MM             set time picker N\n" +
            "tab NAME                 open the tab NAME\n" +
            "back                     the hardware back button\n" +
            "answer TEXT              answer the alert/action sheet (a button) or prompt (the text)\n" +
            "scan TEXT                hold a barcode reading TEXT to the camera (\\n starts a new line)\n" +
            "post TEXT                the app's own web page on the screen posts TEXT back to the app\n" +
            "sleep | resume           the phone goes to sleep / wakes up\n" +
            "link URL                 open an app link\n" +
            "wait [TEXT]              wait until the screen settles (or shows TEXT, up to 30 s)\n" +
            "screen                   print the screen again (it is printed by itself whenever it changes)\n" +
            "help                     this text\n" +
            "quit                     stop";

        /// <summary>
        /// Runs one typed command against the last screen printed and returns what it did. Throws on a wrong command.
        /// </summary>
        public string Execute(string commandLine)
        {
            var line = (commandLine ?? "").Trim();
            var space = line.IndexOf(' ');
            var command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "":
                case "screen":
                    return "";
                case "tap":
                    return int.TryParse(rest, out var tapNumber) ? Tap(tapNumber) : Tap(Required(rest, "tap N"));
                case "type":
                    var (typeNumber, text) = NumberAndText(rest, "type N TEXT", true);
                    return Type(typeNumber, text);
                case "enter":
                    return Enter(NumberAndText(rest, "enter N", true).Number);
                case "pick":
                    var (pickNumber, option) = NumberAndText(rest, "pick N OPTION", false);
                    return Pick(pickNumber, option);
                case "toggle":
                    return Toggle(NumberAndText(rest, "toggle N", true).Number);
                case "date":
                    var (dateNumber, dateText) = NumberAndText(rest, "date N YYYY-MM-DD", false);
                    return SetDate(dateNumber, DateTime.ParseExact(dateText, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                case "time":
                    var (timeNumber, timeText) = NumberAndText(rest, "time N HH:MM", false);
                    return SetTime(timeNumber, TimeSpan.ParseExact(timeText, @"h\:mm", CultureInfo.InvariantCulture));
                case "tab":
                    return Tab(Required(rest, "tab NAME"));
                case "back":
                    return Back();
                case "answer":
                    return Answer(rest);
                case "scan":
                    // A real scanner reads the line breaks inside the barcode. Here the two typed
                    // characters backslash and n stand in for each line break.
                    return Scan(Required(rest, "scan TEXT").Replace("\\n", "\n"));
                case "post":
                    return Post(rest);
                case "sleep":
                    return Sleep();
                case "resume":
                    return Resume();
                case "link":
                    return Link(Required(rest, "link URL"));
                case "wait":
                    if (rest.Length > 0)
                    {
                        WaitForText(rest, TimeSpan.FromSeconds(30));
                        return "the screen shows " + rest;
                    }
                    Settle(TimeSpan.FromMilliseconds(500), TimeSpan.FromSeconds(30));
                    return "settled";
                case "help":
                    return CommandHelp;
                default:
                    throw new ArgumentException("Unknown command \"" + command + "\". Type help for the commands.");
            }
        }

        /// <summary>
        /// The interactive loop: prints the screen, reads commands (standard input unless given) until quit or the end
        /// of the input, prints the screen after each, and again whenever it changes by itself (a reply arriving).
        /// </summary>
        public void RunConsole(TextReader input = null)
        {
            input = input ?? Console.In;
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                try
                {
                    string typed;
                    while ((typed = input.ReadLine()) != null)
                    {
                        lines.Add(typed);
                    }
                }
                catch (IOException)
                {
                    // The input closed.
                }
                lines.CompleteAdding();
            }) { IsBackground = true, Name = "phone keyboard" };
            reader.Start();
            Settle();
            Print("(the stand-in phone: type help for the commands)");
            var printed = PrintScreen();
            while (!QuitRequested)
            {
                if (!lines.TryTake(out var line, 200))
                {
                    if (lines.IsCompleted)
                    {
                        break;
                    }
                    if (Loop.WaitForIdle(TimeSpan.Zero))
                    {
                        var screen = ReadScreen();
                        if (screen.Text != printed)
                        {
                            printed = PrintScreen(screen);
                        }
                    }
                    continue;
                }
                if (line.Trim().StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                Print("> " + line.Trim());
                if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
                try
                {
                    var result = Execute(line);
                    if (result.Length > 0)
                    {
                        Print(result);
                    }
                }
                catch (Exception exception) when (exception is ArgumentException || exception is InvalidOperationException || exception is TimeoutException || exception is FormatException || exception is OverflowException)
                {
                    Print("?? " + exception.Message);
                }
                catch (Exception exception)
                {
                    ReportCrash(exception);
                }
                Settle();
                var after = ReadScreen();
                if (after.Text != printed || line.Trim().Equals("screen", StringComparison.OrdinalIgnoreCase))
                {
                    printed = PrintScreen(after);
                }
            }
        }

        /// <summary>
        /// Prints the screen as it is now; its numbers are the ones the next commands use.
        /// </summary>
        public string PrintScreen(Screen screen = null)
        {
            screen = screen ?? ReadScreen();
            lastScreen = screen;
            Print(screen.Text.TrimEnd());
            return screen.Text;
        }

        private static string Required(string value, string usage)
        {
            if (value.Length == 0)
            {
                throw new ArgumentException("Usage: " + usage);
            }
            return value;
        }

        private static (int Number, string Text) NumberAndText(string rest, string usage, bool textMayBeEmpty)
        {
            var space = rest.IndexOf(' ');
            var numberText = space < 0 ? rest : rest.Substring(0, space);
            var text = space < 0 ? "" : rest.Substring(space + 1);
            if (!int.TryParse(numberText, out var number) || !textMayBeEmpty && text.Trim().Length == 0)
            {
                throw new ArgumentException("Usage: " + usage);
            }
            return (number, text);
        }
    }
}
