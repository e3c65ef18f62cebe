/*
 * Opens the camera scanner for library card sign-in and hands the scanned text back to the
 * activity that started it. OnCreate binds the flash button and permission panel, waits, then runs
 * the camera permission checks. Those checks either start scanning at once, show the rationale
 * panel, or ask the system, and OnRequestPermissionsResult picks the path up again.
 * ScanUsingCamera creates one Scanner, applies ConfigureScanner's SDK settings and shows the
 * preview; barcodeDetected then returns accepted types with Result.Ok and offers a retry for
 * others. Flash state lives in _isFlashOn and is forced off on pause and resume.
 */
using System;
using System.Drawing;
using Akavache;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using MWBarcodeScanner;
namespace MyLibrary.Activities
{
	[Activity(Label = "Sign In", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation)]
    public class LibrarySignInScannerActivity : BaseLibraryActivity, IScanSuccessCallback
    {
        /// <summary>
        /// Preview area passed to ScanInView, read as x, y, width, height: full width, starting 13
        /// down and 78 tall, so its lower edge sits at 13 + 78 = 91.
        /// </summary>
        private readonly RectangleF _scanningRectangle = new RectangleF(0f, 13f, 100f, 78f);
        /// <summary>
        /// Decoding area given to every code family in ConfigureScanner: x 35 and width 30 put it
        /// between 35 and 65, centred on 50, across the full height of 100.
        /// </summary>
        private readonly RectangleF _rectFull_1D = new RectangleF(35, 0, 30, 100);
        /// <summary>
        /// Request code sent with the camera permission request; OnRequestPermissionsResult acts
        /// only on this code and hands any other to the base class.
        /// </summary>
        private readonly int _requestCameraCode = 115;
        private ImageButton _flashButton;
        private LinearLayout _permissionView;
        private Button _permissionRequestButton;
        private Scanner _scanner;
        /// <summary>
        /// Backing state for ToggleFlashIcon, also read by OnPause to decide whether the scanner's
        /// flash has to be toggled.
        /// </summary>
        private bool _isFlashOn;

        protected override int LayoutResource
        {
            get { return Resource.Layout.LibraryBarcodeScannerLayout; }
        }

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            Title = GetString(Resource.String.my_account_sign_in);
            base.OnCreate(savedInstanceState);

            _flashButton = FindViewById<ImageButton>(Resource.Id.buttonBarcodeScannerFlash);
            _permissionView = FindViewById<LinearLayout>(Resource.Id.includeScannerPermissionRationale);
            _permissionRequestButton = FindViewById<Button>(Resource.Id.scannerPermissionRequestButton);

            // Wait sometime cause there seems to be some conflict between plugins if you try to grab the
            // camera permissions to early in the act lifecycle
            await System.Threading.Tasks.Task.Delay(500);

            // Runs only after the delay, so the permission checks and the first scan start half a
            // second after the views above are bound.
            CheckCameraPermissions();
        }

        protected override void OnSubscribe()
        {
            base.OnSubscribe();

            _flashButton.Click += BarcodeScannerFlashButton_Click;
            _permissionRequestButton.Click += PermissionRequestButton_Click;
        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();

            _flashButton.Click -= BarcodeScannerFlashButton_Click;
            _permissionRequestButton.Click -= PermissionRequestButton_Click;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Resetting through the property, not the field, also swaps the button image and, once
            // a scanner exists, sets the torch off, so the screen always comes back with flash
            // off.
            ToggleFlashIcon = false;
        }

        protected override void OnPause()
        {
            base.OnPause();

            // toggleFlash is called only while flash is on; setting ToggleFlashIcon to false
            // afterwards also sets the torch off and resets the icon.
            if (_isFlashOn)
            {
                _scanner?.toggleFlash();
            }

            ToggleFlashIcon = false;
        }

        #region flash

        /// <summary>
        /// Setter keeps _isFlashOn, the camera torch and the button image in step. The torch call
        /// is skipped until ScanUsingCamera has created _scanner, but the state and image still
        /// change, so a tap before scanning starts flips the icon without lighting anything.
        /// </summary>
        private bool ToggleFlashIcon
        {
            get
            {
                return _isFlashOn;
            }
            set
            {
                _isFlashOn = value;

                if (_scanner != null)
                {
                    CameraManager.get().setTorch(_isFlashOn);
                }

                _flashButton.SetImageResource(_isFlashOn ? Resource.Drawable.flashoff : Resource.Drawable.flashon);
            }
        }

        private void BarcodeScannerFlashButton_Click(object sender, EventArgs e)
        {
            ToggleFlashIcon = !ToggleFlashIcon;
        }

        #endregion

        #region scanner configuration

        /// <summary>
        /// Scanner callback with the decoded result. A null result closes the activity without
        /// calling SetResult. A result of one of the listed types returns its text to the caller,
        /// and any other type keeps the activity open behind a dialog.
        /// </summary>
        public void barcodeDetected(MWResult result)
        {
            if (result == null)
            {
                Finish();
                return;
            }

            if (result != null)
            {
                // Only these six type values are accepted; any other value falls through to the
                // dialog below.
                if (result.type == 15 ||
                    result.type == 16 ||
                    result.type == 2 ||
                    result.type == 17 ||
                    result.type == 11 ||
                    result.type == 18)
                {
                    var barcodeText = result.text.ToString();

                    // The intent serves only as the result payload for SetResult; the caller reads
                    // the scanned text from the "barcodeText" extra.
                    var intent = new Intent(this, typeof(LibrarySignInActivity));
                    intent.PutExtra("barcodeText", barcodeText);
                    SetResult(Result.Ok, intent);

                    Finish();
                    return;
                }
            }

            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetTitle(GetString(Resource.String.library_card_barcode_invalid));
            builder.SetMessage(GetString(Resource.String.library_card_barcode_unrecognized));
            // The positive button closes the scanner without a result; the negative button runs
            // ScanUsingCamera again on the same Scanner.
            builder.SetPositiveButton(GetString(Resource.String.error_scan_try_again), (sender, e) =>
            {
                Finish();
            });
            builder.SetNegativeButton(GetString(Resource.String.action_retry), (s, e) =>
            {
                ScanUsingCamera();
            });
            var dialog = builder.Show();
        }

