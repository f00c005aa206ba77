/*
 * Holds app-wide mutable state as static members of one class. This covers the service address,
 * session and payment keys, connection and feature flags, the current device and user, SignalR hub
 * connections, cached business data, and the names under which local settings are kept. The class
 * itself loads and saves nothing: other code assigns these members and reads them back. Every
 * value therefore lasts only as long as the process and starts at its default.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Xamarin.Forms;
using StarIoWrapper;

namespace SydaRel.Infopoint.Mobile.Core
{
    using Campaign = Base.Struct.Campaign;
    using Product = Base.Struct.Product;
    using Reservation = Base.Struct.Reservation;
    using BusinessEntity = Base.Struct.BusinessEntity;
    using MakeAndModels = Base.Struct.MakeAndModels;
    using MessageData = Base.Struct.MessageData;
    using CustomerPass = Base.Struct.CustomerPass;
    using DeviceInformation = Base.Struct.DeviceInformation;
    using BranchStats = Base.Struct.BranchStats;
    using CustomerGroup = Base.Struct.CustomerGroup;
    using UserProfile = Base.Struct.UserProfile;
    using AMCPlan = Base.Struct.AMCPlan;

    public static class LocalSettings
    {
        /// <summary>
        /// Starts null, so any code that reads it before it is assigned gets null.
        /// </summary>
        public static string ServiceUrl;

        /// <summary>
        /// Static login session ID obtained during successful login
        /// </summary>
        public static string LoginSessionId { get; set; }

        /// <summary>
        /// Payments key obtained from server for current account to process payments
        /// </summary>
        public static string PaymentsKey { get; set; }

        public static bool IsSimulator;

        public static bool IsMessagingConnected;

        public static bool IsActionHubConnected;

        /// <summary>
        /// Tell if the settings have been changed for the purpose of updating the device registration
        /// </summary>
        public static bool IsSettingsChanged;

        public static bool IsLocationServicesEnabled;

        public static bool IsDebug = false;

        public static bool IsTerminalConnectionInitialized;

        /// <summary>
        /// Starts as an empty string rather than null, so callers can use string methods on it
        /// without a null check; NotificationTag follows the same rule.
        /// </summary>
        public static string CountryCode { get; set; } = string.Empty;

        /// <summary>
        /// Use any object 
        /// </summary>
        public static object DummyObject = new object();

        #region Platform specific dependencies. Use these only when multiple cannot be used.
        public static DeviceInformation DeviceInfo;

        public static UserProfile User;

        /// <summary>
        /// There are two separate SignalR connections. Their connected state lives in the plain
        /// fields IsMessagingConnected and IsActionHubConnected, which other code sets and which
        /// are not derived from these objects.
        /// </summary>
        public static HubConnection HubMessaging;

        public static HubConnection HubAction;

        /// <summary>
        /// Contains locaiton info specific to the clients on Device.
        /// </summary>
        public static BranchStats Stats;

        public static string NotificationTag { get; set; } = string.Empty;

        public static PortInfo CashDrawer;
        #endregion

        #region Synchronized collections
        /// <summary>
        /// The list-typed collections have public setters, so other code can swap in a whole new
        /// list. Staff and CustomerGroups start null while the others start empty, so only those
        /// two need a null check before first use.
        /// </summary>
        public static List<Base.Struct.Product> Products { get; set; } = new List<Base.Struct.Product>();
        public static List<UserProfile> Staff { get; set; }
        public static List<CustomerGroup> CustomerGroups { get; set; }
        public static List<Base.Struct.Campaign> Campaigns { get; set; } = new List<Base.Struct.Campaign>();
        public static List<Base.Struct.Reservation> Reservations { get; set; } = new List<Base.Struct.Reservation>();
        /// <summary>
        /// The ConcurrentDictionary collections can only be replaced inside this class, so their
        /// references stay fixed and callers add, update and remove entries through the
        /// dictionary's own thread-safe methods.
        /// </summary>
        public static ConcurrentDictionary<string, List<Task>> InitDownloadTasks { get; private set; } = new ConcurrentDictionary<string, List<Task>>();
        public static ConcurrentDictionary<string, Base.Struct.MessageData> Messages { get; private set; } = new ConcurrentDictionary<string, Base.Struct.MessageData>();
        public static ConcurrentDictionary<string, Base.Struct.CustomerPass> CheckIns { get; private set; } = new ConcurrentDictionary<string, Base.Struct.CustomerPass>();
        public static List<Base.Struct.BusinessEntity> BusinessEntities { get; set; } = new List<Base.Struct.BusinessEntity>();
        public static List<AMCPlan> AMCPlans {get;set;} = new List<AMCPlan>();
        public static MakeAndModels MakeAndModels { get; set; } = new MakeAndModels();
        #endregion

        #region Local settings stored within App.Properties
        /// <summary>
        /// OfflineDbPath is a file name. The constants from LocalAuthenticationEnabled to
        /// CashDrawerInstalled each equal their own name and serve as lookup keys, so changing one
        /// of those strings leaves any value saved under the old key unreachable.
        /// </summary>
        public const string OfflineDbPath = "infopoint.db";
        public const string LocalAuthenticationEnabled = "LocalAuthenticationEnabled";
        public const string NotificationsEnabled = "NotificationsEnabled";
        public const string FixedPOSTerminal = "FixedPOSTerminal";
        public const string SidecarEnabled = "SidecarEnabled";
        public const string SidecarPayEnabled = "SidecarPayEnabled";
        public const string SidecarId = "SidecarId";
        public const string TerminalId = "TerminalId";
        public const string Language = "Language";
        public const string HandheldScanner = "HandheldScanner";
        public const string TestMode = "TestMode";
        public const string TerminalSoftwareUpdate = "TerminalSoftwareUpdate";
        public const string LoadProductsBeforeSearch = "LoadProductsBeforeSearch";
        public const string CashDrawerInstalled = "CashDrawerInstalled";
        public const string EnterpriseId = "XUVI";
        #endregion

        #region Global common objects
        /// <summary>
        /// Contains parent window reference.
        /// Do not use directly as value can be in either context reference, parent view or actual window instance
        /// </summary>
        public static Object ParentWindow { get; set;}
        #endregion
    }
}
