/*
 * Renders the coder list page and one coder's edit page through the host's Razor templates, then
 * checks the HTML for the posted coder's values. The coder is posted first, so both pages show the
 * same stored properties.
 */
using MultiPlug.Ext.QRCoder.Components.QRCoder;
using MultiPlug.Host;
using Xunit;
using static MultiPlug.Ext.QRCoder.Tests.Extension;

namespace MultiPlug.Ext.QRCoder.Tests
{
    public class TemplateTests
    {
        [Fact]
        public void BothPagesShowTheCodersValues()
        {
            QRCoderComponent aCoder = NewCoder();
            // The "7" and "front & back" posted here are what the asserts below expect as
            // PixelsPerModule and SubscriptionId.
            Post(aCoder, "7", new[] { "" }, new[] { "front & back" });
            string aGuid = aCoder.Properties.Event.Guid;
            string aSubscriptionGuid = aCoder.Properties.Subscriptions[0].Guid;
            var aRenderer = new RazorRenderer(Instance.RazorTemplates);

            // The list page is rendered from the model returned for the settings page, while the
            // edit page uses the coder's properties directly.
            string aList = aRenderer.Render("GetQRCoders", Call("", "Get", SettingsPage).Model);
            string anEditPage = aRenderer.Render("GetQRCoder", aCoder.Properties);

            Assert.Contains("<td>" + aGuid + "</td>", aList);
            Assert.Contains("<td>QR Code</td>", aList);
            Assert.Contains("href=\"qrcoder/?id=" + aGuid + "\"", aList);
            Assert.Contains("qrcoder/delete?id=" + aGuid + "'", aList);
            Assert.Contains("href=\"qrcoder/new\"", aList);

            Assert.Contains("<title>QR Coder ID " + aGuid + "</title>", anEditPage);
            Assert.Contains("name=\"guid\" value=\"" + aGuid + "\"", anEditPage);
            Assert.Contains("name=\"EventId\" value=\"" + aGuid + "\"", anEditPage);
            Assert.Contains("name=\"EventDescription\" value=\"QR Code\"", anEditPage);
            Assert.Contains("name=\"EventKey\" value=\"url\"", anEditPage);
            Assert.Contains("name=\"SubscriptionKey\" value=\"url\"", anEditPage);
            Assert.Contains("name=\"PixelsPerModule\" value=\"7\"", anEditPage);
            Assert.Contains("name=\"SubscriptionGuid\" value=\"" + aSubscriptionGuid + "\"", anEditPage);
            // The ampersand must appear as &amp;, so the template HTML-encodes attribute values.
            Assert.Contains("name=\"SubscriptionId\" value=\"front &amp; back\"", anEditPage);
            Assert.Contains("qrcoder/deletedsubscription?id=" + aGuid + "&subid=" + aSubscriptionGuid + "'", anEditPage);
            // An empty SubscriptionId field must also be present, alongside the saved
            // subscription.
            Assert.Contains("name=\"SubscriptionId\" value=\"\"", anEditPage);
        }
    }
}
