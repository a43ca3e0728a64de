// Stand-in for the maker's TS.MvvmLight.Command.RelayCommand<T>, handed on to GalaSoft's
// MvvmLight RelayCommand<T>, which has the same constructor.
using System;

namespace TS.MvvmLight.Command
{
    public class RelayCommand<T> : GalaSoft.MvvmLight.CommandWpf.RelayCommand<T>
    {
        public RelayCommand(Action<T> execute, bool keepTargetAlive) : base(execute, keepTargetAlive)
        {
        }
    }
}
