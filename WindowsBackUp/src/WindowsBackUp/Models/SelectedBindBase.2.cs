using System.Runtime.Serialization;
using TS.MvvmLight;

namespace WindowsBackUp.Models
{
    /// <summary>
    /// 勾选基类
    /// </summary>
    public abstract class SelectedBindBase : BindBase
    {
        private bool _isSelected;
        private bool? _isSelectedCheck = false;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Notifies only on a real change, so setting an equal value raises nothing.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        /// <summary>
        /// Excluded from serialization, unlike IsSelected, and may be null as well as true or
        /// false.
        /// </summary>
        [IgnoreDataMember]
        public bool? IsSelectedCheck
        {
            get => _isSelectedCheck;
            set
            {
                if (_isSelectedCheck != value)
                {
                    _isSelectedCheck = value;
                    RaisePropertyChanged(() => IsSelectedCheck);
                }
            }
        }
    }
}
