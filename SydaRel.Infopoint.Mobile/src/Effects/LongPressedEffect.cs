/*
 * Attaches long-press and click commands to a view through a Xamarin.Forms routing effect, which
 * resolves to the platform effect registered as Infopoint.LongPressedEffect. Four attached
 * properties, each null by default, store on the view a long-press command, a click command and a
 * parameter for each. Static getters and setters let XAML and code read and assign them on any
 * BindableObject.
 */
using Xamarin.Forms;
using System.Windows.Input;

namespace SydaRel.Infopoint.Mobile.Effects
{
    public class LongPressedEffect : RoutingEffect
    {
        public LongPressedEffect() : base("Infopoint.LongPressedEffect")
        {
        }

        /// <summary>
        /// Attached properties live on the target view, not on the effect instance, so XAML sets
        /// them as LongPressedEffect.Command on the element that carries the effect.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(LongPressedEffect), null);

        public static ICommand GetCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(CommandProperty);
        }

        public static void SetCommand(BindableObject view, ICommand value)
        {
            view.SetValue(CommandProperty, value);
        }

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(LongPressedEffect), null);

        public static object GetCommandParameter(BindableObject view)
        {
            return view.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(BindableObject view, object value)
        {
            view.SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// The click pair mirrors the long-press pair, so one view can bind separate commands and
        /// parameters for a short tap and a long press.
        /// </summary>
        public static readonly BindableProperty CommandClickProperty =
            BindableProperty.CreateAttached("CommandClick", typeof(ICommand), typeof(LongPressedEffect), null);

        public static ICommand GetCommandClick(BindableObject view)
        {
            return (ICommand)view.GetValue(CommandClickProperty);
        }

        public static void SetCommandClick(BindableObject view, ICommand value)
        {
            view.SetValue(CommandClickProperty, value);
        }

        public static readonly BindableProperty CommandClickParameterProperty =
            BindableProperty.CreateAttached("CommandClickParameter", typeof(object), typeof(LongPressedEffect), null);

        public static object GetCommandClickParameter(BindableObject view)
        {
            return view.GetValue(CommandClickParameterProperty);
        }

        public static void SetCommandClickParameter(BindableObject view, object value)
        {
            view.SetValue(CommandClickParameterProperty, value);
        }

    }
}
