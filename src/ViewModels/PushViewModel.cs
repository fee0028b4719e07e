using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AthenaADPush.Models;
using AthenaADPush.Services;

namespace AthenaADPush.ViewModels;

public partial class PushViewModel : ObservableObject
{
    private readonly IAgentPushService _agentPushService;
    private CancellationTokenSource? _pushCts;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanStartPush))]
    private bool _isPushing;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CompletedCount))]
    private int _successCount;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CompletedCount))]
    private int _failedCount;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasTargets))]
    private int _totalCount;

    [ObservableProperty]
    private PushTarget? _selectedTarget;

    public ObservableCollection<PushTarget> Targets { get; } = new();

    public int CompletedCount => SuccessCount + FailedCount;

    public bool HasTargets => TotalCount > 0;

    public PushViewModel(IAgentPushService agentPushService)
    {
        _agentPushService = agentPushService;
    }

    public bool CanStartPush => !IsPushing;

    /// <summary>
    /// Disabled while IsPushing is true, so only one run and one cancellation source exist at a
    /// time.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanStartPush))]
    private async Task StartPushAsync(PushConfiguration config)
    {
        // A new source for each run; CancelPush only affects the run in progress.
        _pushCts = new CancellationTokenSource();
        IsPushing = true;
        StartPushCommand.NotifyCanExecuteChanged();

        try
        {
            SuccessCount = 0;
            FailedCount = 0;
            TotalCount = Targets.Count;

            // The service gets a copied list, but the PushTarget objects are the same ones, so the
            // statuses it sets are read back below.
            await _agentPushService.PushToTargetsAsync(
                Targets.ToList(),
                config,
                _pushCts.Token);

            // Counts are recomputed from the final statuses. If the push throws, this is skipped
            // and the counts keep their earlier values.
            SuccessCount = Targets.Count(t => t.Status == PushStatus.Success);
            FailedCount = Targets.Count(t => t.Status == PushStatus.Failed);
        }
        finally
        {
            IsPushing = false;
            StartPushCommand.NotifyCanExecuteChanged();
            _pushCts.Dispose();
            _pushCts = null;
        }
    }

    [RelayCommand]
    private void CancelPush()
    {
        // Does nothing when no run is active, because the source is null then.
        _pushCts?.Cancel();
    }

    /// <summary>
    /// Replaces all targets with fresh ones identified only by computer name, and resets the
    /// counters.
    /// </summary>
    public void PrepareTargets(IReadOnlyList<AdComputer> selectedComputers)
    {
        Targets.Clear();
        foreach (var computer in selectedComputers)
        {
            Targets.Add(new PushTarget { ComputerName = computer.Name });
        }
        TotalCount = Targets.Count;
        SuccessCount = 0;
        FailedCount = 0;
    }
}
