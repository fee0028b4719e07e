using AthenaADPush.Models;

namespace AthenaADPush.Services;

public interface IAgentPushService
{
    /// <summary>Sets each target's Status and Message; a cancelled run returns normally.</summary>
    Task PushToTargetsAsync(
        IReadOnlyList<PushTarget> targets, PushConfiguration config, CancellationToken ct);
}
