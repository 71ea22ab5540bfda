/*
 * Works out the two rows of phase-bar images from the phase number of one view model. Each run
 * replaces both collections on the phase-bar view model with new ones.
 */
namespace Zentato.Publisher.Command
{
    using System.Collections.ObjectModel;
    using Zentato.Publisher.ViewModels;

    /// <summary>
    /// Moves the phase bar to the phase of the view model now shown: every phase up to it is
    /// active, the others inactive.
    /// </summary>
    public class ProgressPhaseBarNextPhaseCommand : CommandBase
    {
        private readonly ProgressPhaseBarViewModel _progressPhaseBarViewModel;
        private readonly ViewModelBase _viewModel;

        public ProgressPhaseBarNextPhaseCommand(ProgressPhaseBarViewModel progressPhaseBarViewModel, ViewModelBase viewModel)
        {
            _progressPhaseBarViewModel = progressPhaseBarViewModel;
            _viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            // A null view model falls back to ProcessPhase.Inative, cast to its numeric value.
            var phase = _viewModel?.ProgressPhaseBarPhase ?? (int)ProcessPhase.Inative;
            var phasesSpot1 = new ObservableCollection<string>();
            var phasesSpot2 = new ObservableCollection<string>();

            // The bar has four positions, indexed 0 to 3, and a position is active when its index
            // is at or below the phase. Example: phase 1 gives active, active, inactive, inactive
            // in both rows. A phase below 0 leaves all four inactive, and a phase of 3 or more
            // makes all four active.
            for (var index = 0; index < 4; index++)
            {
                phasesSpot1.Add(index <= phase ? _progressPhaseBarViewModel.ActiveSpot1 : _progressPhaseBarViewModel.DesactiveSpot1);
                phasesSpot2.Add(index <= phase ? _progressPhaseBarViewModel.ActiveSpot2 : _progressPhaseBarViewModel.DesactiveSpot2);
            }

            _progressPhaseBarViewModel.PhasesSpot1 = phasesSpot1;
            _progressPhaseBarViewModel.PhasesSpot2 = phasesSpot2;
        }
    }
}
