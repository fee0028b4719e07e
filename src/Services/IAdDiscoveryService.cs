/*
 * Contract for finding computers, optionally in a named domain, with cancellation.
 */
using AthenaADPush.Models;

namespace AthenaADPush.Services;

public interface IAdDiscoveryService
{
    Task<IReadOnlyList<AdComputer>> DiscoverComputersAsync(
        string? domainName = null, CancellationToken ct = default);
}
