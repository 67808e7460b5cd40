/*
 * Declares a converter that takes an HTML string and a file name and returns a string from the PDF
 * conversion.
 */
namespace EvroRa.Interfaces
{
    public interface IPDFConverter
    {
        string SafeHTMLToPDF(string html, string filename);
    }
}
