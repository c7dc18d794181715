/*
 * Derives from AxHost to reach its protected static converter, turning a System.Drawing image into
 * the COM picture that buttons accept.
 */
using System.Drawing;
using stdole;

namespace DeclarativeAddinCreator.Helpers
{
    class ImageConverter : System.Windows.Forms.AxHost
    {
        internal ImageConverter() : base("") { }
        static public IPictureDisp GetIPictureDispFromImage(System.Drawing.Image image)
        {
            return (IPictureDisp)System.Windows.Forms.AxHost.GetIPictureDispFromPicture(image);
        }
    }
}
