/*
 * Lists vehicle makes per country, each make with its model names and a vehicle type; neither list
 * has an initializer, so both start null.
 */
using System;
using System.Collections.Generic;

namespace SydaRel.Infopoint.Base.Struct
{
    public class MakeAndModel
    {
        public string Make { get; set; }
        public List<string> Model { get; set; }
        public VehicleTypes Type { get; set; }
    }

    public class MakeAndModels
    {
        public string CountryCode { get; set; }
        public List<MakeAndModel> MakeModel { get; set; }
    }
}
