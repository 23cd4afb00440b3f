// Stand-in for Acr.UserDialogs (not served here). There is no screen on this machine: the dialog
// on show is kept as state (title, message, buttons) that a test or the host reads and answers,
// and a confirm waits for that answer.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }

        bool IsShowing { get; }

        void Show();

        void Hide();
    }

    public interface IUserDialogs
    {
        IProgressDialog Loading(string title = null);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
    }

    /// <summary>A dialog on show: what it says and the buttons it offers.</summary>
    public sealed class ShownDialog
    {
        internal readonly TaskCompletionSource<bool> Answer = new TaskCompletionSource<bool>();

        public string Title { get; internal set; }

        public string Message { get; internal set; }

        public string OkText { get; internal set; }

        public string CancelText { get; internal set; }
    }

    public sealed class UserDialogsImplementation : IUserDialogs
    {
        private int _loadingCount;

        /// <summary>The confirm on show, or null.</summary>
        public ShownDialog Current { get; private set; }

        /// <summary>The title of the progress dialog on show, or null.</summary>
        public string LoadingTitle { get; private set; }

        public bool IsLoading => _loadingCount > 0;

        public IProgressDialog Loading(string title = null)
        {
            var dialog = new ProgressDialog(this) { Title = title };
            dialog.Show();
            return dialog;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            var dialog = new ShownDialog { Title = title, Message = message, OkText = okText ?? "Ok", CancelText = cancelText ?? "Cancel" };
            Current = dialog;
            cancelToken?.Register(() => Answer(false));
            return dialog.Answer.Task;
        }

        /// <summary>Presses OK (true) or Cancel (false) on the confirm on show.</summary>
        public void Answer(bool ok)
        {
            var dialog = Current ?? throw new InvalidOperationException("No dialog is on show.");
            Current = null;
            dialog.Answer.TrySetResult(ok);
        }

        private sealed class ProgressDialog : IProgressDialog
        {
            private readonly UserDialogsImplementation _owner;

            public ProgressDialog(UserDialogsImplementation owner)
            {
                _owner = owner;
            }

            public string Title { get; set; }

            public bool IsShowing { get; private set; }

            public void Show()
            {
                if (IsShowing)
                    return;
                IsShowing = true;
                _owner._loadingCount++;
                _owner.LoadingTitle = Title;
            }

            public void Hide()
            {
                if (!IsShowing)
                    return;
                IsShowing = false;
                if (--_owner._loadingCount == 0)
                    _owner.LoadingTitle = null;
            }

            public void Dispose() => Hide();
        }
    }

    public static class UserDialogs
    {
        private static readonly UserDialogsImplementation Implementation = new UserDialogsImplementation();

        public static IUserDialogs Instance => Implementation;

        /// <summary>On Android it takes the top activity; here dialogs need nothing from it.</summary>
        public static void Init<TActivity>(Func<TActivity> topActivityFactory)
        {
        }
    }
}
