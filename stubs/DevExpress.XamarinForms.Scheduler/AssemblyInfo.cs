// Stand-in for the assembly-level declarations of DevExpress.XamarinForms.Scheduler (package not served here):
// the XAML URI the app's pages use, and XAML compilation for every page and view of the assembly.
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/xamarin/2014/forms/scheduler", "DevExpress.XamarinForms.Scheduler")]
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
[assembly: InternalsVisibleTo("SydaRel.Infopoint.Tests")]
