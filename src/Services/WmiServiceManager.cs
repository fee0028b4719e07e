using System.Management;
using AthenaADPush.Models;

namespace AthenaADPush.Services;

public class WmiServiceManager : IRemoteExecutionManager
{
    public Task<int> ExecuteAsync(
        string computerName, string commandLine, PushConfiguration config, CancellationToken ct)
    {
        // System.Management is synchronous, so the calls run on the thread pool.
        return Task.Run(() =>
        {
            // With no username set, WMI connects as the current user.
            var options = new ConnectionOptions();
            if (config.Username.Length > 0)
            {
                options.Username = config.Domain.Length > 0
                    ? $@"{config.Domain}\{config.Username}"
                    : config.Username;
                options.Password = config.Password;
            }

            var scope = new ManagementScope($@"\\{computerName}\root\cimv2", options);
            scope.Connect();

            // Create's parameters: CommandLine, CurrentDirectory, ProcessStartupInformation, out ProcessId.
            using var processClass = new ManagementClass(scope, new ManagementPath("Win32_Process"), null);
            return Convert.ToInt32(processClass.InvokeMethod("Create", new object?[] { commandLine, null, null, null }));
        }, ct);
    }
}
