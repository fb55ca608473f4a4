// A running Player that takes commands a few at a time, so that a test can look at the screen before it goes on
// (as a player reads the name of what to tap).
using System;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public sealed class Session : IDisposable
{
    /// <summary>
    /// Run ends each step with the line end-of-step, and the game answers with this line. It marks
    /// where a step's output ends, so no real command may be named end-of-step.
    /// </summary>
    private const string Mark = "unknown command: end-of-step";
    private Process m_process;

    // A run on a profile of the faction that has won Day 1 and learnt the skills (Start.WonDay1).
    public Session(string faction, params string[] skills)
    {
        Begin(Start.WonDay1(faction, skills), Start.Server(faction));
    }

    private Session()
    {
    }

    // A run on the given data folder, against the given game server (null: Player starts its own).
    public static Session On(string dataFolder, string server)
    {
        Session session = new Session();
        session.Begin(dataFolder, server);
        return session;
    }

    private void Begin(string dataFolder, string server)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + System.IO.Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\"");
        start.RedirectStandardInput = true;
        start.RedirectStandardOutput = true;
        start.WorkingDirectory = AppContext.BaseDirectory;
        start.Environment["SOV_DATA"] = dataFolder;
        if (server != null)
            start.Environment["SOV_SERVER"] = server;
        else
            start.Environment.Remove("SOV_SERVER");
        m_process = Process.Start(start);
    }

    // The commands that build the building on the plot, from the plot's build menu.
    public static string Build(string plot, string building)
    {
        return "tap " + plot + "; click Button" + building + "; ";
    }

    // Runs the commands; returns what they printed.
    public string Run(string commands)
    {
        m_process.StandardInput.Write(commands.Replace("; ", "\n") + "\nend-of-step\n");
        // Input stays open between steps, so a Flush is needed; otherwise the commands may sit in
        // the buffer while ReadLine waits.
        m_process.StandardInput.Flush();
        StringBuilder text = new StringBuilder();
        string line;
        // The loop also stops at end of output. If the process exits, Run returns what was printed
        // instead of waiting.
        while ((line = m_process.StandardOutput.ReadLine()) != null && line != Mark)
            text.Append(line).Append('\n');
        return text.ToString();
    }

    // The name of the first object on the screen made from the prefab (its name and instance number, if any).
    public string Find(string prefab)
    {
        // Matches the prefab's "(Clone)" name, with an optional "-N" instance number, filling a
        // whole line of the show output.
        Match found = Regex.Match(Run("show"), "\\n *(" + Regex.Escape(prefab) + "\\(Clone\\)-?\\d*)\\n");
        Assert.True(found.Success, prefab + " not on the screen");
        return found.Groups[1].Value;
    }

    public void Dispose()
    {
        m_process.StandardInput.Write("quit\n");
        m_process.StandardInput.Close();
        // Output is drained before WaitForExit so that a full pipe cannot hold the process open.
        m_process.StandardOutput.ReadToEnd();
        m_process.WaitForExit();
        m_process.Dispose();
    }
}
