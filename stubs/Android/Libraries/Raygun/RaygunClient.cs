// Stands in for Mindscape.Raygun4Net (crash reporting): each call writes a line to standard error; nothing is sent.
using System;
using System.Collections;
using System.Collections.Generic;
using Mindscape.Raygun4Net.Messages;

namespace Mindscape.Raygun4Net
{
    public class RaygunClient
    {
        public static RaygunClient Current { get; private set; }

        public RaygunIdentifierMessage UserInfo { get; set; }

        public static void Attach(string apiKey)
        {
            Current = new RaygunClient();
            Console.Error.WriteLine("raygun: attached");
        }

        public void AttachCrashReporting() => Console.Error.WriteLine("raygun: crash reporting");

        public void AttachPulse(Android.App.Activity mainActivity) => Console.Error.WriteLine("raygun: pulse");

        public void SendInBackground(Exception exception, IList<string> tags, IDictionary userCustomData) =>
            Console.Error.WriteLine($"raygun: {exception?.GetType().Name}: {exception?.Message} [{string.Join(", ", tags ?? new List<string>())}]");
    }
}

namespace Mindscape.Raygun4Net.Messages
{
    public class RaygunIdentifierMessage
    {
        /// <summary>
        /// The user argument is ignored, so Identifier stays null, unlike Raygun4Net, which sets
        /// Identifier from it.
        /// </summary>
        public RaygunIdentifierMessage(string user) { }

        public bool IsAnonymous { get; set; }

        public string Identifier { get; set; }

        public string FirstName { get; set; }
    }
}
