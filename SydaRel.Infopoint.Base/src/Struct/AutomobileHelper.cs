/*
 * Supplies fixed pick-lists for vehicles: job types, inventory check items with a preset flag
 * each, and fuel types. Each list comes in one variant for four-wheelers and a smaller one for
 * everything else. Each method builds a fresh collection on every call, so a caller may add to or
 * remove from the result without affecting later calls. The list and dictionary shapes match
 * BranchLocation.JobTypes and BranchLocation.InventoryItem, so results can be assigned there
 * directly.
 */
namespace SydaRel.Infopoint.Base.Struct
{
    using System.Collections.Generic;

    public class AutomobileHelper
    {
        public static List<string> GetJobTypes(bool isFourWheeler)
        {
            // Four-wheelers get ten job types. The other list has the same entries in the same
            // order except "A/C", nine in all.
            if (isFourWheeler == true)
            {
                return new List<string>()
                                {
                                    "REPEAT JOB",
                                    "MINOR",
                                    "BODY SHOP",
                                    "TYRE SERVICE",
                                    "WATER WASH",
                                    "G/S",
                                    "A/C",
                                    "ECE",
                                    "TINKERING & PAINTING",
                                    "CARBON CLEANING"
                                };
            }
            else
            {
                return new List<string>()
                                {
                                    "REPEAT JOB",
                                    "MINOR",
                                    "BODY SHOP",
                                    "TYRE SERVICE",
                                    "WATER WASH",
                                    "G/S",
                                    "ECE",
                                    "TINKERING & PAINTING",
                                    "CARBON CLEANING"
                                };
            }
        }

        public static Dictionary<string, bool> GetInventoryItems(bool isFourWheeler)
        {
            // Maps each item name to a preset flag. The four-wheeler set has 13 items: the first
            // seven are false and the last six are true. The other set has 8 items, and only
            // LIGHTS and INDICATORS are true.
            if (isFourWheeler == true)
            {
                // Keys in a collection initializer must be distinct. A repeated key makes Add
                // throw ArgumentException when the method runs, not at compile time.
                return new Dictionary<string, bool>
                                {
                                    { "JACK & HANDLE", false },
                                    { "STEPNEY", false },
                                    { "TOOL KIT", false },
                                    { "AUDIO PLAYER", false },
                                    { "AF", false },
                                    { "MOBILE CHARGER", false },
                                    { "SIDE/CENTER MIRRORS", false },
                                    { "BATTERY", true },
                                    { "MUDFLAP", true },
                                    { "MATS", true },
                                    { "TYRE", true },
                                    { "WHEEL CUP", true },
                                    { "WHEEL COVERS", true }
                                };
            }
            else
            {
                return new Dictionary<string, bool>
                                {
                                    { "TOOL KIT", false },
                                    { "LIGHTS", true },
                                    { "INDICATORS", true },
                                    { "FUEL TANK COVER", false },
                                    { "HANDLEBAR GRIPS", false },
                                    { "FLOOR MAT", false },
                                    { "FIRST AID", false },
                                    { "VEHICLE DOCUMENTS", false }
                                };
            }
        }

        public static List<string> GetFuelTypes(bool isFourWheeler)
        {
            // Four-wheelers get five fuel types, and every other vehicle gets only Petrol and
            // Electric.
            if (isFourWheeler == true)
            {
                return new List<string>()
                        {
                            "Petrol",
                            "Diesel",
                            "CNG",
                            "LPG",
                            "Electric"
                        };
            }
            else
            {
                return new List<string>()
                        {
                            "Petrol",
                            "Electric"
                        };
            }
        }
    }
}
