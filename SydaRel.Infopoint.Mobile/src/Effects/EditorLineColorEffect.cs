/*
 * Xamarin.Forms effect that resolves to the platform effect registered as
 * Infopoint.EditorLineColorEffect.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Effects
{
    public class EditorLineColorEffect : RoutingEffect
    {
        public EditorLineColorEffect() : base("Infopoint.EditorLineColorEffect")
        {

        }
    }
}
