/*
 * Scans a book barcode with the camera and routes the decoded value. OnCreate finds the views,
 * waits half a second, then checks camera permission. Once permission is granted, either straight
 * away or through OnRequestPermissionsResult, ScanUsingCamera creates the Scanner once, configures
 * the barcode SDK and starts scanning inside _scanningRectangle. The SDK calls back into
 * barcodeDetected, which normalises the text by decoding Telepen codes and cutting it to 13
 * characters. It then opens ISBN results, asks about a UPC code, or reports an unknown code and
 * scans again. Flash state lives in _isFlashOn and is applied through ToggleFlashIcon, which also
 * swaps the button icon; click handlers are attached in OnSubscribe and removed in OnUnsubscribe.
 */
using System;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;
using static Innovative.MyLibrary.Domain.Resourses.Consts;
using Innovative.MyLibrary.Validators;
using MyLibrary.Helpers;
using MWBarcodeScanner;
using ZXing.Mobile;
using Result = MWBarcodeScanner.MWResult;
using ScanBase = AndroidX.AppCompat.App.AppCompatActivity;

namespace MyLibrary.Activities
{
    /// <summary>
    /// NoHistory removes this activity from the back stack once the user leaves it, so returning
    /// from the results or manual entry screens does not come back here.
    /// </summary>
    [Activity(Label = "Scan Book", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation, NoHistory = true)]
    public class ScanBookCameraActivity : BaseLibraryActivity, IScanSuccessCallback, ActivityCompat.IOnRequestPermissionsResultCallback
    {

        private ImageButton _flashButton;
        private ImageButton _scanManuallyButton;
        private ImageButton _helpButton;

        private LinearLayout _permissionView;
        private Button _permissionRequestButton;

        private Scanner _scanner;

        /// <summary>
        /// Written only by the ToggleFlashIcon setter; OnPause reads it to decide whether the
        /// scanner's torch must be switched off.
        /// </summary>
        private bool _isFlashOn;

        /// <summary>
        /// Region handed to ScanInView on every scan start; _rectFull_1D below is the per-code-type
        /// scanning rect set in ConfigureScanner.
        /// </summary>
        private readonly RectangleF _scanningRectangle = new RectangleF(0, 13, 100, 78);
        private readonly RectangleF _rectFull_1D = new RectangleF(35, 0, 30, 100);

        /// <summary>
        /// Accepts digits with at most one trailing X, for example "0123456789" or "012345678X"; a
        /// Telepen text that matches and is longer than 9 characters is used as it stands.
        /// </summary>
        private static Regex _regex = new Regex("^[0-9]+X?$");

        /// <summary>
        /// A result.type equal to this value sends decoding through GetBarcodeFromTelepenType
        /// instead of using result.text directly.
        /// </summary>
        private const int TelepenResultType = 37;

        /// <summary>
        /// Ties both RequestPermissions calls to OnRequestPermissionsResult; results with any other
        /// code are passed to the base class.
        /// </summary>
        private readonly int _requestCameraCode = 115;
        protected override int LayoutResource => Resource.Layout.ActivityScanBookCamera;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            Title = GetString(Resource.String.activity_title_isbn_scanner);

            base.OnCreate(savedInstanceState);

            MobileBarcodeScanner.Initialize(Application);

            _flashButton = FindViewById<ImageButton>(Resource.Id.flashToggleButton);
            _scanManuallyButton = FindViewById<ImageButton>(Resource.Id.barcodeEntryButton);
            _helpButton = FindViewById<ImageButton>(Resource.Id.helpButton);

            _permissionView = FindViewById<LinearLayout>(Resource.Id.permissionRationalView);
            _permissionRequestButton = FindViewById<Button>(Resource.Id.cameraPermissionRequestButton);

            // OnCreate is async void, so it returns to the framework at this await and the
            // lifecycle, including OnResume, carries on before the permission check runs.
            await Task.Delay(500);

            CheckCameraPermissions();

        }

        /// <summary>
        /// Detaching in OnUnsubscribe uses the same method references, so each subscribe and
        /// unsubscribe pair leaves no duplicate click handlers behind.
        /// </summary>
        protected override void OnSubscribe()
        {
            base.OnSubscribe();
            _flashButton.Click += BarcodeScannerFlashButton_Click;
            _scanManuallyButton.Click += ScanManuallyButton_Click;
            _helpButton.Click += HelpButton_Click;
            _permissionRequestButton.Click += PermissionRequestButton_Click;
        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();
            _flashButton.Click -= BarcodeScannerFlashButton_Click;
            _scanManuallyButton.Click -= ScanManuallyButton_Click;
            _helpButton.Click -= HelpButton_Click;
            _permissionRequestButton.Click -= PermissionRequestButton_Click;
        }

