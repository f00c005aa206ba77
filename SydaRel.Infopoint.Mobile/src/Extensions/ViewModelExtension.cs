using System;
using Prism;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Extensions
{
    /// <summary>
    /// {ext:ViewModel vm:XViewModel}: a view model of that type made by the app's container.
    /// </summary>
    [ContentProperty(nameof(Type))]
    public class ViewModelExtension : IMarkupExtension
    {
        [TypeConverter(typeof(TypeTypeConverter))]
        public Type Type { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return ((PrismApplicationBase)Application.Current).Container.Resolve(Type);
        }
    }
}
