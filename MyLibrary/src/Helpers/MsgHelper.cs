/*
 * Gathers the app's user messages: alert and confirm dialogs, snackbar toasts and a loading
 * overlay. Dialog methods post their work to the UI thread of whichever activity is current and
 * build an AlertDialog with a shared custom title layout. They skip showing it when that activity
 * is finishing. ShowSuccessMessage and ShowErrorMessage go through ShowToast, which builds a
 * snackbar and hands it to a queue manager resolved from the dependency container. The loading
 * overlay is shown and hidden on the UI thread through the user dialogs library.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Autofac;
using FFImageLoading;
using FFImageLoading.Views;
using Google.Android.Material.Snackbar;
using MyLibrary.Activities;
using MyLibrary.Managers;
using Java.Interop;
using Java.Lang;
using MyLibrary.Helpers;
using Acr.UserDialogs;
using Innovative.MyLibrary.Services;
using System.Linq;

namespace MyLibrary.Helpers
{
    static class MsgHelper
    {
        /// <summary>
        /// Resolved from the container on each access rather than stored, so each call gets
        /// whatever instance the container's registration provides.
        /// </summary>
        static SnackBarQueueManager SnackBarQueueManager
        {
            get { return DependencyContainer.Container.Resolve<SnackBarQueueManager>(); }
        }

        internal static void ClearSnackBarQueue()
        {
            SnackBarQueueManager.ClearQueue();
        }

        /// <summary>
        /// Action receives true for the OK button and false for the cancel button, each posted back
        /// to the UI thread. Closing by back press or an outside tap hits neither button, so action
        /// is not invoked.
        /// </summary>
        internal static void ShowNotification(string title, string msg, string cancelText, string okText, System.Action<bool> action)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.RunOnUiThread(() =>
                {
                    var currentTopActivity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
                    // A finishing activity gets no dialog, so in that case action is never called.
                    if (currentTopActivity.IsFinishing)
                        return;
                    var builder = new AlertDialog.Builder(currentTopActivity);

                    var customTitle = (LinearLayout)currentTopActivity.LayoutInflater.Inflate(Resource.Layout.layout_custom_simple_dialog, null);
                    var textTitle = customTitle.FindViewById<TextView>(Resource.Id.textTitle);
                    // A null title keeps the layout's default title text, but the layout is still
                    // set as the custom title.
                    if (title != null)
                    {
                        textTitle?.SetText(title, TextView.BufferType.Normal);
                    }
                    builder.SetMessage(msg);
                    builder.SetCustomTitle(customTitle);

                    builder.SetPositiveButton(okText,
                        (sender, args) =>
                            {
                                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.RunOnUiThread(() => { action?.Invoke(true); });
                            });

                    builder.SetNegativeButton(cancelText,
                        (sender, args) =>
                            {
                                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.RunOnUiThread(() => { action?.Invoke(false); });
                            });

                    // Checked again right before Show, after the dialog has been built.
                    if (currentTopActivity.IsFinishing)
                        return;

                    builder.Show();
                });
        }


        internal static void ShowAlertMessage(string msg, string okText = null, string title = null)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.RunOnUiThread(() =>
            {
                var currentTopActivity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
                if (currentTopActivity.IsFinishing)
                    return;
                var builder = new AlertDialog.Builder(currentTopActivity);

                var customTitle = (LinearLayout)currentTopActivity.LayoutInflater.Inflate(Resource.Layout.layout_custom_simple_dialog, null);
                var textTitle = customTitle.FindViewById<TextView>(Resource.Id.textTitle);

                // Here a null title means no custom title is set at all, unlike ShowNotification.
                if (title != null)
                {
                    textTitle?.SetText(title, TextView.BufferType.Normal);
                    builder.SetCustomTitle(customTitle);
                }
                else
                    textTitle.Visibility = ViewStates.Invisible;

                builder.SetMessage(msg);

                // A null okText falls back to the app's standard OK string.
                builder.SetPositiveButton(okText ?? currentTopActivity.GetString(Resource.String.okText),
                    (sender, args) =>
                    {
                        Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.RunOnUiThread(() =>{});
                    });  

                if (currentTopActivity.IsFinishing) 
                    return;

                builder.Show();
            });
        }

        /// <summary>
        /// The returned task completes when the dialog is closed, or at once if it cannot be shown,
        /// so awaiting it holds the caller until the user answers.
        /// </summary>
        internal static Task ShowAlertMessageAsync(string msg, string okText = null, string title = null)
        {
            // Completed on every exit path: a finishing activity, the OK button and any dismissal.
            // TrySetResult makes the second completion, after OK followed by dismiss, a no-op.
            var completionSource = new TaskCompletionSource<bool>();

            // A cold Task that is started below only to post the dialog work to the UI thread, so
            // the method returns the pending task at once.
            var task = new Task(() =>
                                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.RunOnUiThread(() =>
                                                        {
                                                            var currentTopActivity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
                                                            if (currentTopActivity.IsFinishing)
                                                            {
                                                                completionSource.TrySetResult(true);
                                                                return;
                                                            }
                                                            var builder = new AlertDialog.Builder(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity);

                                                            var customTitle = (LinearLayout)Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.LayoutInflater.Inflate(Resource.Layout.layout_custom_simple_dialog, null);
                                                            var textTitle = customTitle.FindViewById<TextView>(Resource.Id.textTitle);

                                                            if (title != null)
                                                            {
                                                                textTitle?.SetText(title, TextView.BufferType.Normal);
                                                            }

                                                            builder.SetMessage(msg);
                                                            builder.SetCustomTitle(customTitle);
                                                            
                                                            builder.SetPositiveButton(okText ?? Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.GetString(Resource.String.okText),
                                                                                        (sender, args) =>
                                                                                            {
                                                                                                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.RunOnUiThread(() => { completionSource.TrySetResult(true); });
                                                                                            });
                                                            // Covers closing by back press or an outside tap,
                                                            // which do not hit the OK button.
                                                            builder.SetOnDismissListener(new OnDismissListener(() => completionSource.TrySetResult(true)));
                                                            if (currentTopActivity.IsFinishing)
                                                            {
                                                                completionSource.TrySetResult(true);
                                                                return;
                                                            }

                                                            builder.Show();
                                                    }));
            task.Start();

            return completionSource.Task;
        }

        internal static void ShowSuccessMessage(string msg)
        {
            ShowToast(msg);
        }

        internal static void ShowErrorMessage(string msg, System.Action action = null)
        {
            ShowToast(msg, null, null, null, action, Resource.Drawable.ic_info);
        }

        /// <summary>
        /// Builds a snackbar with an optional leading icon and action, then queues it. Defaults are
        /// the app context, the theme colours, 3000 ms and the dismiss string as the action
        /// caption.
        /// </summary>
        internal static void ShowToast(string msg,
                                        TimeSpan? time = null,
                                        Color? backColor = null,
                                        Color? textColor = null,
                                        System.Action action = null,
                                        int iconResourceId = -1,
                                        Context context = null,
                                        string actionText = null)
        {
            var ctx = context ?? BaseActivity.AppContext;
            var defaultBackColor = ColorHelper.GetColor(ctx, Resource.Color.iLanguage_color);
            var defaultTextColor = ColorHelper.GetColor(ctx, Resource.Color.white);
            var actionTextColor = ColorHelper.GetColor(ctx, Resource.Color.fine_middle_blue);
            var actionTextValue = actionText ?? ctx.GetString(Resource.String.dismissButton);

            // The snackbar is anchored to the current activity's content root, while colours and
            // strings come from ctx.
            var view = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.FindViewById(Android.Resource.Id.Content);
            var spannable = new SpannableStringBuilder();
            if (iconResourceId != -1)
            {
                // Two spaces are appended and the image span covers only the first, range 0 to 1
                // on the empty builder, leaving the second as a gap before the message.
                spannable.Append("  ");
                spannable.SetSpan(new ImageSpan(ctx, iconResourceId), spannable.Length() -2, spannable.Length() -1, default(SpanTypes));
            }
            spannable.Append(msg);

            var snackBar = Google.Android.Material.Snackbar.Snackbar.Make(view,
                                                spannable,
                                                time == null ? 3000 : (int)time.Value.TotalMilliseconds);
            snackBar.View.SetBackgroundColor(backColor ?? defaultBackColor);
            snackBar.View.FindViewById<TextView>(Resource.Id.snackbar_text).SetTextColor(textColor ?? defaultTextColor);
            snackBar.View.FindViewById<TextView>(Resource.Id.snackbar_text).SetMaxLines(3);
            if (action != null)
            {
                Action<View> localOnClickAction = delegate (View v)
                {
                    action();
                };
                snackBar.SetAction(actionTextValue, localOnClickAction);
                snackBar.SetActionTextColor(actionTextColor);
                // With an action attached the duration becomes 5000 ms, replacing any time passed
                // in.
                snackBar.SetDuration(5000);
            }

            // Display is left to the queue manager; Show is called after every add.
            SnackBarQueueManager.AddToQueue(snackBar);
            SnackBarQueueManager.Show();
        }

        internal static void ShowLoading(string msg = null)
        {
            if (string.IsNullOrWhiteSpace(msg))
            {
                // A null, empty or whitespace message is replaced with the localized loading text.
                msg = BaseActivity.AppContext.GetString(Resource.String.Loading);
            }
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.RunOnUiThread(() =>
            {
                UserDialogs.Instance.ShowLoading(msg);
            });
        }

        /// <summary>
        /// Callable from any thread, as ShowLoading is.
        /// </summary>
        internal static void HideLoading()
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.RunOnUiThread(() =>
            {
                UserDialogs.Instance.HideLoading();
            });
        }

        /// <summary>
        /// Adapts a managed Action to the Java dismiss-listener interface; deriving from
        /// Java.Lang.Object lets the Android runtime call it.
        /// </summary>
        private sealed class OnDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
        {
            private readonly System.Action action;

            public OnDismissListener(System.Action action)
            {
                this.action = action;
            }

            public void OnDismiss(IDialogInterface dialog)
            {
                action();
            }

        }
    }
}
