// Stand-in for DevExpress.Mvvm.DelegateCommand and the XRDiagram item (no WPF types).
using System;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    public class DelegateCommand : ICommand
    {
        readonly Action execute;
        readonly Func<bool> canExecute;
        public DelegateCommand(Action execute) : this(execute, null) { }
        public DelegateCommand(Action execute, Func<bool> canExecute) { this.execute = execute; this.canExecute = canExecute; }
        /// <summary>
        /// Raised only by RaiseCanExecuteChanged here, while DevExpress also relays
        /// CommandManager.RequerySuggested.
        /// </summary>
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => canExecute?.Invoke() ?? true;
        public void Execute(object parameter) { if (CanExecute(parameter)) execute?.Invoke(); }
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}

namespace DevExpress.Xpf.Reports.UserDesigner.XRDiagram
{
    public class DefaultXRControlDiagramItem { }
}
