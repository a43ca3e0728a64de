// Stand-in for the maker's TS.MvvmLight (a fork of MvvmLight): the view-model and bindable bases.
// Both hand on to GalaSoft's MvvmLight, which has the same members (RaisePropertyChanged by name
// or by expression, IsInDesignModeStatic).
namespace TS.MvvmLight
{
    public abstract class ViewModelBase : GalaSoft.MvvmLight.ViewModelBase
    {
    }

    public abstract class BindBase : GalaSoft.MvvmLight.ObservableObject
    {
    }
}
