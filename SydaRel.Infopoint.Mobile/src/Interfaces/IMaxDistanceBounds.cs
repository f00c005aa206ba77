/*
 * Contract for computing map positions around a centre point within a radius.
 */
using Xamarin.Forms.Maps;
using System.Collections.Generic;

namespace SydaRel.Infopoint.Mobile.Interfaces
{
    public interface IMaxDistanceBounds
    {
        List<Position> GetPosition(double latitude, double longitude, double radius);
    }
}
