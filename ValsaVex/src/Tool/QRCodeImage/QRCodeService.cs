/*
 * Wraps the QRCoder generator. CreateQrCode encodes the given text at error-correction level Q,
 * which can restore roughly a quarter of damaged codewords, and returns a QRCode object for
 * rendering.
 */
using QRCoder;

namespace ValsaVex.Tool.QRCodeImage
{
    public class QRCodeService : QRCodeGenerator
    {
        QRCodeGenerator _qrgenerator;
        public QRCodeService()
        {
            _qrgenerator = new QRCodeGenerator();
        }

        public QRCode QRCode { get; set; }

        public QRCode CreateQrCode(string qrcode)
        {
            return new QRCode(_qrgenerator.CreateQrCode(qrcode, ECCLevel.Q));
        }
    }
}
