using MultiPlug.Base.Http;
using System.Drawing;
using MultiPlug.Base.Attribute;

namespace MultiPlug.Ext.QRCoder.ViewControllers.Assets.Images
{
    [Route("images/*")]
    class ImageController : Controller
    {
        /// <summary>
        /// Always returns the same embedded image. theName is not read.
        /// </summary>
        public Response Get(string theName)
        {
            ImageConverter converter = new ImageConverter();
            // ImageConverter turns the resource image into its encoded bytes.
            object imageObj = converter.ConvertTo( Properties.Resources.qrcoder1, typeof(byte[]));

            return new Response() { RawBytes = (byte[])imageObj, MediaType = "image/png" };
        }
    }
}
