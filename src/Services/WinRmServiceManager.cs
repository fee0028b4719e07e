using System.Diagnostics;
using AthenaADPush.Models;

namespace AthenaADPush.Services;

public class WinRmServiceManager : IRemoteExecutionManager
{
    public async Task<int> ExecuteAsync(
        string computerName, string commandLine, PushConfiguration config, CancellationToken ct)
    {
        // winrs runs the rest of its own command line on the remote shell and exits with its code.
        string credentials = config.Username.Length > 0
            ? $" -u:{(config.Domain.Length > 0 ? $@"{config.Domain}\{config.Username}" : config.Username)} -p:\"{config.Password}\""
            : string.Empty;
        var startInfo = new ProcessStartInfo("winrs", $"-r:{computerName}{credentials} {commandLine}") { CreateNoWindow = true };
        using Process process = Process.Start(startInfo)!;
        await process.WaitForExitAsync(ct);
        return process.ExitCode;
    }
}
