namespace AthenaADPush.Models;

public class AdComputer
{
    public string Name { get; set; } = string.Empty;
    public string DistinguishedName { get; set; } = string.Empty;
    public string? OperatingSystem { get; set; }
    public string? OperatingSystemVersion { get; set; }
    public string? DnsHostName { get; set; }
    public string? Description { get; set; }
    public DateTime? LastLogon { get; set; }
    public DateTime? WhenCreated { get; set; }

    /// <summary>Ticked in the computer grid; the ticked computers are the ones pushed to.</summary>
    public bool IsSelected { get; set; }
}
