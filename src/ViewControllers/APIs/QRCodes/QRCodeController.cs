/*
 * Serves a generated QR code image by name from Core's folder. The requested name is resolved to a
 * full path and must stay inside the folder, otherwise the answer is 404.
 */
using MultiPlug.Base.Attribute;
using MultiPlug.Base.Http;
using System.Drawing;
using System.Net;
using System.Drawing.Imaging;
using System.IO;

namespace MultiPlug.Ext.QRCoder.ViewControllers.APIs.QRCodes
{
    [Route("qrcodes/*")]
    class QRCodeController : Controller
    {
        public Response Get(string theName)
        {
            byte[] image;
            string aFolder = Path.GetFullPath(Core.Instance.QRCodeFolder);
            // The trailing separator keeps a sibling folder such as qrcodes2 from passing the
            // prefix test below.
            if (!aFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                aFolder += Path.DirectorySeparatorChar;
            }
            string file = Path.GetFullPath(Path.Combine(aFolder, theName));
            // Example: a name of ..\x.jpg resolves to the folder's parent, fails the prefix test
            // and returns 404 without touching the file.
            if (!file.StartsWith(aFolder, System.StringComparison.OrdinalIgnoreCase))
            {
                return new Response()
                {
                    StatusCode = HttpStatusCode.NotFound
                };
            }
            try
            {

                // The image is loaded and re-saved in its own format into memory, giving the bytes
                // returned below.
                using (Image aImage = System.Drawing.Image.FromFile(file))
                {

                    using (MemoryStream m = new MemoryStream())
                    {
                        aImage.Save(m, aImage.RawFormat);
                        image = m.ToArray();
                    }
                }
            }
            catch (FileNotFoundException)
            {
                return new Response()
                {
                    StatusCode = HttpStatusCode.NotFound
                };
            }
            catch (System.Exception)
            {
                return new Response()
                {
                    StatusCode = HttpStatusCode.InternalServerError
                };
            }

            return new Response
            {
                RawBytes = image,
                MediaType = "image/jpg"
            };
        }
    }
}
