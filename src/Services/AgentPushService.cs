/*
 * Installs an MSI on many computers at once: every target gets its own task, and one shared
 * semaphore lets only MaxConcurrency of them work at a time. Each task copies the MSI to the
 * computer, builds one msiexec command line and runs it through WMI, and through WinRM if WMI
 * throws. It then records the status and message on its PushTarget. Errors and cancellation are
 * caught per target, so the run itself ends normally once every target has finished.
 */
using AthenaADPush.Models;

namespace AthenaADPush.Services;

public class AgentPushService : IAgentPushService
{
    private readonly IRemoteFileService _fileService;
    private readonly IRemoteExecutionManager _wmiManager;
    private readonly IRemoteExecutionManager _winrmManager;

    public AgentPushService(
        IRemoteFileService fileService, IRemoteExecutionManager wmiManager, IRemoteExecutionManager winrmManager)
    {
        _fileService = fileService;
        _wmiManager = wmiManager;
        _winrmManager = winrmManager;
    }

    public async Task PushToTargetsAsync(
        IReadOnlyList<PushTarget> targets, PushConfiguration config, CancellationToken ct)
    {
        // Every target starts, but only MaxConcurrency of them hold a slot at once.
        using var slots = new SemaphoreSlim(Math.Max(1, config.MaxConcurrency));
        // All target tasks start together and queue on the semaphore. Each task catches its own
        // exceptions, so the semaphore is disposed only after every slot has been released.
        await Task.WhenAll(targets.Select(target => PushToTargetAsync(target, config, slots, ct)));
    }

    private async Task PushToTargetAsync(
        PushTarget target, PushConfiguration config, SemaphoreSlim slots, CancellationToken ct)
    {
        // A failure, cancellation included, ends this target only; no exception leaves the run.
        try
        {
            // The wait stays outside the inner try, so a target cancelled while queued never calls
            // Release for a slot it never held; the outer catch marks it Failed.
            await slots.WaitAsync(ct);
            try
            {
                target.Status = PushStatus.InProgress;
                target.Message = "Copying the MSI...";
                string remotePath = await _fileService.CopyToComputerAsync(target.ComputerName, config.MsiPath, ct);
                string servers = string.Join(",", config.Servers.Select(s => s.Url.Trim()).Where(url => url.Length > 0));
                string commandLine = $"msiexec /i \"{remotePath}\" /qn REGISTRATION_TOKEN=\"{config.RegistrationToken}\" SERVER_URLS=\"{servers}\"";
                int code;
                try
                {
                    target.Message = "Installing through WMI...";
                    code = await _wmiManager.ExecuteAsync(target.ComputerName, commandLine, config, ct);
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    // Any WMI error except cancellation retries the same command line over WinRM;
                    // a cancellation skips this retry and reaches the outer catch.
                    target.Message = $"WMI failed ({ex.Message}); installing through WinRM...";
                    code = await _winrmManager.ExecuteAsync(target.ComputerName, commandLine, config, ct);
                }

                // Only exit code 0 counts as success; 1603, for example, gives Failed with "The
                // install returned code 1603."
                target.Status = code == 0 ? PushStatus.Success : PushStatus.Failed;
                target.Message = code == 0 ? "Installed." : $"The install returned code {code}.";
            }
            finally
            {
                // Releasing in finally frees the slot for a waiting target even when the copy or
                // install throws.
                slots.Release();
            }
        }
        catch (Exception ex)
        {
            // The exception message replaces the last progress message, so the target shows why it
            // stopped.
            target.Status = PushStatus.Failed;
            target.Message = ex.Message;
        }
    }
}
