using System;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Controls
{
    /// <summary>
    /// A web view of one of the app's own pages (<see cref="Uri"/>, a file name with its query)
    /// that hands what the page sends back to the action registered by its view model.
    /// </summary>
    public class HybridWebView : View
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(HybridWebView), default(string));

        private Action<string> _action;

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public void RegisterAction(Action<string> callback)
        {
            _action = callback;
        }
    }
}
