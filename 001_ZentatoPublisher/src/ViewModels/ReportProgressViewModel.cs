/*
 * Carries the upload report for the publication screen: item counts, the current file description,
 * size, MD5 text, upload and cleaning flags, a second Total/Current pair, and the upload and
 * publication steps. Counter and size texts are derived on read from CurrentItem, TotalItems and
 * Size. SetProperties copies a PublicationProgressInfo snapshot into the notifying properties. It
 * leaves Total, Current, CleaningComponentsFolder and both step properties as they were.
 */
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Commom.Enums;

namespace Zentato.Publisher.ViewModels
{
    public class ReportProgressViewModel : ViewModelBase
    {
        /// <summary>
        /// These backing fields are written only through the setters below, and each setter raises
        /// a notification only when the new value differs.
        /// </summary>
        private int _totalItems;
        private int _currentItem;
        private string _description;
        private long _size;
        private string _md5;
        private bool _uploaded;
        private bool _cleaningComponentsFolder;
        private string _itensDescription;
        private string _sizeDescription;

        public int TotalItems
        {
            get
            {
                return _totalItems;
            }

            set
            {
                if (value != _totalItems)
                {
                    _totalItems = value;
                    RaisePropertyChanged(() => TotalItems);
                }
            }
        }

        public int CurrentItem
        {
            get
            {
                return _currentItem;
            }

            set
            {
                if (value != _currentItem)
                {
                    _currentItem = value;
                    RaisePropertyChanged(() => CurrentItem);
                }
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                if (value != _description)
                {
                    _description = value;
                    RaisePropertyChanged(() => Description);
                }
            }
        }

        public long Size
        {
            get
            {
                return _size;
            }

            set
            {
                if (value != _size)
                {
                    _size = value;
                    RaisePropertyChanged(() => Size);
                }
            }
        }

        public string MD5
        {
            get
            {
                return _md5;
            }

            set
            {
                // Strings compare by value, so assigning an equal MD5 text from a new snapshot
                // raises nothing.
                if (value != _md5)
                {
                    _md5 = value;
                    RaisePropertyChanged(() => MD5);
                }
            }
        }

        public bool Uploaded
        {
            get
            {
                return _uploaded;
            }

            set
            {
                if (value != _uploaded)
                {
                    _uploaded = value;
                    RaisePropertyChanged(() => Uploaded);
                }
            }
        }

        public bool CleaningComponentsFolder
        {
            get
            {
                return _cleaningComponentsFolder;
            }

            set
            {
                if (value != _cleaningComponentsFolder)
                {
                    _cleaningComponentsFolder = value;
                    RaisePropertyChanged(() => CleaningComponentsFolder);
                }
            }
        }

        public string ItensDescription
        {
            get
            {
                // Built from CurrentItem and TotalItems on each read: 4 and 12 give "4/12", only
                // both at zero give an empty string, and Total and Current play no part.
                if (CurrentItem == 0 && TotalItems == 0)
                    return string.Empty;
                else
                    return CurrentItem.ToString() + "/" + TotalItems.ToString();
            }
            // The stored value is never read back; the setter only raises the ItensDescription
            // notification.
            set
            {
                if (value != _itensDescription)
                {
                    _itensDescription = value;
                    RaisePropertyChanged(() => ItensDescription);
                }
            }
        }

        public string SizeDescription
        {
            get
            {
                // Sizes under 1024 bytes show "1 Kb", and larger sizes are truncated to whole
                // kilobytes, so 2047 shows "1 KB" and 2048 shows "2 KB".
                if (Size < 1024)
                    return "1 Kb";
                else
                    return (Size / 1024).ToString() + " KB";
            }
            set
            {
                if (value != _sizeDescription)
                {
                    _sizeDescription = value;
                    RaisePropertyChanged(() => SizeDescription);
                }
            }
        }

        private int _total;
        /// <summary>
        /// A counter pair kept apart from CurrentItem and TotalItems; neither SetProperties nor the
        /// derived texts use it.
        /// </summary>
        public int Total
        {
            get
            {
                return _total;
            }
            set
            {
                if (value != _total)
                {
                    _total = value;
                    RaisePropertyChanged(() => Total);
                }
            }
        }

        private int _current;
        public int Current
        {
            get
            {
                return _current;
            }
            set
            {
                if (value != _current)
                {
                    _current = value;
                    RaisePropertyChanged(() => Current);
                }
            }
        }

        /// <summary>
        /// Plain auto-properties, so changing either step raises no notification.
        /// </summary>
        public Model.Commom.Enums.eUploadSteps UploadStep { get; set; }

        public ePublicationSteps PublicationStep { get; set; }
        /// <summary>
        /// Only CurrentItem and PublicationStep are set here; the other values keep their defaults
        /// until SetProperties or a setter changes them.
        /// </summary>
        public ReportProgressViewModel(int currentItem, ePublicationSteps publicationSteps)
        {
            CurrentItem = currentItem;
            PublicationStep = publicationSteps;
        }

        /// <summary>
        /// Goes through the setters, so each changed value raises its change notification. The
        /// derived descriptions reflect the new values when they are read.
        /// </summary>
        public void SetProperties(PublicationProgressInfo publicationProgressInfo)
        {
            // CurrentItem is copied before TotalItems, so a listener reacting to the CurrentItem
            // change sees the new count with the old total. Moving from 3/10 to 4/12 reads "4/10"
            // until the TotalItems line runs.
            CurrentItem = publicationProgressInfo.CurrentItem;
            Description = publicationProgressInfo.Description;
            MD5 = publicationProgressInfo.MD5;
            Size = publicationProgressInfo.Size;
            TotalItems = publicationProgressInfo.TotalItems;
            Uploaded = publicationProgressInfo.Uploaded;
        }
    }
}
