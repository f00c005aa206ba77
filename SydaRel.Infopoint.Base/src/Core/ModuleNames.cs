/*
 * Module name strings kept in one place, so callers compare or store identical text.
 */
namespace SydaRel.Infopoint.Base.Core
{
    public static class ModuleNames
    {
        public const string Whatsapp = "Whatsapp";
        public const string Desktop = "Desktop";
        public const string Jobcard = "Jobcard";
        public const string JobcardStatusIndication = "JobcardStatusIndication";
        public const string JobcardReport = "JobcardReport";
    }
}
