using AthenaADPush.Models;

namespace AthenaADPush.Services;

/// <summary>One way of running a command line on a remote computer (WMI, WinRM).</summary>
public interface IRemoteExecutionManager
{
    Task<int> ExecuteAsync(
        string computerName, string commandLine, PushConfiguration config, CancellationToken ct);
}
