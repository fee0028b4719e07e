/*
 * Carries the settings for one push run: the MSI to copy, values placed on the msiexec command
 * line, credentials and the cap on parallel installs.
 */
namespace AthenaADPush.Models;

public class PushConfiguration
{
    public string MsiPath { get; set; } = string.Empty;
    public string RegistrationToken { get; set; } = string.Empty;
    public List<ServerEntry> Servers { get; set; } = new();
    public string Domain { get; set; } = string.Empty;
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    /// <summary>
    /// Zero or less still means one install at a time, because the push service raises it to at
    /// least one.
    /// </summary>
    public int MaxConcurrency { get; set; }

    public class ServerEntry
    {
        public string Url { get; set; } = string.Empty;
    }
}
