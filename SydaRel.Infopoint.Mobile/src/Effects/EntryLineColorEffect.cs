using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Effects
{
    /// <summary>
    /// This just supports changing underline color and cursor color.
    /// If you have actual other needs here then you should make sure to define
    /// Attached Behaviours for those properties and then implement them in each project as well
    /// </summary>
    public class EntryLineColorEffect : RoutingEffect
    {
        /// <summary>
        /// Resolved by name against the platform implementations; an unmatched name leaves the
        /// entry without the effect.
        /// </summary>
        public EntryLineColorEffect() : base("Infopoint.EntryLineColorEffect")
        {

        }
    }
}
