using System.IO;

namespace AthenaADPush.Services;

public class RemoteFileService : IRemoteFileService
{
    public Task<string> CopyToComputerAsync(string computerName, string localPath, CancellationToken ct)
    {
        return Task.Run(() =>
        {
            // ADMIN$ is the computer's Windows folder, so its Temp is C:\Windows\Temp there.
            string fileName = Path.GetFileName(localPath);
            File.Copy(localPath, $@"\\{computerName}\ADMIN$\Temp\{fileName}", overwrite: true);
            return $@"C:\Windows\Temp\{fileName}";
        }, ct);
    }
}
