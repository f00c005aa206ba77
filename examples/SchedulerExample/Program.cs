// Example of 001's appointment detail page on the stand-in phone: one appointment ("Car wash", today 09:00-10:00)
// in a scheduler storage; edit its recurrence, save, and the storage's write-back and the next occurrences are printed.
using System;
using System.Collections.Generic;
using DevExpress.XamarinForms.Scheduler;
using SydaRel.Infopoint.Phone;
using Xamarin.Forms;

namespace SchedulerExample
{
    /// <summary>
    /// An appointment as an app keeps it; the scheduler reads and writes it through the appointment mappings.
    /// </summary>
    public class Visit
    {
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public string Title { get; set; }

        public string Recurrence { get; set; }

        public AppointmentType Kind { get; set; }
    }

    /// <summary>
    /// Opens 001's <see cref="AppointmentDetailPage"/> for one appointment on the stand-in phone. When the edited
    /// appointment is saved, prints what the storage wrote into the visit and the occurrences of the next four weeks.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using var phone = StandInPhone.Start(PhoneOptions.Parse(args));
            var visit = new Visit { StartTime = DateTime.Today.AddHours(9), EndTime = DateTime.Today.AddHours(10), Title = "Car wash" };
            var storage = new SchedulerDataStorage
            {
                DataSource = new DataSource
                {
                    AppointmentsSource = new List<Visit> { visit },
                    AppointmentMappings = new AppointmentMappings { Start = "StartTime", End = "EndTime", Subject = "Title", RecurrenceInfo = "Recurrence", Type = "Kind" }
                }
            };
            storage.AppointmentsChanged += (sender, e) => PrintOccurrences(phone, visit, storage);
            phone.Run(() =>
            {
                Application.Current = new Application { MainPage = new NavigationPage(new ContentPage { Title = "Appointments" }) };
                Application.Current.MainPage.Navigation.PushAsync(new AppointmentDetailPage(storage.AppointmentItems[0], storage));
            });
            phone.RunConsole();
        }

        static void PrintOccurrences(StandInPhone phone, Visit visit, SchedulerDataStorage storage)
        {
            phone.Print($"Saved: {visit.Title}, {visit.Kind}, {visit.Recurrence}");
            foreach (var occurrence in storage.GetAppointments(DateTime.Today, DateTime.Today.AddDays(28)))
            {
                phone.Print($"  {occurrence.Start:ddd yyyy-MM-dd HH:mm}-{occurrence.End:HH:mm} {occurrence.Subject}");
            }
        }
    }
}
