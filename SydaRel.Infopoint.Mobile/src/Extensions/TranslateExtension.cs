/*
 * XAML markup extension that turns the resource key in Text into a localized string from the
 * assembly's AppResources, using the default thread culture. ContentProperty lets XAML give the
 * key without naming Text.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Extensions
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private const string ResourceId = "SydaRel.Infopoint.Mobile.Resx.AppResources";

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A blank key and a missing resource both yield the visible placeholder ***, so
            // untranslated text shows on screen instead of failing.
            if (string.IsNullOrWhiteSpace(Text))
            {
                return "***";
            }
            ResourceManager ResManager = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);
            string result = ResManager.GetString(Text, CultureInfo.DefaultThreadCurrentCulture);
            if(result == null)
            {
                result = "***";
            }
            return result;
        }
    }
}
