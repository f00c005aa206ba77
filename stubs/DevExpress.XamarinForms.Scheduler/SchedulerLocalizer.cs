// Stand-in for the string localizer of DevExpress.XamarinForms.Scheduler (package not served here): the English
// captions of the default labels and statuses 001 fills in.
namespace DevExpress.XamarinForms.Scheduler
{
    public enum SchedulerStringId
    {
        AppointmentLabel_None,
        AppointmentLabel_Important,
        AppointmentLabel_Business,
        AppointmentLabel_Personal,
        AppointmentLabel_Vacation,
        AppointmentLabel_MustAttend,
        AppointmentLabel_TravelRequired,
        AppointmentLabel_NeedsPreparation,
        AppointmentLabel_Birthday,
        AppointmentLabel_Anniversary,
        AppointmentLabel_PhoneCall,
        Caption_Free,
        Caption_Tentative,
        Caption_Busy,
        Caption_OutOfOffice,
        Caption_WorkingElsewhere
    }

    public static class SchedulerLocalizer
    {
        public static string GetString(SchedulerStringId id)
        {
            switch (id)
            {
                case SchedulerStringId.AppointmentLabel_None: return "None";
                case SchedulerStringId.AppointmentLabel_Important: return "Important";
                case SchedulerStringId.AppointmentLabel_Business: return "Business";
                case SchedulerStringId.AppointmentLabel_Personal: return "Personal";
                case SchedulerStringId.AppointmentLabel_Vacation: return "Vacation";
                case SchedulerStringId.AppointmentLabel_MustAttend: return "Must Attend";
                case SchedulerStringId.AppointmentLabel_TravelRequired: return "Travel Required";
                case SchedulerStringId.AppointmentLabel_NeedsPreparation: return "Needs Preparation";
                case SchedulerStringId.AppointmentLabel_Birthday: return "Birthday";
                case SchedulerStringId.AppointmentLabel_Anniversary: return "Anniversary";
                case SchedulerStringId.AppointmentLabel_PhoneCall: return "Phone Call";
                case SchedulerStringId.Caption_Free: return "Free";
                case SchedulerStringId.Caption_Tentative: return "Tentative";
                case SchedulerStringId.Caption_Busy: return "Busy";
                case SchedulerStringId.Caption_OutOfOffice: return "Out of Office";
                case SchedulerStringId.Caption_WorkingElsewhere: return "Working Elsewhere";
                default: return id.ToString();
            }
        }
    }
}
