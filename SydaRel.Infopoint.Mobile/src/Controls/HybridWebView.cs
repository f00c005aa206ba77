using System;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Controls
{
    /// <summary>
    /// A web view showing one of the app's own pages (Uri, e.g. "creative.html?content=…"), whose
    /// script posts text back to the app: the platform's view hands each post to InvokeAction,
    /// which passes it to the action registered with RegisterAction.
    /// </summary>
    public class HybridWebView : View
    {
        private Action<string> _action;

        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(nameof(Uri), typeof(string), typeof(HybridWebView), default(string));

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
        /// What the page posted (its script's invokeCSharpAction(data)).
        /// </summary>
        public void InvokeAction(string data)
        {
            _action?.Invoke(data);
        }
    }
}
