/*
 * Xamarin.Forms effect that resolves to the platform effect registered as Infopoint.CircleEffect.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Effects
{
    public class CircleEffect : RoutingEffect
    {
        public CircleEffect() : base("Infopoint.CircleEffect")
        {

        }
    }
}
