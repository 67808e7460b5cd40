using System;
using System.Globalization;
using EvroRa.DTO;
using EvroRa.Enums;
using EvroRa.Resources;
using Xamarin.Forms;

namespace EvroRa.Converters
{
    /// <summary>
    /// The picture of a receipt in the folder: an image receipt shows its own picture from
    /// FileSource, a document receipt the documents icon.
    /// </summary>
    public class FileTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is ReceiptDataDto receipt))
                return null;

            if (receipt.FileType == FileType.Document)
                return ImageSource.FromFile(SVGPath.MyreceiptFolder);

            if (string.IsNullOrEmpty(receipt.FileSource))
                return null;

            // An address loads from the server, anything else is a local file.
            return (ImageSource)receipt.FileSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
