/*
 * Lists which source fields feed each appointment property, from AllDay to Type. Start and End
 * must be mapped, while the rest are optional. Recurrence is available only when RecurrenceInfo
 * and Type are both mapped. Each setter raises a change notification under the property's name.
 */
using System.Collections.Generic;
namespace DevExpress.XamarinForms.Scheduler {
	public class AppointmentMappings : MappingsBase {
		Mapping @allDay;
		Mapping description;
		Mapping end;
		Mapping labelId;
		Mapping location;
		Mapping queryEnd;
		Mapping queryStart;
		Mapping recurrenceInfo;
		Mapping reminder;
		Mapping start;
		Mapping statusId;
		Mapping subject;
		Mapping timeZoneId;
		Mapping type;
		public AppointmentMappings() {
		}
		public Mapping AllDay {
			get { return @allDay; }
			set {
				SetProperty(ref allDay, value, "AllDay");
			}
		}
		public Mapping Description {
			get { return description; }
			set {
				SetProperty(ref description, value, "Description");
			}
		}
		public Mapping End {
			get { return end; }
			set {
				SetProperty(ref end, value, "End");
			}
		}
		public Mapping LabelId {
			get { return labelId; }
			set {
				SetProperty(ref labelId, value, "LabelId");
			}
		}
		public Mapping Location {
			get { return location; }
			set {
				SetProperty(ref location, value, "Location");
			}
		}
		public Mapping QueryEnd {
			get { return queryEnd; }
			set {
				SetProperty(ref queryEnd, value, "QueryEnd");
			}
		}
		public Mapping QueryStart {
			get { return queryStart; }
			set {
				SetProperty(ref queryStart, value, "QueryStart");
			}
		}
		public Mapping RecurrenceInfo {
			get { return recurrenceInfo; }
			set {
				SetProperty(ref recurrenceInfo, value, "RecurrenceInfo");
			}
		}
		public Mapping Reminder {
			get { return reminder; }
			set {
				SetProperty(ref reminder, value, "Reminder");
			}
		}
		public Mapping Start {
			get { return start; }
			set {
				SetProperty(ref start, value, "Start");
			}
		}
		public Mapping StatusId {
			get { return statusId; }
			set {
				SetProperty(ref statusId, value, "StatusId");
			}
		}
		public Mapping Subject {
			get { return subject; }
			set {
				SetProperty(ref subject, value, "Subject");
			}
		}
		public Mapping Type {
			get { return type; }
			set {
				SetProperty(ref type, value, "Type");
			}
		}
		public Mapping TimeZoneId {
			get { return timeZoneId; }
			set {
				SetProperty(ref timeZoneId, value, "TimeZoneId");
			}
		}
		/// <summary>
		/// Returns Id together with every appointment mapping; unset mappings appear as null, and
		/// MappingsBase skips them when it wraps and freezes.
		/// </summary>
		protected override IEnumerable<Mapping> Mappings { get {
			return new Mapping[] {
				AllDay,
				Id,
				Description,
				End,
				LabelId,
				Location,
				QueryEnd,
				QueryStart,
				RecurrenceInfo,
				Reminder,
				Start,
				StatusId,
				Subject,
				TimeZoneId,
				Type
			}; } }
		/// <summary>
		/// Recurring appointments need both a recurrence info field and a type field, so either one
		/// missing turns recurrence off.
		/// </summary>
		public bool SupportsRecurrence {
			get { return this.recurrenceInfo != null && this.type != null; }
		}
		/// <summary>
		/// Id is not required here, unlike in the label and status mappings.
		/// </summary>
		internal override bool CheckRequiredMappings() {
			return Start != null && End != null;
		}
	}
}
