/*
 * Keeps the shown computers in one observable collection, with a discovery flag and a status line
 * that CommunityToolkit's generator turns into notifying properties.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using AthenaADPush.Models;

namespace AthenaADPush.ViewModels;

public partial class ComputerListViewModel : ObservableObject
{
    [ObservableProperty]
    private bool _isDiscovering;

    [ObservableProperty]
    private string _statusMessage = string.Empty;

    public ObservableCollection<AdComputer> Computers { get; } = new();

    /// <summary>
    /// Builds a new list from the current ticks on every read.
    /// </summary>
    public IReadOnlyList<AdComputer> SelectedComputers => Computers.Where(c => c.IsSelected).ToList();

    public void SetComputers(IReadOnlyList<AdComputer> computers)
    {
        // The contents are replaced in place, so bindings keep the same collection and earlier
        // computers are dropped.
        Computers.Clear();
        foreach (var computer in computers)
        {
            Computers.Add(computer);
        }
    }
}
