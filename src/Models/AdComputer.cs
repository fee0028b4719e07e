/*
 * Holds one computer found in the directory: its names, operating system, description and dates,
 * plus the tick that marks it for a push.
 */
namespace AthenaADPush.Models;

public class AdComputer
{
    // First, so the grid's generated tick column comes first.
    public bool IsSelected { get; set; }

    public string Name { get; set; } = string.Empty;
    public string DistinguishedName { get; set; } = string.Empty;
    public string? OperatingSystem { get; set; }
    public string? OperatingSystemVersion { get; set; }
    public string? DnsHostName { get; set; }
    public string? Description { get; set; }
    public DateTime? LastLogon { get; set; }
    public DateTime? WhenCreated { get; set; }
}
