/*
 * Adds two independent selection flags to BindBase for list items. Each setter raises a change
 * notification only when the value actually changes. Neither flag updates the other.
 */
using System.Runtime.Serialization;
using TS.MvvmLight;

namespace WindowsBackUp.Models
{
    public abstract class SelectedBindBase : BindBase
    {
        private bool _isSelected = false;
        /// <summary>
        /// As a nullable bool, this flag has a third state, null, besides true and false.
        /// </summary>
        private bool? _isSelectedCheck = false;

        public bool IsSelected { get => _isSelected; set { if (_isSelected != value) { _isSelected = value; RaisePropertyChanged(nameof(IsSelected)); } } }

        /// <summary>
        /// This flag is left out of data-contract serialization, while IsSelected carries no such
        /// attribute.
        /// </summary>
        [IgnoreDataMember]
        public bool? IsSelectedCheck { get => _isSelectedCheck; set { if (_isSelectedCheck != value) { _isSelectedCheck = value; RaisePropertyChanged(nameof(IsSelectedCheck)); } } }
    }
}
