using System;
using System.Globalization;

// Starts the plugin in a stand-in game session and reads one input line at a time: a plain line
// is typed into chat, a line that starts with ':' drives the host (see README.md).
bool client = Array.IndexOf(args, "--client") >= 0;
bool solo = Array.IndexOf(args, "--solo") >= 0;
GameSession.LoadPlugin();
GameSession session = new GameSession(client, solo);
session.Frame();

string line;
while ((line = Console.ReadLine()) != null && line.Trim() != ":quit")
{
    string[] parts = line.Trim().Split(' ', 2);
    string rest = parts.Length > 1 ? parts[1] : string.Empty;
    string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // A host command with a missing or unreadable argument is reported, not left to end the run.
    try
    {
        switch (line.StartsWith(":") ? parts[0] : null)
        {
            case null: session.Say(line); break;
            case ":click":
                if (words.Length == 2 && float.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                    && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y)) session.Click(x, y);
                else if (!session.Click(rest)) Console.WriteLine("No label \"" + rest + "\" on screen");
                break;
            case ":drag": session.Drag(Number(words[0]), Number(words[1]), Number(words[2]), Number(words[3])); break;
            case ":scroll": session.Scroll(Number(words[0]), Number(words[1]), Number(words[2])); break;
            case ":type": session.Type(rest); break;
            case ":back": session.Back(int.Parse(rest)); break;
            case ":screen": Console.WriteLine(session.Screen()); break;
            case ":players": Console.WriteLine(session.Players()); break;
            case ":hit": session.Hit(int.Parse(rest)); break;
            case ":join": session.Join(words[0], words[1]); session.Frame(); break;
            case ":wait": session.Wait(Number(rest)); break;
            default: Console.WriteLine("Unknown command " + parts[0]); break;
        }
    }
    catch (Exception e) when (e is FormatException || e is OverflowException || e is IndexOutOfRangeException)
    {
        Console.WriteLine("Bad arguments for " + parts[0] + " (see README.md)");
    }
    foreach (string chat in session.NewChat()) Console.WriteLine(chat);
}
session.Quit();

static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
