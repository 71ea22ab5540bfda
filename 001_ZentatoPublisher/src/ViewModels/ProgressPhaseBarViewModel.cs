/*
 * Holds the state of a four-step progress bar: four localised phase labels and two parallel lists
 * of colour strings, one list per colour set, with one entry per phase. The constructor marks the
 * first phase with the active colours and the rest with the inactive ones. Moving to another phase
 * is delegated. ProgresPhaseBarNextPhaseCommand hands this instance and the new page view model to
 * a freshly created command, and the main window calls it on every page change.
 */
using Zentato.Publisher.Command;
using Zentato.Publisher.Resources.PublisherResources;
using System.Collections.ObjectModel;

namespace Zentato.Publisher.ViewModels
{
    public class ProgressPhaseBarViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Each list holds four entries in the same order as Phase1 to Phase4; the first list uses
        /// the Spot1 colours and the second the Spot2 colours.
        /// </summary>
        private ObservableCollection<string> _phaseSpot1;
        private ObservableCollection<string> _phaseSpot2;
        private string _desactiveSpot1;
        private string _desactiveSpot2;
        private string _activeSpot1;
        private string _activeSpot2;
        private string _phase1;
        private string _phase2;
        private string _phase3;
        private string _phase4;
        /// <summary>
        /// Starts false, and nothing in this class sets it.
        /// </summary>
        private bool _initialExecution;

        #endregion

        public ObservableCollection<string> PhasesSpot1
        {
            get
            {
                return _phaseSpot1;
            }
            set
            {
                // Reference comparison: assigning a different collection raises PhasesSpot1, while
                // changing an entry inside the existing collection relies on the collection's own
                // change events.
                if (_phaseSpot1 != value)
                {
                    _phaseSpot1 = value;
                    RaisePropertyChanged(() => PhasesSpot1);
                }
            }
        }
        public ObservableCollection<string> PhasesSpot2
        {
            get
            {
                return _phaseSpot2;
            }
            set
            {
                if (_phaseSpot2 != value)
                {
                    _phaseSpot2 = value;
                    RaisePropertyChanged(() => PhasesSpot2);
                }
            }
        }

        /// <summary>
        /// Changing one of the four colour properties later does not alter the entries already
        /// copied into the phase lists.
        /// </summary>
        public string DesactiveSpot1
        {
            get
            {
                return _desactiveSpot1;
            }
            set
            {
                if (_desactiveSpot1 != value)
                {
                    _desactiveSpot1 = value;
                    RaisePropertyChanged(() => DesactiveSpot1);
                }
            }
        }

        public string DesactiveSpot2
        {
            get { return _desactiveSpot2; }
            set
            {
                if (_desactiveSpot2 != value)
                {
                    _desactiveSpot2 = value;
                    RaisePropertyChanged(() => DesactiveSpot2);
                }
            }
        }
        public string ActiveSpot1
        {
            get { return _activeSpot1; }
            set
            {
                if (_activeSpot1 != value)
                {
                    _activeSpot1 = value;
                    RaisePropertyChanged(() => ActiveSpot1);
                }
            }
        }
        public string ActiveSpot2
        {
            get { return _activeSpot2; }
            set
            {
                if (_activeSpot2 != value)
                {
                    _activeSpot2 = value;
                    RaisePropertyChanged(() => ActiveSpot2);
                }
            }
        }
        public string Phase1
        {
            get { return _phase1; }
            set
            {
                if (_phase1 != value)
                {
                    _phase1 = value;
                    RaisePropertyChanged(() => Phase1);
                }
            }
        }
        public string Phase2
        {
            get { return _phase2; }
            set
            {
                if (_phase2 != value)
                {
                    _phase2 = value;
                    RaisePropertyChanged(() => Phase2);
                }
            }
        }
        public string Phase3
        {
            get { return _phase3; }
            set
            {
                if (_phase3 != value)
                {
                    _phase3 = value;
                    RaisePropertyChanged(() => Phase3);
                }
            }
        }
        public string Phase4
        {
            get { return _phase4; }
            set
            {
                if (_phase4 != value)
                {
                    _phase4 = value;
                    RaisePropertyChanged(() => Phase4);
                }
            }
        }

        public bool InitialExecution
        {
            get
            {
                return _initialExecution;
            }

            set
            {
                if (_initialExecution != value)
                {
                    _initialExecution = value;
                    RaisePropertyChanged(() => InitialExecution);
                }
            }
        }

        public ProgressPhaseBarViewModel()
        {
            // The colour strings are set on the fields, not the properties, so no notifications
            // are raised while constructing.
            _activeSpot1 = "#FF82C8F0";
            _desactiveSpot1 = "#FF7D8791";
            _activeSpot2 = "#FF54819C";
            _desactiveSpot2 = "#FF606870";

            // Entry 0 is active and entries 1 to 3 are inactive. For example, PhasesSpot1 starts
            // as ActiveSpot1 followed by three copies of DesactiveSpot1, which marks Phase1 as the
            // current phase.
            _phaseSpot1 = new ObservableCollection<string>
            {
                _activeSpot1, _desactiveSpot1, _desactiveSpot1, _desactiveSpot1
            };

            _phaseSpot2 = new ObservableCollection<string>
            {
                _activeSpot2, _desactiveSpot2, _desactiveSpot2, _desactiveSpot2
            };

            // Labels come from the localised resources and are set once here.
            _phase1 = PublisherResources.Components;
            _phase2 = PublisherResources.Informations;
            _phase3 = PublisherResources.SaveCopy;
            _phase4 = PublisherResources.Publish;
        }

        /// <summary>
        /// A new command instance is built and executed at once on every call, receiving this view
        /// model and the page view model that was navigated to.
        /// </summary>
        public void ProgresPhaseBarNextPhaseCommand(ViewModelBase viewModel)
        {
            var progressPhaseBarNextPhaseCommand = new ProgressPhaseBarNextPhaseCommand(this, viewModel);

            progressPhaseBarNextPhaseCommand.Execute(null);
        }
    }
}
