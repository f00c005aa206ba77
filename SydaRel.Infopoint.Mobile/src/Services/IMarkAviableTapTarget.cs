using System;

namespace SydaRel.Infopoint.Mobile.Services
{
    /// <summary>
    /// A platform service told that a page has appeared and its tap targets are available.
    /// </summary>
    public interface IMarkAviableTapTarget
    {
        void Invoke(object sender, EventArgs e);
    }
}
