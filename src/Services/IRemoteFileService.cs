namespace AthenaADPush.Services;

public interface IRemoteFileService
{
    /// <summary>Copies the file to the computer and returns its path as the computer sees it.</summary>
    Task<string> CopyToComputerAsync(string computerName, string localPath, CancellationToken ct);
}
