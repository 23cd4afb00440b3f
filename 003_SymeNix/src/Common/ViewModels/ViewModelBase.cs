/*
 * Base for view models. It holds the navigation and user interaction services, wraps Prism's
 * property change helpers, and runs background work so that failures become an error popup.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SymeNix.Services.UserInteraction;
using Prism.Mvvm;
using Prism.Navigation;

namespace SymeNix.Common.ViewModels
{
    public abstract class ViewModelBase : BindableBase
    {
        private string _title;

        protected ViewModelBase(INavigationService navigationService, IUserInteractionService userInteractionService)
        {
            NavigationService = navigationService;
            UserInteractionService = userInteractionService;
        }

        public INavigationService NavigationService { get; }

        protected IUserInteractionService UserInteractionService { get; }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) => RaisePropertyChanged(propertyName);

        /// <summary>
        /// Returns false without raising a change when the value is equal to the stored one, as
        /// Prism's SetProperty does.
        /// </summary>
        protected bool UpdateValue<T>(ref T storage, T value, [CallerMemberName] string propertyName = null) =>
            SetProperty(ref storage, value, propertyName);

        /// <summary>
        /// Only a member access lambda works: () =&gt; Title raises Title, while any other body
        /// fails the cast with InvalidCastException.
        /// </summary>
        public void Raise<T>(Expression<Func<T>> property) => RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);

        /// <summary>
        /// Runs the action off the main thread; a failure is shown and logged instead of thrown.
        /// With doBlockNavigation a progress dialog holds the screen until the action ends.
        /// </summary>
        protected async Task ExecuteBackgroundWithCatchAsync(Func<Task> action, bool doBlockNavigation = false)
        {
            // A using over null is allowed, so without blocking no dialog appears. With blocking,
            // the dialog is disposed only after the action ends or its error has been shown.
            using (doBlockNavigation ? UserInteractionService.ShowProgressDialog("Please wait") : null)
            {
                try
                {
                    await Task.Run(action);
                }
                catch (Exception ex)
                {
                    await UserInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(ex);
                }
            }
        }
    }
}
