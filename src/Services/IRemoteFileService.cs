namespace AthenaADPush.Services;

public interface IRemoteFileService
{
    /// <summary>Returns the copy's path as the computer sees it.</summary>
    Task<string> CopyToComputerAsync(string computerName, string localPath, CancellationToken ct);
}
