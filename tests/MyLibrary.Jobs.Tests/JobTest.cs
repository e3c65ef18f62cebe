using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using PhoneApp;
using Xunit;
using ZXing;
using ZXing.Common;

// One device runs at a time in a process, so the jobs run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyLibrary.Jobs.Tests
{
    /// <summary>
    /// A job as a user runs it: the app started as examples/PhoneApp starts it (a fresh server and device for each test),
    /// fed commands on the device console.
    /// </summary>
    public abstract class JobTest : IAsyncLifetime
    {
        protected Host Host { get; private set; }

        protected LibraryServer.Store Store => Host.Server.Store;

        /// <summary>The screen the last command left.</summary>
        protected string Screen { get; private set; }

        public async Task InitializeAsync()
        {
            Host = await Host.StartAsync();
            Screen = Host.Device.Start();
        }

        public async Task DisposeAsync() => await Host.DisposeAsync();

        /// <summary>Runs the commands in turn; returns the screen the last one left.</summary>
        protected string Do(params string[] commands)
        {
            foreach (var command in commands)
                Screen = Host.Device.Execute(command);
            return Screen;
        }

        /// <summary>
        /// Lets time pass, half a second at a time and up to ten seconds, until the screen shows the text: snackbars
        /// queue behind the one shown.
        /// </summary>
        protected string WaitFor(string text)
        {
            for (var i = 0; i < 20 && !Screen.Contains(text); i++)
                Do("wait 500");
            return Screen;
        }

        /// <summary>Accepts the licence and chooses the library whose name starts with the given text.</summary>
        protected string ChooseLibrary(string name = "Riverside") =>
            Do("tap licenseAcceptButton", "type librarySearchEditText " + name, "item libraryListView 0");

        /// <summary>
        /// Chooses the library and signs in with the card and PIN on its sign-in screen, answering the question a secured
        /// account asks; a sign-in that succeeds leaves the dashboard.
        /// </summary>
        protected string SignIn(string card = "21234000000001", string pin = "1234", string library = "Riverside")
        {
            ChooseLibrary(library);
            Do("type BarcodeEditText " + card, "type PinEditText " + pin, "tap SignInButton");
            return AnswerTheSecuredAccountQuestion();
        }

        /// <summary>Answers the question a secured account is asked after signing in, if it is open.</summary>
        protected string AnswerTheSecuredAccountQuestion() => Screen.Contains("[Yes]") ? Do("tap \"Yes\"") : Screen;

        /// <summary>Closes the app and starts it again on the same device and server; returns the first screen.</summary>
        protected string Restart() => Screen = Host.Restart();

        /// <summary>The sign-in sessions the server holds for the card.</summary>
        protected int Sessions(string card = "21234000000001")
        {
            lock (Store)
                return Store.AccessTokens.Values.Count(s => s.Card == card);
        }

        /// <summary>Shows the camera a PGM image of the barcode, made with ZXing.Net's writer.</summary>
        protected string Scan(BarcodeFormat format, string code)
        {
            var pixels = new BarcodeWriterPixelData { Format = format, Options = new EncodingOptions { Width = 400, Height = 120, Margin = 20 } }.Write(code);
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, Encoding.ASCII.GetBytes($"P5\n{pixels.Width} {pixels.Height}\n255\n")
                    .Concat(pixels.Pixels.Where((_, i) => i % 4 == 0)).ToArray());
                return Do("scan " + file);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
