/*
 * Stages of one target's push: waiting, running, then installed or failed.
 */
namespace AthenaADPush.Models;

public enum PushStatus
{
    Pending,
    InProgress,
    Success,
    Failed
}
