/*
 * Pairs the data storage with an arbitrary parameter, so a converter can reach the storage as well
 * as its own argument. Both values are fixed at construction.
 */
namespace DevExpress.XamarinForms.Scheduler {
	public class SchedulerMappingConverterParameter {
		readonly SchedulerDataStorage scheduler;
		readonly object parameter;
		public SchedulerMappingConverterParameter(SchedulerDataStorage scheduler, object parameter) {
			this.scheduler = scheduler;
			this.parameter = parameter;
		}
		public SchedulerDataStorage Scheduler { get { return scheduler; } }
		public object Parameter { get { return parameter; } }
	}
}