        /// <summary>
        /// Configures the underlying MW SDK
        /// </summary>
        private void ConfigureScanner()
        {
            // Registration comes before the other BarcodeConfig calls here. These are static
            // calls, not tied to _scanner, and ScanUsingCamera reapplies them before every scan.
            var key = BarcodeConfig.MWB_registerSDK(Innovative.MyLibrary.Domain.Resourses.Consts.Keys.Manatee, Application.Context);

            BarcodeConfig.MWB_setLevel(2);
            // The masks are OR-ed so all listed families are enabled together; barcodeDetected
            // still rejects types outside its own list.
            BarcodeConfig.MWB_setActiveCodes(BarcodeConfig.MWB_CODE_MASK_25
                | BarcodeConfig.MWB_CODE_MASK_39
                | BarcodeConfig.MWB_CODE_MASK_93
                | BarcodeConfig.MWB_CODE_MASK_128
                | BarcodeConfig.MWB_CODE_MASK_AZTEC
                | BarcodeConfig.MWB_CODE_MASK_DM
                | BarcodeConfig.MWB_CODE_MASK_EANUPC
                | BarcodeConfig.MWB_CODE_MASK_PDF
                | BarcodeConfig.MWB_CODE_MASK_QR
                | BarcodeConfig.MWB_CODE_MASK_CODABAR
                | BarcodeConfig.MWB_CODE_MASK_RSS
                | BarcodeConfig.MWB_CODE_MASK_MAXICODE
                | BarcodeConfig.MWB_CODE_MASK_POSTAL
                | BarcodeConfig.MWB_CODE_MASK_TELEPEN);

            BarcodeConfig.MWB_setDirection(BarcodeConfig.MWB_SCANDIRECTION_VERTICAL);
            // In 1D barcode it is better to use narrow  rectangle in the center of the image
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
        }

        /// <summary>
        /// Can run more than once: after permission is granted, or from the dialog's retry button.
        /// The Scanner is created on the first call only and then reused, while its options and the
        /// SDK configuration are applied every time before ScanInView shows the preview in
        /// _scanningRectangle.
        /// </summary>
        private void ScanUsingCamera()
        {
            if (_scanner == null)
            {
                _scanner = new Scanner(this);
            }

            // The scanner's built-in flash, zoom, auto rectangle and beep are switched off; the
            // torch here is driven by the activity's own button through ToggleFlashIcon.
            _scanner.useFlash = false;
            _scanner.useZoom = false;
            _scanner.useAutoRect = false;
            _scanner.enableBeepSound = false;
            _scanner.flashOnByDefault(false);

            ConfigureScanner();

            _scanner.ScanInView(this, _scanningRectangle);
        }

        /// <summary>
        /// Dialog-click handler that closes the current scan and starts a new one in the same
        /// preview area; the null checks make it do nothing before a Scanner exists.
        /// </summary>
        private void ScanFailedEventHandler(object sender, DialogClickEventArgs e)
        {
            _scanner?.closeScanner();
            _scanner?.ScanInView(this, _scanningRectangle);
        }

        #endregion

        #region camera permissions

        private void PermissionRequestButton_Click(object sender, EventArgs e)
        {
            RequestCameraPermission();
        }

        private void RequestCameraPermission()
        {
            string[] permissions = new string[] { Manifest.Permission.Camera };
            ActivityCompat.RequestPermissions(this, permissions, _requestCameraCode);
        }

        /// <summary>
        /// Order matters here. Devices below Android M, and apps already holding the permission,
        /// scan at once. Otherwise, if the system says a rationale is due, only the panel is shown
        /// and the user must tap its button. The system dialog is raised only when neither case
        /// applies.
        /// </summary>
        private void CheckCameraPermissions()
        {
            // Newer versions using dangerous permissions
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                ScanUsingCamera();
                return;
            }

            // You already have permission - scan
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.Camera) == Permission.Granted)
            {
                ScanUsingCamera();
                return;
            }

            string[] permissions = new string[] { Manifest.Permission.Camera };

            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.Camera))
            {
                ShowCameraRequestPermissionRationale();
                return;
            }

            // Finally just ask the user normally
            ActivityCompat.RequestPermissions(this, permissions, _requestCameraCode);
        }

        private void ShowCameraRequestPermissionRationale()
        {
            _permissionView.Visibility = ViewStates.Visible;
        }

        private void HideCameraRequestPermissionRationale()
        {
            _permissionView.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Only a single granted entry counts as success. A denial and an empty result array both
        /// leave the rationale panel visible, so the user can ask again from its button.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requestCode == _requestCameraCode)
            {
                var view = FindViewById(Resource.Id.webcam_surface);
                if (grantResults.Length == 1
                    && grantResults[0] == Permission.Granted)
                {
                    HideCameraRequestPermissionRationale();
                    ScanUsingCamera();
                }
                else
                {
                    ShowCameraRequestPermissionRationale();
                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

        #endregion
    }
}
