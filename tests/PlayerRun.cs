using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game's start (Player) with typed commands, as a player would, and returns what it prints.
public static class PlayerRun
{
    /// <summary>
    /// Walks up from the build output until a folder holds Player/Player.csproj, so the tests must
    /// run from inside the source tree; above the root, GetDirectoryName returns null and
    /// Path.Combine throws.
    /// </summary>
    public static string Root
    {
        get
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Player", "Player.csproj")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }

    public static string NewDataFolder()
    {
        // A new GUID name for each call keeps runs from sharing saved profiles or preferences.
        string dir = Path.Combine(Path.GetTempPath(), "sov-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // A run with its own game server (Player starts one), or against the given server.
    public static string Run(string commands, string dataFolder = null, string server = null)
    {
        string player = Path.Combine(AppContext.BaseDirectory, "Player.dll");
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + player + "\"");
        start.RedirectStandardInput = true;
        start.RedirectStandardOutput = true;
        start.WorkingDirectory = AppContext.BaseDirectory;
        string data = dataFolder ?? NewDataFolder();
        start.Environment["SOV_DATA"] = data;
        // Removing SOV_SERVER matters because the child inherits this process's environment, and
        // some tests set it here; without a server, Player starts its own.
        if (server != null)
            start.Environment["SOV_SERVER"] = server;
        else
            start.Environment.Remove("SOV_SERVER");
        using (Process process = Process.Start(start))
        {
            // Each "; " becomes a line, so a command may not contain "; ". The quit ends the game,
            // and closing input ends it even if quit is never read.
            process.StandardInput.Write(commands.Replace("; ", "\n") + "\nquit\n");
            process.StandardInput.Close();
            // Output is read to the end before WaitForExit, because waiting first can block once
            // the output pipe fills.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            // Only a folder this call made is deleted; a caller's folder is kept for the next run.
            if (dataFolder == null)
                Directory.Delete(data, true);
            return output;
        }
    }

    // The length of the player's drag from the unit, as the game measures it.
    public static float Drag(string output)
    {
        float longest = 0f;
        // Invariant culture parses the '.' decimals whatever the machine's locale. The largest
        // logged value wins, and output without any such line gives 0.
        foreach (Match m in Regex.Matches(output, "UpdateAbilitiesCursor distSq:([\\d.]+)"))
            longest = Math.Max(longest, float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture));
        return longest;
    }

    // The part of the output after the last command that starts with the given text.
    public static string After(string output, string command)
    {
        // The last match is taken, so a command typed twice gives the output from its final run.
        int at = output.LastIndexOf("> " + command, StringComparison.Ordinal);
        Assert.True(at >= 0, "command not run: " + command);
        return output.Substring(at);
    }

    // The part of the output from the command that starts with the text to the next command.
    public static string Section(string output, string from)
    {
        int at = output.IndexOf("> " + from, StringComparison.Ordinal);
        Assert.True(at >= 0, "command not run: " + from);
        // Searching from at + 2 skips the prompt found at `at`. The length keeps the newline
        // before the next prompt: at 10 and next 50 give 41 characters.
        int next = output.IndexOf("\n> ", at + 2, StringComparison.Ordinal);
        return next < 0 ? output.Substring(at) : output.Substring(at, next - at + 1);
    }
}
