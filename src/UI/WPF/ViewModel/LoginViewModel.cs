/*
 * Collects a username and password, enables the login command only when both are at least three
 * characters long, and on execution builds a PelvodorClient and connects it in the same call.
 * Success sets DialogResult to true. Failure leaves the dialog open and shows the client's Result
 * message. Each credential change re-raises CanExecuteChanged, so the command's enabled state
 * follows the input.
 */
using Pelvodor.DataAccess;
using Pelvodor.UI.WPF.Model;
using System.Windows;

namespace Pelvodor.UI.WPF.ViewModel
{
    /// <summary>
    /// Login dialog state; on success the connected client stays in PelvodorClient for the caller to
    /// read.
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {


        public LoginViewModel(string username, string password)
        {
            this.Username = username;
            this.Password = password;
            // The assignments above run while LoginCommand is still null, which is why the setters
            // use a null-conditional call.
            LoginCommand = new CommandBase(param => ExecuteLoginCommand(),param => CanExecuteLoginCommand());
        }

        private string _username;
        public string Username
        {
            get { return _username; }
            set
            {
                SetProperty(ref _username, value);
                LoginCommand?.RaiseCanExecuteChanged();
            }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set
            {
                SetProperty(ref _password, value);
                LoginCommand?.RaiseCanExecuteChanged();
            }
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                SetProperty(ref _errorMessage, value);
            }
        }

        public PelvodorClient PelvodorClient { get; set; }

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

        private bool _isConnecting;
        public bool IsConnecting
        {
            get
            {
                return _isConnecting;
            }
            set
            {
                SetProperty(ref _isConnecting, value);
            }
        }

            public CommandBase LoginCommand { get; }

        private bool CanExecuteLoginCommand()
        {
            // For example, "ab" or a whitespace-only username fails, while "abc" with "abc"
            // passes; the password's content is never checked, only that it is non-null and its
            // length is at least three.
            if (!string.IsNullOrWhiteSpace(Username) && Username.Length >= 3
                 && Password != null && Password.Length >= 3)
                return true;
            else
                return false;
        }
        private void ExecuteLoginCommand()
        {
            ErrorMessage = null;
            PelvodorClient = new PelvodorClient(Username, Password);
            // IsConnecting brackets the blocking Connect call; if Connect throws, IsConnecting
            // stays true and no message is set.
            IsConnecting = true;
            bool loggedIn = PelvodorClient.Connect();
            IsConnecting = false;
            if (loggedIn)
            {
                DialogResult = true;
            }
            else
            {
                // A new client is built on each attempt, so this message is from the current
                // attempt.
                ErrorMessage = PelvodorClient.Result.Message;
            }
        }
    }
}
