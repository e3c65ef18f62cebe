using System;
using Android.App;
using Android.Content;

namespace MyLibrary.Factories
{
    public static class AlertFactory
    {
        /// <summary>
        /// An alert with a title, a message and one button that runs onOk.
        /// </summary>
        public static AlertDialog GetAlert(Context context, string title, string message, string okText, EventHandler<DialogClickEventArgs> onOk)
        {
            return new AlertDialog.Builder(context)
                .SetTitle(title)
                .SetMessage(message)
                .SetPositiveButton(okText, onOk)
                .Create();
        }
    }
}
