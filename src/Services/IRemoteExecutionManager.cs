using AthenaADPush.Models;

namespace AthenaADPush.Services;

/// <summary>One way of running a command line on a remote computer (WMI, WinRM).</summary>
public interface IRemoteExecutionManager
{
    /// <summary>Returns the command's code; throws when the computer can't be reached this way.</summary>
    Task<int> ExecuteAsync(
        string computerName, string commandLine, PushConfiguration config, CancellationToken ct);
}
