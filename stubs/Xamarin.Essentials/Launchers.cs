// Stand-in for Xamarin.Essentials: Browser, Share and PhoneDialer. The stand-in phone has no other apps,
// so each call prints one line on the console saying what would open or be sent; the browser also prints
// the text of a page on this machine.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            return OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine($"[browser] {uri}");
            return PrintPageAsync(uri);
        }

        private static async Task PrintPageAsync(string uri)
        {
            Console.WriteLine(await WebPageText.LoadAsync(uri).ConfigureAwait(false));
        }

        public static Task OpenAsync(Uri uri)
        {
            return OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }

        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            return OpenAsync(uri?.AbsoluteUri, launchMode);
        }
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }

        public string Subject { get; set; }

        public string Text { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine($"[share] {request.Title} | {request.Subject}");
            Console.WriteLine(request.Text);
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            Console.WriteLine($"[dial] {number}");
        }
    }
}
