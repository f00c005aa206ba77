/*
 * Builds the catalogue of services the check-out page offers and binds it to the page's Product
 * list when the page is created. The catalogue is a tree of ServiceItem entries. Top-level entries
 * carry a base price, and most have a Dependency on the Cremation or Cemetery service type.
 * Children hold hidden sub-options tied to a service type. The constructor loads the XAML and then
 * hands a freshly built array to Product. Neither event handler keeps state: one writes the switch
 * value to debug output and the other is empty.
 */
using DevExpress.XamarinForms.Scheduler;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Constant;
using SydaRel.Infopoint.Base.Helpers;
using SydaRel.Infopoint.Base.Printer.ESCPOS;
using SydaRel.Infopoint.Base.Printer.Storage;
using SydaRel.Infopoint.Base.Receipt.Validation;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.ExtensionMethods;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Models.Check_Out;
using Plugin.Media.Abstractions;
using Prism.Ioc;
using Prism.Services.Dialogs;
using System;
using System.Diagnostics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckOutPage : ContentPage
    {
        /// <summary>
        /// Because this property is expression-bodied, every read constructs a new array of new
        /// ServiceItem objects, so changes made to items from one read are not seen by the next.
        /// The constructor reads it once, and that copy is what the list shows. Entries with no
        /// Dependency (Booking Only, Cremation, Cemetery, Check In) act as roots; each other
        /// top-level entry points at Service_Type.Cremation or Service_Type.Cemetery.
        /// </summary>
        public ServiceItem[] AvailableServices => new ServiceItem[] {
            
            new ServiceItem(Services.Booking_Only, 0)
            {
                // Icon letters are not unique across the catalogue ('B', 'D' and 'L' each appear
                // twice), so identify an item by its Services value rather than its Icon.
                Icon = 'B',
                Description = "Booking Only"
            },

            new ServiceItem(Services.Cremation, 0)
            {
                Icon = 'C',
                Description = "Cremation"
            },

            new ServiceItem(Services.Escorting, 0)
            {
                Icon = 'Q',
                Description = "Escorting",
                Dependency = Service_Type.Cremation
            },

            new ServiceItem(Services.Leave_at_Front_Desk, 10)
            {
                Icon = 'L',
                Description = "Leave at front desk",
                Dependency = Service_Type.Cremation
            },

            new ServiceItem(Services.Standby_Viewing, 3)
            {
                Icon = 'V',
                Description = "Standby in viewing room",
                Dependency = Service_Type.Cremation,
                Children = new ServiceItem[]{
                    new ServiceItem(Services.Extend_Viewing, 0)
                    {
                        // Extend Viewing is constructed with 0 as the second argument, then gets
                        // TotalPrice = 10 from the initializer. Object initializers run after the
                        // constructor, so this value replaces whatever the constructor set. The
                        // child depends on its parent's service type and starts hidden.
                        Icon = '>',
                        Description = "Extend Viewing",
                        Dependency = Services.Standby_Viewing.GetServiceType(),
                        Hide = true,
                        TotalPrice = 10
                    }
                }
            },

            new ServiceItem(Services.Standby_Chapel_of_Rest, 10)
            {
                Icon = 'c',
                Description = "Standby in chapel of rest",
                Dependency = Service_Type.Cremation,
            },

            new ServiceItem(Services.Standby_Arrival_Hall, 10)
            {
                Icon = 'A',
                Description = "Standby in Arrival Hall",
                Dependency = Service_Type.Cremation
            },

            new ServiceItem(Services.Traditional_Islamic_Service, 150)
            {
                Icon = 'G',
                Description = "Traditional Islamic Service",
                Dependency = Service_Type.Cremation,
                Children = new ServiceItem[]{
                    new ServiceItem(Services.Admin, 20)
                    {
                        // Each Islamic-service sub-option depends on Traditional_Islamic_Service's
                        // service type and starts hidden; only Bathing and Dressing are flagged
                        // IsRadioButton. Imam Services below repeats Admin, Bathing, Dressing,
                        // Wafat Prayer and Hafiz Ceremony as its own children at price 0, with no
                        // icon, description or dependency set.
                        Icon = 'w',
                        Description = "Administration & Nikah completion",
                        Dependency = Services.Traditional_Islamic_Service.GetServiceType(),
                        Hide = true
                    },
                    new ServiceItem(Services.Bathing, 40)
                    {
                        Icon = 'd',
                        Description = "Bathing",
                        Dependency = Services.Traditional_Islamic_Service.GetServiceType(),
                        Hide = true,
                        IsRadioButton = true
                    },
                    new ServiceItem(Services.Dressing, 20)
                    {
                        Icon = 'D',
                        Description = "Dressing",
                        Dependency = Services.Traditional_Islamic_Service.GetServiceType(),
                        Hide = true,
                        IsRadioButton = true
                        
                    },
                    new ServiceItem(Services.Wafat_Prayer, 20)
                    {
                        Icon = 'P',
                        Description = "Wafat Prayer",
                        Dependency = Services.Traditional_Islamic_Service.GetServiceType(),
                        Hide = true
                    },
                    new ServiceItem(Services.Hafiz_Ceremony, 30)
                    {
                        Icon = 'h',
                        Description = "Hafiz Ceremony",
                        Dependency = Services.Traditional_Islamic_Service.GetServiceType(),
                        Hide = true
                    },
                    new ServiceItem(Services.Imam_Services, 0)
                    {
                        Icon = 'I',
                        Description = "Imam Services",
                        Dependency = Services.Traditional_Islamic_Service.GetServiceType(),
                        Hide = true,
                         Children = new ServiceItem[]{
                            new ServiceItem(Services.Admin, 0) { },
                            new ServiceItem(Services.Bathing, 0) { },
                             new ServiceItem(Services.Dressing, 0) { },
                             new ServiceItem(Services.Wafat_Prayer, 0) { },
                             new ServiceItem(Services.Hafiz_Ceremony, 0) { },

            }
                    }
                 
                }
            },

            new ServiceItem(Services.Repatriation, 150)
            {
                Icon = 'R',
                Description = "Repatriation",
                Dependency = Service_Type.Cremation
            },

             new ServiceItem(Services.Cemetery, 0)
            {
                Icon = 'F',
                Description = "Cemetery",
            },

            new ServiceItem(Services.Long_Cemetery, 2700)
            {
                Icon = 'L',
                Description = "Long Cemetery",
                Dependency = Service_Type.Cemetery,
            },

            new ServiceItem(Services.Private_Additional_Space, 500)
            {
                Icon = 'S',
                Description = "Private/Honorary",
                Dependency = Service_Type.Cemetery,
            },

            new ServiceItem(Services.Muheen_Standard, 210)
            {
                Icon = 'B',
                Description = "Muheen Standard - Burial",
                Dependency = Service_Type.Cemetery,
            },

            new ServiceItem(Services.Muheen_Deluxe, 330)
            {
                Icon = 'D',
                Description = "Muheen Deluxe - Burial",
                Dependency = Service_Type.Cemetery,
                Children = new ServiceItem[]{
                    new ServiceItem(Services.Terrace_Additional, 530)
                    {
                        // Unlike the other children, Terrace Additional depends on
                        // Service_Type.Cemetery directly rather than on its parent Muheen Deluxe's
                        // service type.
                        Icon = 'T',
                        Dependency = Service_Type.Cemetery,
                        Description = "Terrace Additional",
                        Hide = true
                    }
                }
            },


            new ServiceItem(Services.Check_In, 0m)
            {
                Icon = 'K',
                Description = "Check In"
            }

        };


        #region Onload and validation


        /// <summary>
        /// Creates the page and fills the Product list with the service catalogue.
        /// </summary>
        public CheckOutPage()
        {
            // Must run first because it creates the XAML-named elements; Product is not set until
            // this returns.
            InitializeComponent();
            // Binds one snapshot of the catalogue; later reads of AvailableServices yield
            // different objects from the ones bound here.
            Product.ItemsSource = AvailableServices;
        }

        /// <summary>
        /// Only logs the switch's new state (True or False) to debug output; the selection is not
        /// stored anywhere by this handler.
        /// </summary>
        void Switch_Toggled(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {

            // ToString on the bool from ToggledEventArgs.Value prints "True" or "False".
            Debug.Print(e.Value.ToString());

        }


        #endregion

        /// <summary>
        /// The body is empty, so any property-changing notification routed to this handler has no
        /// effect.
        /// </summary>
        void CheckOutPage_PropertyChanging(System.Object sender, Xamarin.Forms.PropertyChangingEventArgs e)
        {
        }
    }
}
