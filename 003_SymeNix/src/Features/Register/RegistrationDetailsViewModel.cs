using System;
using System.CodeDom.Compiler;
using System.ComponentModel;

// ReSharper disable once CheckNamespace

namespace SymeNix.Features.Register
{
    public class RegistrationDetailsViewModel : INotifyPropertyChanged
    {

        private string _emailAddress;
        public string EmailAddress
        {
            get => _emailAddress;
            set
            {
                if (string.Equals(_emailAddress, value, StringComparison.Ordinal))
                    return;
                _emailAddress = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(EmailAddress)));
            }
        }

        private string _firstName;
        public string FirstName
        {
            get => _firstName;
            set
            {
                if (string.Equals(_firstName, value, StringComparison.Ordinal))
                    return;
                _firstName = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(FirstName)));
            }
        }

        private string _lastName;
        public string LastName
        {
            get => _lastName;
            set
            {
                if (string.Equals(_lastName, value, StringComparison.Ordinal))
                    return;
                _lastName = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LastName)));
            }
        }

        private string _postalCode;
        public string PostalCode
        {
            get => _postalCode;
            set
            {
                if (string.Equals(_postalCode, value, StringComparison.Ordinal))
                    return;
                _postalCode = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PostalCode)));
            }
        }

        private DateTime? _dateOfBirth;
        public DateTime? DateOfBirth
        {
            get => _dateOfBirth;
            set
            {
                if (DateOfBirth == value)
                    return;
                _dateOfBirth = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DateOfBirth)));
            }
        }

        private bool _isMale;
        public bool IsMale
        {
            get => _isMale;
            set
            {
                if (_isMale == value)
                    return;
                _isMale = value;
                OnIsMaleChanged();
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsMale)));
            }
        }

        private bool _isFemale;
        public bool IsFemale
        {
            get => _isFemale;
            set
            {
                if (_isFemale == value)
                    return;
                _isFemale = value;
                OnIsFemaleChanged();
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsFemale)));
            }
        }

        private string _password;
        public string Password
        {
            get => _password;
            set
            {
                if (string.Equals(_password, value, StringComparison.Ordinal))
                    return;
                _password = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Password)));
            }
        }

        private string _confirmPassword;
        public string ConfirmPassword
        {
            get => _confirmPassword;
            set
            {
                if (string.Equals(_confirmPassword, value, StringComparison.Ordinal))
                    return;
                _confirmPassword = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ConfirmPassword)));
            }
        }

        private bool _isDateOfBirthVerified;
        public bool IsDateOfBirthVerified
        {
            get => _isDateOfBirthVerified;
            set
            {
                if (_isDateOfBirthVerified == value)
                    return;
                _isDateOfBirthVerified = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsDateOfBirthVerified)));
            }
        }

        private string _mobileNumber;
        public string MobileNumber
        {
            get => _mobileNumber;
            set
            {
                if (string.Equals(_mobileNumber, value, StringComparison.Ordinal))
                    return;
                _mobileNumber = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MobileNumber)));
            }
        }

        private string _verificationCode;
        public string VerificationCode
        {
            get => _verificationCode;
            set
            {
                if (string.Equals(_verificationCode, value, StringComparison.Ordinal))
                    return;
                _verificationCode = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(VerificationCode)));
            }
        }

        public void OnIsMaleChanged()
        {
            if (IsMale)
                IsFemale = false;
        }
        public void OnIsFemaleChanged()
        {
            if (IsFemale)
                IsMale = false;
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [GeneratedCode("PropertyChanged.Fody", "3.2.8.0")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChangedEventHandler @event = PropertyChanged;
            @event?.Invoke(this, eventArgs);
        }
    }
}
