/*
 * Converts a shift slot into the two shapes these selectors return, an object and a slot paired
 * with a flag, without changing the slot.
 */
namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class UserSetupPage : global::Xamarin.Forms.ContentPage
    {
    private sealed partial class ShiftSlotSelectors
    {
        /// <summary>
        /// Returns the slot itself, typed as object.
        /// </summary>
        private static object ToSlotObject(global::SydaRel.Infopoint.Base.Struct.ShiftSlot slot)
        {
            return slot;
        }
        /// <summary>
        /// Pairs the slot with a flag that is always true here.
        /// </summary>
        private static global::System.ValueTuple<global::SydaRel.Infopoint.Base.Struct.ShiftSlot, bool> ToSelectedSlot(global::SydaRel.Infopoint.Base.Struct.ShiftSlot slot)
        {
            return new global::System.ValueTuple<global::SydaRel.Infopoint.Base.Struct.ShiftSlot, bool>(slot,true);
        }
    }
    }
}
