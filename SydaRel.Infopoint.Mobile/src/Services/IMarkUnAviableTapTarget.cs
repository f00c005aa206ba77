using System;

namespace SydaRel.Infopoint.Mobile.Services
{
    /// <summary>
    /// A platform service told that a page is going away and its tap targets are no longer available.
    /// </summary>
    public interface IMarkUnAviableTapTarget
    {
        void Invoke(object sender, EventArgs e);
    }
}
