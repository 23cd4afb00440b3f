using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using Prism.Navigation;
using Xamarin.Forms;

// ReSharper disable once CheckNamespace
namespace SymeNix.Features
{
    public class MessagePopupPageViewModel : INotifyPropertyChanged
    {
        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;

                _title = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Title)));
            }

        }

        private string _message;
        public string Message
        {
            get => _message;
            set
            {
                if (string.Equals(_message, value, StringComparison.Ordinal))
                    return;

                _message = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Message)));
            }
        }

        private string _clickableText;
        public string ClickableText
        {
            get => _clickableText;
            set
            {
                if (string.Equals(_clickableText, value, StringComparison.Ordinal))
                    return;
                _clickableText = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ClickableText)));
            }

        }

        private string _trailingMessage;
        public string TrailingMessage
        {
            get => _trailingMessage;
            set
            {
                if (string.Equals(_trailingMessage, value, StringComparison.Ordinal))
                    return;

                _trailingMessage = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TrailingMessage)));
            }
        }

        private Command _dismissCommand;
        public Command DismissCommand
        {
            get => _dismissCommand;
            set
            {
                if (Equals(_dismissCommand, value))
                    return;

                _dismissCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DismissCommand)));
            }
        }

        private Command _tappedCommand;
        public Command TappedCommand
        {
            get => _tappedCommand;
            set
            {
                if (Equals(_tappedCommand, value))
                    return;

                _tappedCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TappedCommand)));
            }
        }

        public MessagePopupPageViewModel(string message, Prism.Navigation.INavigationService navigationService, string title = "Oops!")
        {
            Title = title;

            DismissCommand = new Command(async () =>
            {
                await navigationService.ClearPopupStackAsync();
            });
            Message = message;
        }

        public void SetClickableText(string clickableText, Command command)
        {
            if (Message.Contains(clickableText) && string.IsNullOrEmpty(ClickableText))
            {
                ClickableText = clickableText;

                var strings = Message.Split(new[] { ClickableText }, 2, StringSplitOptions.None);
                Message = strings[0];

                if (strings.Length > 1)
                    TrailingMessage = strings[1];

                TappedCommand = command;
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [GeneratedCode("PropertyChanged.Fody", "3.2.8.0")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, eventArgs);
        }
    }
}
