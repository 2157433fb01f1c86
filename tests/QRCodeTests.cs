/*
 * Checks the QR side of the extension. A payload delivered to a coder's subscription makes a JPEG
 * of the URL under the subscription key, stores it in QRCodeFolder and fires the coder's event
 * with the file's API path. The API serves those files, the assets serve the logo, and Load
 * restores coders that work the same way. Each test makes or loads its own coders, and images are
 * checked by decoding them with ZXing rather than by comparing their bytes.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using MultiPlug.Base.Exchange;
using MultiPlug.Ext.QRCoder.Components.QRCoder;
using Xunit;
using static MultiPlug.Ext.QRCoder.Tests.Extension;

namespace MultiPlug.Ext.QRCoder.Tests
{
    public class QRCodeTests
    {
        [Fact]
        public void PayloadWithTheSubscriptionKeyMakesAQRCodeOfItsURL()
        {
            // SubscribedCoder keeps the defaults, where both the subscription key and the event
            // key are "url".
            QRCoderComponent aCoder = SubscribedCoder();

            // The "other" pair is skipped. The pair typed "URL" is used even though the key is the
            // lower-case "url".
            Payload aFired = Deliver(aCoder, new Pair("other", "x"), new Pair("URL", "https://example.com/door"));

            Assert.Equal(aCoder.Properties.Event.Id, aFired.Id);
            // Only the event key's pair is fired, and it holds the path of the written JPEG, not
            // the URL itself.
            Pair aPair = Assert.Single(aFired.Pairs);
            Assert.Equal("url", aPair.Type);
            Assert.Matches("^/api/qr-coder/qrcodes/[^/]+\\.jpg$", aPair.Value);
            using (Bitmap anImage = new Bitmap(QRCodeFile(aFired)))
            {
                Assert.Equal("https://example.com/door", Decode(anImage));
            }
            // The fired payload object itself is kept as the event's cached value.
            Assert.Same(aFired, aCoder.Properties.Event.Object.CachedValue());

            // The same URL again yields the same file path, a different URL yields another one,
            // and a payload without a pair of the key fires nothing.
            Assert.Equal(aPair.Value, Deliver(aCoder, new Pair("url", "https://example.com/door")).Pairs[0].Value);
            Assert.NotEqual(aPair.Value, Deliver(aCoder, new Pair("url", "https://example.com/bell")).Pairs[0].Value);
            Assert.Null(Deliver(aCoder, new Pair("link", "https://example.com/door")));
        }

        [Fact]
        public void TheAPIServesAQRCodeAndNothingOutsideItsFolder()
        {
            Payload aFired = Deliver(SubscribedCoder(), new Pair("url", "https://example.com/served"));
            string aName = Path.GetFileName(QRCodeFile(aFired));
            // A JPEG one folder above QRCodeFolder, so the test can show that a relative name does
            // not reach it.
            File.WriteAllText(Path.Combine(Core.Instance.QRCodeFolder, "..", "outside.jpg"), "not served");

            // The file name goes in as the string argument, as the part after "qrcodes/".
            var aResponse = Call("qrcodes/*", "Get", SettingsPage, aName);

            // The extension labels its files "image/jpg".
            Assert.Equal("image/jpg", aResponse.MediaType);
            using (Bitmap anImage = new Bitmap(new MemoryStream(aResponse.RawBytes)))
            {
                Assert.Equal("https://example.com/served", Decode(anImage));
            }
            // Both an unknown name and a name leading out of the folder answer 404, even though
            // the second file exists.
            Assert.Equal(HttpStatusCode.NotFound, Call("qrcodes/*", "Get", SettingsPage, "missing.jpg").StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, Call("qrcodes/*", "Get", SettingsPage, "../outside.jpg").StatusCode);
        }

        [Fact]
        public void TheAssetsServeTheLogo()
        {
            var aResponse = Call("images/*", "Get", SettingsPage, "qrcoder.png");

            Assert.Equal("image/png", aResponse.MediaType);
            // The first four bytes of the PNG signature, and then a 32 by 32 image.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, aResponse.RawBytes.Take(4));
            using (Bitmap anImage = new Bitmap(new MemoryStream(aResponse.RawBytes)))
            {
                Assert.Equal(new Size(32, 32), anImage.Size);
            }
        }

        [Fact]
        public void LoadBringsBackCodersThatMakeQRCodes()
        {
            // Two saved coders with every setting away from its default. The default description
            // is "QR Code", the default keys are "url" and the default pixel count is 10, so each
            // check shows that the value came from Load.
            var aRoot = new Models.Load.Root
            {
                QRCoders = new[] { "door", "bell" }.Select(anId => new Models.Load.QRCoder
                {
                    Properties = new Models.QRCoder.Properties
                    {
                        Event = new Event { Guid = anId + "-guid", Id = anId + "-qr", Description = anId },
                        EventKey = anId + "-link",
                        SubscriptionKey = "address",
                        PixelsPerModule = 2,
                        Subscriptions = new List<Subscription> { new Subscription { Guid = anId + "-sub", Id = anId + "-pressed" } }
                    }
                }).ToArray()
            };

            Instance.Load(aRoot);

            foreach (string anId in new[] { "door", "bell" })
            {
                QRCoderComponent aCoder = Core.Instance.QRCoders.Single(q => q.Properties.Event.Guid == anId + "-guid");
                Assert.Equal(anId + "-qr", aCoder.Properties.Event.Id);
                Assert.Equal(anId, aCoder.Properties.Event.Description);
                Assert.Equal(anId + "-link", aCoder.Properties.EventKey);
                Assert.Equal("address", aCoder.Properties.SubscriptionKey);
                Assert.Equal(2, aCoder.Properties.PixelsPerModule);
                // Exactly one subscription, with its saved Id.
                Assert.Equal(anId + "-pressed", Assert.Single(aCoder.Properties.Subscriptions).Id);

                // Deliver reaches the loaded subscription's EventConsumer and the event's Object,
                // so Load must have set both.
                Payload aFired = Deliver(aCoder, new Pair("address", "https://example.com/" + anId));

                Assert.Equal(anId + "-qr", aFired.Id);
                // The fired pair is named by the loaded event key, and the code is made from the
                // pair under the loaded subscription key "address".
                Assert.Equal(anId + "-link", aFired.Pairs[0].Type);
                using (Bitmap anImage = new Bitmap(QRCodeFile(aFired)))
                {
                    Assert.Equal("https://example.com/" + anId, Decode(anImage));
                }
            }
        }
    }
}
