using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Runs the host (example/) as a user would: its own data folder, commands on standard input, and
/// what it prints read back. Each run is a fresh process, as each start of the game is. Disposing removes the folder.
/// </summary>
public sealed class HostRun : IDisposable
{
    static readonly string HostDll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory,
        "..", "..", "..", "..", "example", "bin", "Debug", "net10.0", "example.dll"));

    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public HostRun()
    {
        Directory.CreateDirectory(DataDir);
    }

    public void Dispose()
    {
        Directory.Delete(DataDir, true);
    }

    public string SavePath => Path.Combine(DataDir, "Save", "PlayerDataFile.txt");

    public string Save => File.ReadAllText(SavePath);

    /// <summary>A returning player's save, as an earlier session would have left it, written before the start.</summary>
    public HostRun WithSave(string json)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(SavePath));
        File.WriteAllText(SavePath, json);
        return this;
    }

    /// <summary>Starts the game, sends the commands, and returns everything it printed.</summary>
    public string Run(params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", "\"" + HostDll + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        start.Environment["GAME_DATA_DIR"] = DataDir;
        using (Process host = Process.Start(start))
        {
            var output = host.StandardOutput.ReadToEndAsync();
            foreach (string command in commands)
            {
                host.StandardInput.WriteLine(command);
            }
            host.StandardInput.Close();
            if (!host.WaitForExit(180000))
            {
                host.Kill();
                throw new TimeoutException("the host did not end");
            }
            return output.Result;
        }
    }
}
