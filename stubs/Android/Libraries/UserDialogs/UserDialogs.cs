// Stands in for Acr.UserDialogs: the loading indicator and confirmation dialogs, shown on the device's current screen.
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using AndroidStandIn;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        /// <summary>
        /// This stub has only Black, whereas the library's MaskType also offers other backdrops
        /// such as Clear, Gradient and None.
        /// </summary>
        Black
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string OkText { get; set; } = "Ok";

        public string CancelText { get; set; } = "Cancel";
    }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null, MaskType? maskType = null);

        void HideLoading();

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);

        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
    }

    public static class UserDialogs
    {
        /// <summary>
        /// Before Init this gives null in this stub, whereas Acr.UserDialogs throws an exception
        /// that asks for Init to be called.
        /// </summary>
        public static IUserDialogs Instance { get; private set; }

        public static void Init(Application application) => Instance = new DeviceDialogs();

        private sealed class DeviceDialogs : IUserDialogs
        {
            /// <summary>
            /// This stub ignores the mask type, while the library uses it for the backdrop behind
            /// the loading indicator.
            /// </summary>
            public void ShowLoading(string title = null, MaskType? maskType = null) => OnUi(() => Device.Current.Loading = title ?? "Loading");

            public void HideLoading() => OnUi(() => Device.Current.Loading = null);

            public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null) =>
                ConfirmAsync(new ConfirmConfig { Message = message, Title = title, OkText = okText ?? "Ok", CancelText = cancelText ?? "Cancel" }, cancelToken);

            /// <summary>A dialog with the two buttons; the task ends with true for OK, false for cancel or the back key.</summary>
            public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
            {
                var answer = new TaskCompletionSource<bool>();
                OnUi(() =>
                {
                    var builder = new AlertDialog.Builder(Device.Current.Top)
                        .SetMessage(config.Message)
                        .SetPositiveButton(config.OkText, (s, e) => answer.TrySetResult(true))
                        .SetNegativeButton(config.CancelText, (s, e) => answer.TrySetResult(false))
                        .SetOnCancelListener(new CancelListener(answer));
                    if (config.Title != null)
                        builder.SetTitle(config.Title);
                    var dialog = builder.Show();
                    cancelToken?.Register(() => OnUi(dialog.Dismiss));
                });
                return answer.Task;
            }

            private static void OnUi(System.Action action)
            {
                if (Device.Current.Ui.IsCurrent)
                    action();
                else
                    Device.Current.Ui.Post(action);
            }
        }

        private sealed class CancelListener : Java.Lang.Object, Android.Content.IDialogInterfaceOnCancelListener
        {
            private readonly TaskCompletionSource<bool> answer;

            internal CancelListener(TaskCompletionSource<bool> answer) { this.answer = answer; }

            public void OnCancel(Android.Content.IDialogInterface dialog) => answer.TrySetResult(false);
        }
    }
}
