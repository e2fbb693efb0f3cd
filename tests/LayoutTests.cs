using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Views;
using Xunit;

namespace Tests
{
    public class LayoutTests
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        [Fact]
        public void EveryLayoutTheCodeNamesInflatesWithEveryIdItDeclares()
        {
            var context = new Android.App.Activity();
            foreach (var layout in typeof(AndroidApp.Resource.Layout).GetFields())
            {
                var root = AndroidStandIn.Device.RunOnUiThread(() => LayoutInflater.From(context).Inflate((int) layout.GetValue(null), null));
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", "layout", layout.Name + ".xml");
                var ids = XDocument.Load(file).Descendants()
                    .Select(element => (string) element.Attribute(AndroidNs + "id"))
                    .Where(id => id != null && id.StartsWith("@+id/"))
                    .Select(id => id.Substring("@+id/".Length));
                foreach (var id in ids)
                {
                    var field = typeof(AndroidApp.Resource.Id).GetField(id);
                    Assert.True(field != null, $"{layout.Name}: Resource.Id.{id} is missing");
                    Assert.True(root.FindViewById((int) field.GetValue(null)) != null, $"{layout.Name}: {id} is not found in the inflated tree");
                }
            }
        }
    }
}
