// Stand-in for BarcodeScanner.XF (GoogleVisionBarCodeScanner: CameraView, Methods): there is no
// camera; the phone shows a code through ShowCode, and permission and torch requests are printed.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GoogleVisionBarCodeScanner
{
    public enum BarcodeTypes { QRCode }

    public class BarcodeResult
    {
        public BarcodeTypes BarcodeType { get; set; }
        public string DisplayValue { get; set; }
    }

    public class OnDetectedEventArg : EventArgs
    {
        public List<BarcodeResult> BarcodeResults { get; set; }
    }

    public class CameraView : View
    {
        public static readonly BindableProperty DefaultTorchOnProperty = BindableProperty.Create(nameof(DefaultTorchOn), typeof(bool), typeof(CameraView), false, propertyChanged: (b, o, n) => Methods.Torch((bool)n));
        public static readonly BindableProperty VibrationOnDetectedProperty = BindableProperty.Create(nameof(VibrationOnDetected), typeof(bool), typeof(CameraView), true);
        /// <summary>
        /// AutoStartScanning and RequestedFPS are only stored and never read here, whereas in the
        /// library they start scanning and set the camera frame rate.
        /// </summary>
        public static readonly BindableProperty AutoStartScanningProperty = BindableProperty.Create(nameof(AutoStartScanning), typeof(bool), typeof(CameraView), true);
        public static readonly BindableProperty RequestedFPSProperty = BindableProperty.Create(nameof(RequestedFPS), typeof(int), typeof(CameraView), 0);

        public event EventHandler<OnDetectedEventArg> OnDetected;

        public bool DefaultTorchOn { get => (bool)GetValue(DefaultTorchOnProperty); set => SetValue(DefaultTorchOnProperty, value); }
        public bool VibrationOnDetected { get => (bool)GetValue(VibrationOnDetectedProperty); set => SetValue(VibrationOnDetectedProperty, value); }
        public bool AutoStartScanning { get => (bool)GetValue(AutoStartScanningProperty); set => SetValue(AutoStartScanningProperty, value); }
        public int RequestedFPS { get => (int)GetValue(RequestedFPSProperty); set => SetValue(RequestedFPSProperty, value); }

        public void ShowCode(string text)
        {
            if (VibrationOnDetected) Console.WriteLine("[camera] vibrate");
            OnDetected?.Invoke(this, new OnDetectedEventArg { BarcodeResults = new List<BarcodeResult> { new BarcodeResult { BarcodeType = BarcodeTypes.QRCode, DisplayValue = text } } });
        }
    }

    public static class Methods
    {
        static bool torchOn;

        public static Task<bool> AskForRequiredPermission()
        {
            Console.WriteLine("[camera] permission");
            // Grants at once without asking anyone, whereas the library requests Android's camera
            // permission and returns the answer.
            return Task.FromResult(true);
        }

        public static void ToggleFlashlight() => Torch(!torchOn);

        internal static void Torch(bool on)
        {
            torchOn = on;
            Console.WriteLine($"[camera] torch {(on ? "on" : "off")}");
        }
    }
}
