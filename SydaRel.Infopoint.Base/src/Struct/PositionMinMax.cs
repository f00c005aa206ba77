/*
 * Holds a rectangular coordinate range as four double bounds, minimum and maximum latitude and
 * longitude, with no logic of its own.
 */
using CsvHelper.Configuration.Attributes;
using Microsoft.WindowsAzure.Storage.Table;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLiteNetExtensions.Attributes;

namespace SydaRel.Infopoint.Base.Struct
{
    public class PositionMinMax
    {
        public double MinLatitude { get; set; }

        public double MaxLatitude { get; set; }

        public double MinLongitude { get; set; }

        public double MaxLongitude { get; set; }
    }
}
