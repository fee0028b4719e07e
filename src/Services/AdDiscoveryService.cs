using System.DirectoryServices;
using AthenaADPush.Models;

namespace AthenaADPush.Services;

public class AdDiscoveryService : IAdDiscoveryService
{
    public Task<IReadOnlyList<AdComputer>> DiscoverComputersAsync(
        string? domainName = null, CancellationToken ct = default)
    {
        // DirectorySearcher is synchronous, so the whole search runs on the thread pool to keep
        // the caller's thread free.
        return Task.Run(() =>
        {
            var results = new List<AdComputer>();
            string? ldapPath = domainName != null ? $"LDAP://{domainName}" : null;

            using DirectoryEntry root = ldapPath != null
                ? new DirectoryEntry(ldapPath)
                : new DirectoryEntry();

            using var searcher = new DirectorySearcher(root);
            searcher.Filter = "(objectClass=computer)";
            // A nonzero PageSize turns on paged search, so results past the server's per-query
            // limit are still returned. SizeLimit 0 sets no client-side cap.
            searcher.PageSize = 1000;
            searcher.SizeLimit = 0;
            searcher.PropertiesToLoad.AddRange(new[]
            {
                "cn", "distinguishedName", "operatingSystem",
                "operatingSystemVersion", "lastLogonTimestamp",
                "dNSHostName", "description", "whenCreated"
            });

            using SearchResultCollection searchResults = searcher.FindAll();
            foreach (SearchResult result in searchResults)
            {
                // Cancellation is only checked between results, not during FindAll.
                ct.ThrowIfCancellationRequested();

                var computer = new AdComputer
                {
                    Name = GetProperty(result, "cn") ?? string.Empty,
                    DistinguishedName = GetProperty(result, "distinguishedName") ?? string.Empty,
                    OperatingSystem = GetProperty(result, "operatingSystem"),
                    OperatingSystemVersion = GetProperty(result, "operatingSystemVersion"),
                    DnsHostName = GetProperty(result, "dNSHostName"),
                    Description = GetProperty(result, "description"),
                    LastLogon = GetLastLogon(result),
                    WhenCreated = result.Properties["whenCreated"].Count > 0
                        ? result.Properties["whenCreated"][0] as DateTime?
                        : null
                };

                results.Add(computer);
            }

            // Sorted by name, ignoring case, for display.
            results.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
            return (IReadOnlyList<AdComputer>)results;
        }, ct);
    }

    private static string? GetProperty(SearchResult result, string name)
    {
        // An attribute that isn't present comes back with Count 0.
        if (result.Properties[name].Count <= 0) return null;
        return result.Properties[name][0]?.ToString();
    }

    private static DateTime? GetLastLogon(SearchResult result)
    {
        if (result.Properties["lastLogonTimestamp"].Count == 0) return null;
        // This attribute is a FILETIME: 100-ns ticks since 1601 UTC. Zero or less means it was
        // never set. FromFileTime returns local time, for example 116444736000000000 is 1970-01-01
        // 00:00 UTC.
        long ts = (long)result.Properties["lastLogonTimestamp"][0];
        if (ts <= 0) return null;

        return DateTime.FromFileTime(ts);
    }
}
