/*
 * Tracks the progress of one publication step as item counts, a description and a byte size, and
 * derives the counter and size texts from them on each read. Setters raise change notifications
 * only when the value actually changes; the step itself is a plain property with no notification.
 */
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Commom.Enums;

namespace Zentato.Publisher.ViewModels
{
    public class PublicationProgressViewModel : ViewModelBase
    {
        #region Properties
        private int _totalItems;
        /// <summary>
        /// Gets or sets the item total
        /// </summary>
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

        private int _currentItem;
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

        private string _description;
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

        private long _size;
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

        private string _itensDescription;
        public string ItensDescription
        {
            // Computed on every read from CurrentItem and TotalItems, not from the backing field:
            // 3 and 10 give "3/10", 0 and 5 give "0/5", and only both at zero give an empty
            // string.
            get
            {
                if (CurrentItem == 0 && TotalItems == 0)
                    return string.Empty;
                else
                    return CurrentItem.ToString() + "/" + TotalItems.ToString();
            }
            // Stores the value and raises ItensDescription, but the getter ignores the stored
            // value, so the setter's only effect on the view is that refresh.
            set
            {
                if (value != _itensDescription)
                {
                    _itensDescription = value;
                    RaisePropertyChanged(() => ItensDescription);
                }
            }
        }

        private string _sizeDescription;
        public string SizeDescription
        {
            get
            {
                // Integer division truncates. Sizes below 1024, including zero, show "1 Kb". 5000
                // bytes gives 5000 / 1024 = 4 and shows "4 KB". 1023 shows "1 Kb", while 1024
                // shows "1 KB".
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

        private UploaderItem _uploaderItem;
        public UploaderItem UploaderItem
        {
            get
            {
                return _uploaderItem;
            }
        }
        public ePublicationSteps Step { get; set; }
        #endregion

        /// <summary>
        /// CurrentItem goes through its setter, so a non-zero start raises a notification, while
        /// zero matches the default and raises none.
        /// </summary>
        public PublicationProgressViewModel(int currentItem,ePublicationSteps publicationSteps)
        {
            CurrentItem = currentItem;
            Step = publicationSteps;
        }

        /// <summary>
        /// Goes through Size, so a new size notifies Size, and SizeDescription is recomputed when
        /// next read.
        /// </summary>
        public void SetFileSize(long size)
        {
            Size = size;
        }
    }
}
