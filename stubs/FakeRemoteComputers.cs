// Stand-in for the remote Windows computers (admin share, WMI, WinRM) that these machines lack:
// it copies the MSI into a folder per computer and keeps the command lines it is handed.
using AthenaADPush.Models;
using AthenaADPush.Services;

namespace AthenaADPush.Stubs;

public class FakeRemoteComputers : IRemoteFileService
{
    private int _running;

    public string Root { get; } = Directory.CreateTempSubdirectory().FullName;
    public HashSet<string> WmiUnreachable { get; } = new();
    public HashSet<string> WaitsForCancel { get; } = new();
    public Dictionary<string, int> InstallCodes { get; } = new();
    public Dictionary<string, string> CommandLines { get; } = new();
    public int MostRunningAtOnce { get; private set; }
    public IRemoteExecutionManager Wmi => new Transport(this, "WMI");
    public IRemoteExecutionManager WinRm => new Transport(this, "WinRM");

    public Task<string> CopyToComputerAsync(string computerName, string localPath, CancellationToken ct)
    {
        string fileName = Path.GetFileName(localPath);
        File.Copy(localPath, Path.Combine(Directory.CreateDirectory(Path.Combine(Root, computerName)).FullName, fileName));
        return Task.FromResult($@"C:\Windows\Temp\{fileName}");
    }

    private async Task<int> InstallAsync(string computerName, string transport, string commandLine, CancellationToken ct)
    {
        if (transport == "WMI" && WmiUnreachable.Contains(computerName))
            throw new InvalidOperationException("The RPC server is unavailable.");
        lock (this)
        {
            CommandLines[computerName] = $"{transport} {commandLine}";
            MostRunningAtOnce = Math.Max(MostRunningAtOnce, ++_running);
        }
        try
        {
            await Task.Delay(WaitsForCancel.Contains(computerName) ? Timeout.Infinite : 20, ct);
            return InstallCodes.GetValueOrDefault(computerName);
        }
        finally
        {
            lock (this) _running--;
        }
    }

    private class Transport(FakeRemoteComputers computers, string name) : IRemoteExecutionManager
    {
        public Task<int> ExecuteAsync(string computerName, string commandLine, PushConfiguration config, CancellationToken ct)
            => computers.InstallAsync(computerName, name, commandLine, ct);
    }
}
