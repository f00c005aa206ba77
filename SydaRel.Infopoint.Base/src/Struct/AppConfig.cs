/*
 * Groups the configuration sent to the app: service URLs, options and a list of modules with their
 * trial availability. Also defines an attribute that tags properties with a group name and length.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SydaRel.Infopoint.Base.Struct
{
    public class AppConfig
    {
        public ServiceUrlConfig ServiceConfig { get; set; }
        public AppOptions Options { get; set; }
        public AppModulesInformation AppModulesInformation { get; set; }
    }

    public class AppModulesInformation
    {
        public List<AppModule> Modules { get; set; } = new List<AppModule>();
    }

    public class AppModule
    {
        public string Key { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool IsAvailableOnTrial { get; set; } = false;
    }



    [AttributeUsage(AttributeTargets.Property)]
    public class AppOptionTypeAttribute : Attribute
    {
        public int Length { get; set; }
        public string GroupName { get; set; }

        /// <summary>
        /// Length is 0 when only a group name is given. The attribute is limited to properties and,
        /// by default, one per property.
        /// </summary>
        public AppOptionTypeAttribute(string groupName, int length = 0)
        {
            GroupName = groupName;
            Length = length;
        }
    }
}
