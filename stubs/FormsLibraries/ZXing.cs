// Stand-in for ZXing.Net and ZXing.Net.Mobile(.Forms) (not served by NuGet here): the scanner view reports what
// the device is told it sees (RaiseScanResult) while it is scanning and analyzing.
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZXing
{
    public enum BarcodeFormat
    {
        QR_CODE
    }

    public class Result
    {
        public Result(string text, BarcodeFormat format)
        {
            Text = text;
            BarcodeFormat = format;
        }

        public string Text { get; }
        public BarcodeFormat BarcodeFormat { get; }

        public override string ToString()
        {
            return Text;
        }
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool UseFrontCameraIfAvailable { get; set; }
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
        public bool TryHarder { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    using ZXing.Mobile;

    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerView : View
    {
        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }
        public bool IsAnalyzing { get; set; } = true;
        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        public void RaiseScanResult(Result result)
        {
            if (IsScanning && IsAnalyzing && (Options.PossibleFormats.Count == 0 || Options.PossibleFormats.Contains(result.BarcodeFormat)))
            {
                OnScanResult?.Invoke(result);
            }
        }
    }
}
