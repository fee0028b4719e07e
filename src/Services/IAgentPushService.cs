/*
 * Contract for pushing the agent to a list of targets with one configuration.
 */
using AthenaADPush.Models;

namespace AthenaADPush.Services;

public interface IAgentPushService
{
    Task PushToTargetsAsync(
        IReadOnlyList<PushTarget> targets, PushConfiguration config, CancellationToken ct);
}
