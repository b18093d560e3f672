/*
 * Backs a dialog that asks for a name: the caller supplies the OK command, Cancel sets
 * DialogResult to false, and each Name change makes the OK command re-check whether it can run.
 */
using Pelvodor.UI.WPF.Model;
using System.Windows.Input;

namespace Pelvodor.UI.WPF.ViewModel
{
    public class EnterFileNameViewModel : ViewModelBase
    {

        /// <summary>
        /// okCommand must be a CommandBase, because OnNameChanged casts it to raise
        /// CanExecuteChanged; any other ICommand makes every Name assignment throw.
        /// </summary>
        public EnterFileNameViewModel(ICommand okCommand)
        {
            OKCommand = okCommand;
            CancelCommand = new CommandBase(param => ExecuteCancelCommand(),param => CanExecuteCancelCommand());
        }

        /// <summary>
        /// Stays null until a command sets it, so null means the dialog has no outcome yet.
        /// </summary>
        private bool? _dialogResult = null;
        public bool? DialogResult
        {
            get
            {
                return _dialogResult;
            }
            set
            {
                SetProperty(ref _dialogResult, value);
            }
        }

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value);
                OnNameChanged();
            }
        }

        public ICommand OKCommand { get; }
        public ICommand CancelCommand { get; }

        public bool CanExecuteCancelCommand()
        {
            return true;
        }
        public void ExecuteCancelCommand()
        {
            DialogResult = false;
        }

        private void OnNameChanged()
        {
            (OKCommand as CommandBase).RaiseCanExecuteChanged();
        }
        
    }
}
