/*
 * Lists which source fields feed an appointment status's Id, caption and color, and how the color
 * is stored. Only Id must be mapped.
 */
using System.ComponentModel;
using System.Collections.Generic;
namespace DevExpress.XamarinForms.Scheduler {
	public class AppointmentStatusMappings : MappingsBase {
		ColorSavingType colorSavingType;
		Mapping caption;
		Mapping color;
		public AppointmentStatusMappings() {
		}
		[DefaultValue(ColorSavingType.Auto)]
		public ColorSavingType ColorSavingType {
			get { return colorSavingType; }
			set {
				SetProperty(ref colorSavingType, value, "ColorSavingType");
			}
		}
		public Mapping Caption {
			get { return caption; }
			set {
				SetProperty(ref caption, value, "Caption");
			}
		}
		public Mapping Color {
			get { return color; }
			set {
				SetProperty(ref color, value, "Color");
			}
		}
		/// <summary>
		/// Builds a new array on each read; unset mappings appear as null entries.
		/// </summary>
		protected override IEnumerable<Mapping> Mappings { get {
			return new Mapping[] {
					Id,
					Caption,
					Color
				};
			}
		}
		internal override bool CheckRequiredMappings() {
			return Id != null;
		}
	}
}
