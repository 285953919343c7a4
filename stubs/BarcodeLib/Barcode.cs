// Stand-in for the barcode library BarcodeLib: only Barcode.Encode with TYPE.QRCODE, which
// ReceiptPrinter calls; the QR code itself is drawn by the QRCoder package.
using System.Drawing;
using System.IO;
using QRCoder;

namespace BarcodeLib
{
    public enum TYPE { QRCODE }

    public class Barcode
    {
        /// <summary>The QR code of data, black on white, scaled to fit width x height.</summary>
        public Image Encode(TYPE type, string data, Color foreColor, Color backColor, int width, int height)
        {
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData code = generator.CreateQrCode(data, QRCodeGenerator.ECCLevel.M))
            {
                byte[] png = new PngByteQRCode(code).GetGraphic(4);
                using (Image image = Image.FromStream(new MemoryStream(png)))
                    return new Bitmap(image, new Size(width, height));
            }
        }
    }
}
