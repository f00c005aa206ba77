using System;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Controls
{
    /// <summary>
    /// A web view of one of the app's own pages (Uri, relative to the app's web content) whose
    /// script answers the app through the action registered with RegisterAction.
    /// </summary>
    public class HybridWebView : WebView
    {
        private Action<string> _action;

        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(HybridWebView), default(string));

        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }

        public void RegisterAction(Action<string> callback)
        {
            _action = callback;
        }

        /// <summary>
        /// Called by the page's script bridge with the data the page sends back.
        /// </summary>
        public void InvokeAction(string data)
        {
            _action?.Invoke(data);
        }
    }
}
