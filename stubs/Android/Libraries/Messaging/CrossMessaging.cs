// Stands in for Plugin.Messaging (Xam.Plugins.Messaging): the phone dialler and e-mail, handed to the device as intents.
using Android.Content;

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        public static Messaging Current { get; } = new Messaging();
    }

    public class Messaging
    {
        public PhoneDialer PhoneDialer { get; } = new PhoneDialer();

        public EmailMessenger EmailMessenger { get; } = new EmailMessenger();
    }

    public class PhoneDialer
    {
        /// <summary>
        /// Always true here, unlike the plugin, which checks whether the device can place calls.
        /// </summary>
        public bool CanMakePhoneCall => true;

        public void MakePhoneCall(string number) =>
            Android.App.Application.Context.StartActivity(new Intent(Intent.ActionDial, Android.Net.Uri.Parse("tel:" + number)));
    }

    public class EmailMessenger
    {
        public bool CanSendEmail => true;

        public void SendEmail(string to) =>
            Android.App.Application.Context.StartActivity(new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("mailto:" + to)));
    }
}