        private void PermissionRequestButton_Click(object sender, EventArgs e)
        {
            RequestCameraPermission();
        }

        /// <summary>
        /// Used by the button in the rationale view; CheckCameraPermissions makes the same request
        /// inline when no rationale is needed.
        /// </summary>
        private void RequestCameraPermission()
        {
            string[] requestPermissions = { Manifest.Permission.Camera };
            ActivityCompat.RequestPermissions(this, requestPermissions, _requestCameraCode);
        }

        /// <summary>
        /// Forces the flash state to off each time the activity resumes; while _scanner is still
        /// null this only resets the icon.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            ToggleFlashIcon = false;
        }

        protected override void OnPause()
        {
            base.OnPause();

            // The scanner's toggleFlash is called only while the flash is recorded as on, and the
            // state is then forced to off before the activity is paused.
            if (_isFlashOn && _scanner != null)
            {
                _scanner?.toggleFlash();
            }

            ToggleFlashIcon = false;
        }

        /// <summary>
        /// Has three outcomes: before Android M or with permission already granted, scanning starts
        /// at once; after an earlier denial, the rationale view is shown; otherwise the system
        /// dialog is opened and its answer arrives in OnRequestPermissionsResult.
        /// </summary>
        private void CheckCameraPermissions()
        {
            //if we are before the M release, we don't need to check for permissions ...
            if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                ScanUsingCamera();
            }
            else if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.Camera) == Permission.Granted)
            {
                ScanUsingCamera();
            }
            else
            {

                string[] requestPermissions = { Manifest.Permission.Camera };

                if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.Camera))
                {
                    //if the user has previously denied giving the app permission - explain to them that the app requires it and allow them to go to settings
                    ShowCameraRequestPermissionRationale();


                }
                else
                {
                    //otherwise - simply display the request dialog
                    ActivityCompat.RequestPermissions(this, requestPermissions, _requestCameraCode);

                }
            }
        }

        #region UI changes for permission

        private void ShowCameraRequestPermissionRationale()
        {
            _permissionView.Visibility = ViewStates.Visible;
        }

        private void HideCameraRequestPermissionRationale()
        {
            _permissionView.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Only a single granted entry counts as success; an empty grantResults array, as with a
        /// cancelled request, takes the else branch and shows the rationale view.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == _requestCameraCode)
            {
                //received the response from the camera permission request
                if (grantResults.Length == 1 && grantResults[0] == Permission.Granted)
                {
                    //permission was granted
                    HideCameraRequestPermissionRationale();
                    ScanUsingCamera();

                }
                else
                {
                    //permission wasn't granted. Make sure the permission request dialog will appear for the next request
                    ShowCameraRequestPermissionRationale();

                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

        #endregion

        #region ScanningRegion

        /// <summary>
        /// Sets the SDK's global options before every scan start: registration, level 2, the
        /// enabled code types, vertical direction, the same scanning rect for each type, and a
        /// minimum length of 5 for the listed types.
        /// </summary>
        private void ConfigureScanner()
        {
            BarcodeConfig.MWB_registerSDK(Keys.Manatee, global::Android.App.Application.Context);	// Registering using string

            BarcodeConfig.MWB_setLevel(2);

            BarcodeConfig.MWB_setActiveCodes(BarcodeConfig.MWB_CODE_MASK_25 | BarcodeConfig.MWB_CODE_MASK_39 |
                                             BarcodeConfig.MWB_CODE_MASK_93 | BarcodeConfig.MWB_CODE_MASK_128 |
                                             BarcodeConfig.MWB_CODE_MASK_AZTEC | BarcodeConfig.MWB_CODE_MASK_DM |
                                             BarcodeConfig.MWB_CODE_MASK_EANUPC | BarcodeConfig.MWB_CODE_MASK_PDF |
                                             BarcodeConfig.MWB_CODE_MASK_QR | BarcodeConfig.MWB_CODE_MASK_CODABAR |
                                             BarcodeConfig.MWB_CODE_MASK_RSS | BarcodeConfig.MWB_CODE_MASK_MAXICODE |
                                             BarcodeConfig.MWB_CODE_MASK_TELEPEN | BarcodeConfig.MWB_CODE_MASK_POSTAL);
            BarcodeConfig.MWB_setDirection(BarcodeConfig.MWB_SCANDIRECTION_VERTICAL);

            // In Android it is set for each codetype separately
            BarcodeConfig.MWBsetScanningRect(BarcodeConfig.MWB_CODE_MASK_25, _rectFull_1D);
            BarcodeConfig.MWBsetScanningRect(BarcodeConfig.MWB_CODE_MASK_39, _rectFull_1D);
            BarcodeConfig.MWBsetScanningRect(BarcodeConfig.MWB_CODE_MASK_93, _rectFull_1D);
            BarcodeConfig.MWBsetScanningRect(BarcodeConfig.MWB_CODE_MASK_128, _rectFull_1D);
            BarcodeConfig.MWBsetScanningRect(BarcodeConfig.MWB_CODE_MASK_AZTEC, _rectFull_1D);
            BarcodeConfig.MWBsetScanningRect(BarcodeConfig.MWB_CODE_MASK_DM, _rectFull_1D);
            BarcodeConfig.MWBsetScanningRect(BarcodeConfig.MWB_CODE_MASK_EANUPC, _rectFull_1D);
            BarcodeConfig.MWBsetScanningRect(BarcodeConfig.MWB_CODE_MASK_PDF, _rectFull_1D);
            BarcodeConfig.MWBsetScanningRect(BarcodeConfig.MWB_CODE_MASK_QR, _rectFull_1D);
            BarcodeConfig.MWBsetScanningRect(BarcodeConfig.MWB_CODE_MASK_RSS, _rectFull_1D);
            BarcodeConfig.MWBsetScanningRect(BarcodeConfig.MWB_CODE_MASK_CODABAR, _rectFull_1D);
            BarcodeConfig.MWBsetScanningRect(BarcodeConfig.MWB_CODE_MASK_DOTCODE, _rectFull_1D);
            BarcodeConfig.MWBsetScanningRect(BarcodeConfig.MWB_CODE_MASK_MAXICODE, _rectFull_1D);
            BarcodeConfig.MWBsetScanningRect(BarcodeConfig.MWB_CODE_MASK_POSTAL, _rectFull_1D);
            BarcodeConfig.MWBsetScanningRect(BarcodeConfig.MWB_CODE_MASK_TELEPEN, _rectFull_1D);

            // Minimum barcode lengths
            BarcodeConfig.MWB_setMinLength(BarcodeConfig.MWB_CODE_MASK_25, 5);
            BarcodeConfig.MWB_setMinLength(BarcodeConfig.MWB_CODE_MASK_MSI, 5);
            BarcodeConfig.MWB_setMinLength(BarcodeConfig.MWB_CODE_MASK_39, 5);
            BarcodeConfig.MWB_setMinLength(BarcodeConfig.MWB_CODE_MASK_CODABAR, 5);
            BarcodeConfig.MWB_setMinLength(BarcodeConfig.MWB_CODE_MASK_11, 5);
            BarcodeConfig.MWB_setMinLength(BarcodeConfig.MWB_CODE_MASK_TELEPEN, 5);
            ScannerActivity.setParserMask(0);
        }

        /// <summary>
        /// The Scanner is created only once and then reused, but its options are reset and the SDK
        /// is reconfigured on every call, so the first start and each restart from
        /// HandleOtherBarcodePassed begin from the same settings.
        /// </summary>
        private void ScanUsingCamera()
        {
            if (_scanner == null)
            {
                _scanner = new Scanner(this);
            }
            _scanner.useFlash = false;
            _scanner.useZoom = false;
            _scanner.useAutoRect = false;
            _scanner.enableBeepSound = false;
            _scanner.flashOnByDefault(false);

            ConfigureScanner();
            StartScanning();
        }

        /// <summary>
        /// Invoked by the scanner through IScanSuccessCallback. With no connectivity or a null
        /// result, it shows an alert and finishes. Otherwise the text is normalised and tried first
        /// as an ISBN, which opens BibResultsActivity with an "IsbnNumber" extra, then as a UPC,
        /// and anything else counts as an unknown code.
        /// </summary>
        public async void barcodeDetected(Result result)
        {
            SendAnalytics("ML_ISBN_SEARCH", $"[{GetAnalyticsScreenName()}].[isbn_search]", "action");
            if (!IsConnected || result == null)
            {
                await MsgHelper.ShowAlertMessageAsync(GetString(Resource.String.global_msg_grade_no_connectivity_title),GetString(Resource.String.global_msg_label_continue), null);
                Finish();
                return;
            }
            var barcode = string.Empty;
            if (result.type == TelepenResultType)
            {
                barcode = GetBarcodeFromTelepenType(result);
            }
            else
            {
                barcode = result.text.ToString(); 
            }
            // Keeps at most 13 characters before validation; for example, a 15-character text
            // keeps only its first 13.
            barcode = barcode.Length > 13 ? barcode.Substring(0, 13) : barcode;

            // A value containing "*" restarts scanning silently, with no message to the user.
            if (barcode.Contains("*"))
            {
                ScanFailedEventHandler();
                return;
            }

            // The ISBN check runs first, so the UPC branch handles only values that the ISBN
            // validator rejects.
            if (IsbnValidator.IsValid(barcode))
            {
              
                var intent = new Intent(this, typeof(BibResultsActivity));
                intent.PutExtra("IsbnNumber", barcode);
                StartActivity(intent);
              }
            else if (UpcValidator.IsValid(barcode))
            {
                await HandleUpcPassedAsync();
            }
            else
            {
                HandleOtherBarcodePassed();
            }
        }

        /// <summary>
        /// Returns the text unchanged when it is longer than 9 characters and matches _regex.
        /// Otherwise it rebuilds the value from the raw bytes: a byte of 27 or more appends (b -
        /// 27) as two digits, a byte from 17 to 26 appends (b - 17) followed by X, and lower bytes
        /// are skipped. For example, the bytes 124, 20 and 5 give "97", then "3X", then nothing,
        /// for a result of "973X".
        /// </summary>
        private string GetBarcodeFromTelepenType(Result result)
        {
            var text = result.text.ToString();
            if (text.Length > 9 && _regex.IsMatch(text))
            {
                return text;
            }
            var sb = new StringBuilder();
            for (var i = 0; i < result.bytesLength; i++)
            {
                if (result.bytes[i] >= 27)
                    sb.AppendFormat("{0:D2}", result.bytes[i] - 27);
                else if (result.bytes[i] >= 17)
                    sb.AppendFormat("{0:D}X", result.bytes[i] - 17);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Sends an "isbn_scan" analytics event on each start, so rescans are counted as well.
        /// </summary>
        private void StartScanning()
        {
            SendAnalytics("ML_ISBN_SEARCH", $"[{GetAnalyticsScreenName()}].[isbn_scan]", "action");
            _scanner.ScanInView(this, _scanningRectangle);
        }

        /// <summary>
        /// Closes the current scanner view and starts a new scan on the same _scanner instance.
        /// </summary>
        private void ScanFailedEventHandler()
        {
            _scanner?.closeScanner();
            StartScanning();
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Closes the scanner before manual entry starts.
        /// </summary>
        private void ScanManuallyButton_Click(object sender, EventArgs e)
        {
            _scanner?.closeScanner();
            var scanManuallyIntent = new Intent(this, typeof(ScanBookManuallyActivity));
            StartActivity(scanManuallyIntent);
        }

        private void BarcodeScannerFlashButton_Click(object sender, EventArgs e)
        {
            ToggleFlashIcon = !ToggleFlashIcon;
        }

        /// <summary>
        /// The setter stores the state and applies the torch through CameraManager only once a
        /// scanner exists, while the icon is updated every time.
        /// </summary>
        private bool ToggleFlashIcon
        {
            get => _isFlashOn;
            set
            {

                _isFlashOn = value;

                if (_scanner != null)
                    CameraManager.get().setTorch(_isFlashOn);

                _flashButton.SetImageResource(_isFlashOn ? Resource.Drawable.ic_flash_on : Resource.Drawable.ic_flash_off);
            }

        }


        private void HelpButton_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(HelpWithScanningActivity));
        }

        /// <summary>
        /// When the launching intent carries IsGoToDashboardKey set to true, it navigates to the
        /// dashboard and then still runs the default back handling.
        /// </summary>
        public override void OnBackPressed()
        {
            bool isGoToDashboard = Intent.GetBooleanExtra(Strings.IsGoToDashboardKey, false);
            if (isGoToDashboard)
            {
                GoToDashboard();
            }
            base.OnBackPressed();
        }

        #endregion

        #region Errors Handling

        /// <summary>
        /// Awaits the user's choice in a confirm dialog before deciding whether to show help or
        /// scan again.
        /// </summary>
        private async Task HandleUpcPassedAsync()
        {
            var result = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(GetString(Resource.String.global_msg_upc_not_supported), null, GetString(Resource.String.global_msg_label_continue), GetString(Resource.String.global_msg_grade_scan_another), default);
            // The positive button ("continue") opens scanning help; the other button rescans.
            if (result)
            {
                HelpButton_Click(null, null);
            }
            else
            {
                ScanFailedEventHandler();
            }
        }
        /// <summary>
        /// Turns the flash off, shows the error, and after 500 ms reruns ScanUsingCamera on the UI
        /// thread, which also resets the scanner options and the SDK configuration; unlike
        /// ScanFailedEventHandler, it does not call closeScanner first.
        /// </summary>
        private void HandleOtherBarcodePassed()
        {
            ToggleFlashIcon = false;
            MsgHelper.ShowErrorMessage(GetString(Resource.String.global_msg_unknow_barcode_scanned), null);
            new Handler().PostDelayed(() => { RunOnUiThread(ScanUsingCamera); }, 500);
    }

        #endregion


        /// <summary>
        /// The action bar's home button goes through OnBackPressed, so the dashboard extra is
        /// handled the same way; the base result is still returned.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;
            if (id == Android.Resource.Id.Home)
            {
                OnBackPressed();
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
