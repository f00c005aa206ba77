/*
 * Backs the add-and-edit vehicle form. Initialize fills the bindable properties either with
 * defaults for a new vehicle or from a VehicleDetailViewModel passed in by navigation, and most
 * property setters rerun CheckIsDetailsFilled so IsDetailsFilled tracks whether the mandatory
 * fields are valid. Document images are taken or picked, base64-encoded and uploaded at once; the
 * service returns the URL kept in RegistrationCertificateUrl or InsuranceUrl, and deletion posts
 * that URL back for removal. Save checks the year, geocodes any branch address and returns a new
 * VehicleDetailViewModel to the previous page through navigation parameters without posting it
 * itself. CanNavigate acts as a shared busy flag that enables or disables every command while work
 * is in progress.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.GoogleMaps;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Resx;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.AppCenter.Crashes;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Microsoft.AppCenter.Analytics;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using System.Linq;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    /// <summary>
    /// State lives in private fields exposed through Prism SetProperty properties. A setter's
    /// callback runs only when the value actually changes, and that is what keeps IsDetailsFilled
    /// current.
    /// </summary>
    public class AddVehiclePageViewModel : ViewModelBase
    {
        /// <summary>
        /// Read from the IsNew navigation parameter and sent back unchanged by Save under the same
        /// key.
        /// </summary>
        private bool _isNewVehicle;
        private bool _isDetailsFilled;
        private bool _isEnlargeImage;
        private bool _isCustomMakeModel;
        private bool _validateGST;
        private string _vehicleNumber;
        private string _vehicleMake;
        private string _vehicleModel;
        private string _vehicleVinNo;
        private string _VehicleColor;
        private string _fuelType;
        private string _ownerContactInfo;
        private string _engineNumber;
        private string _chassisNumber;
        private string _insurancePolicyNumber;
        private string _insurancePlaceOfIssue;
        private string _insuranceCompany;
        private string _vehicleYear;
        private string _kmDriven;
        private string _registrationCertificateUrl;
        private string _insuranceUrl;
        private string _enlargedImage;
        private string _customVehicleMake;
        private string _customVehicleModel;
        private string _insuranceGSTIN;
        private string _insuranceBranchAddress;
        /// <summary>
        /// Holds the branch address as it was loaded for an edit. InsuranceBranchAddress starts
        /// from the same value, but only InsuranceBranchAddress is read by Save.
        /// </summary>
        private string _originalAddress;
        /// <summary>
        /// Together with _validationError this stays empty while the GSTIN is blank; OnChangeGSTIN
        /// fills both once any GSTIN text is present.
        /// </summary>
        private string _validationRegex;
        private string _validationError;
        /// <summary>
        /// CheckIsDetailsFilled treats default(DateTime) as "not set", so a catalogue make/model
        /// cannot pass until this holds a real date.
        /// </summary>
        private DateTime _insuranceExpiryDate;
        /// <summary>
        /// Set to 1 for the normal form and 0.3 while an image is enlarged over it.
        /// </summary>
        private double _parentGridOpacity;
        /// <summary>
        /// Holds the vehicle passed in for an edit; it stays null for a new vehicle.
        /// </summary>
        private VehicleDetailViewModel vehicleDetail;

        /// <summary>
        /// All twelve commands are built in the constructor with ObservesCanExecute(() =&gt;
        /// CanNavigate). Setting CanNavigate to false therefore disables every one of them at once,
        /// and setting it to true enables them again.
        /// </summary>
        public DelegateCommand CommandSave { get; private set; }
        public DelegateCommand CommandAddRegistrationCertificate { get; private set; }
        public DelegateCommand CommandAddInsurance { get; private set; }
        public DelegateCommand CommandPickRegistrationCertificate { get; private set; }
        public DelegateCommand CommandPickInsurance { get; private set; }
        public DelegateCommand CommandCancel { get; private set; }
        public DelegateCommand CommandDeleteRegistrationCertificate { get; private set; }
        public DelegateCommand CommandDeleteInsurance { get; private set; }
        public DelegateCommand CommandEnlargeRegistrationCertificate { get; private set; }
        public DelegateCommand CommandEnlargeInsurance { get; private set; }
        public DelegateCommand CommandCloseImage { get; private set; }
        public DelegateCommand CommandPictureOpenExternal { get; private set; }

        /// <summary>
        /// Initialize replaces this from NewId for a new vehicle, or from the passed vehicle's Id
        /// when one is given; otherwise Save sends 1.
        /// </summary>
        private int _vehicleId = 1;
        public List<string> _fuelTypes = new List<string>();
        private ObservableCollection<string> _vehicleMakes = new ObservableCollection<string>();
        /// <summary>
        /// Starts with a single empty entry, so before a catalogue make is chosen the model list
        /// holds just an empty string. OnSelectMake replaces it.
        /// </summary>
        private ObservableCollection<string> _vehicleModels = new ObservableCollection<string> { string.Empty };

        /// <summary>
        /// FuelTypes depends on whether the branch's vehicle type is anything other than
        /// TwoWheeler. Setting VehicleModel to empty changes it from null, so CheckIsDetailsFilled
        /// runs once. IsCustomMakeModel is already false, and its setter has no callback.
        /// </summary>
        public AddVehiclePageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            CommandCancel = new DelegateCommand(Cancel).ObservesCanExecute(() => CanNavigate);
            CommandSave = new DelegateCommand(Save).ObservesCanExecute(() => CanNavigate);
            CommandAddRegistrationCertificate = new DelegateCommand(AddRegistrationCertificate).ObservesCanExecute(() => CanNavigate);
            CommandAddInsurance = new DelegateCommand(AddInsurance).ObservesCanExecute(() => CanNavigate);
            CommandPickRegistrationCertificate = new DelegateCommand(PickRegistrationCertificate).ObservesCanExecute(() => CanNavigate);
            CommandPickInsurance = new DelegateCommand(PickInsurance).ObservesCanExecute(() => CanNavigate);
            CommandDeleteRegistrationCertificate = new DelegateCommand(DeleteRegistrationCertificate).ObservesCanExecute(() => CanNavigate);
            CommandDeleteInsurance = new DelegateCommand(DeleteInsurance).ObservesCanExecute(() => CanNavigate);
            CommandEnlargeRegistrationCertificate = new DelegateCommand(EnlargeRegistrationCertificate).ObservesCanExecute(() => CanNavigate);
            CommandEnlargeInsurance = new DelegateCommand(EnlargeInsurance).ObservesCanExecute(() => CanNavigate);
            CommandCloseImage = new DelegateCommand(CloseImage).ObservesCanExecute(() => CanNavigate);
            CommandPictureOpenExternal = new DelegateCommand(OpenPictureExternal).ObservesCanExecute(() => CanNavigate);
            FuelTypes = AutomobileHelper.GetFuelTypes(App.Branch.VehicleType != VehicleTypes.TwoWheeler);
            VehicleModel = string.Empty;
            IsCustomMakeModel = false;
        }

        /// <summary>
        /// Both paths load VehicleMakes first, because the edit path tests the saved make against
        /// that list. ParentGridOpacity is reset to 1 so that no dimming from an enlarged image is
        /// left over.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            ParentGridOpacity = 1;
            VehicleMakes = AutomobileHelperMethods.PopulateMakesBasedOnBranch();
            _isNewVehicle = parameters.GetValue<bool>("IsNew");
            if (_isNewVehicle)
            {
                // DateTime.Now gives the non-default expiry date that CheckIsDetailsFilled
                // requires. FuelType defaults to the first entry, so FuelTypes must not be empty
                // here, or First throws InvalidOperationException.
                InsuranceExpiryDate = DateTime.Now;
                _vehicleId = parameters.GetValue<int>("NewId");
                FuelType = FuelTypes.First();
                Title = AppResources.StringAddVehicle;
                IsCustomMakeModel = false;
            }
            else
            {
                vehicleDetail = parameters.GetValue<VehicleDetailViewModel>("Vehicle");
                if (vehicleDetail != null)
                {
                    _vehicleId = vehicleDetail.Id;
                    // A make that is missing from the branch's make list marks the vehicle as
                    // using a custom make and model. This first value decides how the VehicleMake
                    // setter below reacts.
                    IsCustomMakeModel = VehicleMakes.Contains(vehicleDetail.Make) ? false : true;
                    Title = AppResources.StringEditVehicle;
                    // Spaces are removed and the number is cut to at most 10 characters. For
                    // example, "AB 12 CD 3456" becomes "AB12CD3456", and a null number becomes
                    // empty.
                    string vehicleNo = vehicleDetail.Number?.Replace(" ", string.Empty) ?? string.Empty;
                    if (vehicleNo.Length > 10)
                    {
                        vehicleNo = vehicleNo.Substring(0, 10);
                    }
                    VehicleNumber = vehicleNo;
                    // The make must be set before the model. Its setter runs OnSelectMake, which
                    // for a catalogue make clears VehicleModel and reloads VehicleModels, so a
                    // model set earlier would be wiped.
                    VehicleMake = vehicleDetail.Make;
                    VehicleModel = vehicleDetail.Model;
                    // IsCustomMakeModel is recomputed from whether VehicleModels contains the
                    // saved model, and this value decides whether the custom make and model fields
                    // are filled. For a custom make, OnSelectMake did not reload the list, so the
                    // check runs against the list as it stood before.
                    IsCustomMakeModel = VehicleModels.Contains(vehicleDetail.Model) ? false : true;
                    CustomVehicleMake = IsCustomMakeModel ? vehicleDetail.Make : string.Empty;
                    CustomVehicleModel = IsCustomMakeModel ? vehicleDetail.Model : string.Empty;
                    // A year of 0 or less shows as an empty field rather than "0".
                    VehicleYear = vehicleDetail.Year > 0 ? vehicleDetail.Year.ToString() : string.Empty;
                    VehicleColor = vehicleDetail.Color;
                    FuelType = vehicleDetail.FuelType;
                    ChassisNumber = vehicleDetail.ChassisNumber;
                    EngineNumber = vehicleDetail.EngineNumber;
                    RegistrationCertificateUrl = vehicleDetail.RegistrationCertificateData;
                    // VehicleInsuranceDetails is read without a null check, so any vehicle passed
                    // in for an edit must carry it.
                    InsurancePolicyNumber = vehicleDetail.VehicleInsuranceDetails.PolicyNumber;
                    InsurancePlaceOfIssue = vehicleDetail.VehicleInsuranceDetails.PlaceOfIssue;
                    InsuranceExpiryDate = vehicleDetail.VehicleInsuranceDetails.ExpiryDate;
                    InsuranceCompany = vehicleDetail.VehicleInsuranceDetails.Company;
                    InsuranceUrl = vehicleDetail.VehicleInsuranceDetails.InsuranceData;
                    InsuranceGSTIN = vehicleDetail.VehicleInsuranceDetails.GSTIN;
                    // Both address properties start from the saved branch address.
                    OriginalAddress = vehicleDetail.VehicleInsuranceDetails.BranchAddress;
                    InsuranceBranchAddress = vehicleDetail.VehicleInsuranceDetails.BranchAddress;
                    // The InsuranceGSTIN setter runs OnChangeGSTIN only when the value changes. If
                    // the saved GSTIN is null, the field does not change and no callback fires, so
                    // this explicit call still sets the regex state and recomputes
                    // IsDetailsFilled.
                    OnChangeGSTIN();
                }
            }
        }

        /// <summary>
        /// The four add and pick handlers share one shape: block commands, refuse with an alert
        /// unless IsDetailsFilled, then start the capture or pick. IsDetailsFilled guarantees a
        /// non-empty VehicleNumber, which the upload request carries.
        /// </summary>
        private async void AddRegistrationCertificate()
        {
            CanNavigate = false;
            if (!IsDetailsFilled)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorMandatoryDetails);
                CanNavigate = true;
                return;
            }

            TakePhoto(true);
            CanNavigate = true;
        }

        private async void AddInsurance()
        {
            CanNavigate = false;
            if (!IsDetailsFilled)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorMandatoryDetails);
                CanNavigate = true;
                return;
            }

            TakePhoto(false);
            CanNavigate = true;
        }

        /// <summary>
        /// Makes the same checks as the add handlers, but the image comes from the photo library
        /// through SelectImageFile.
        /// </summary>
        private async void PickRegistrationCertificate()
        {
            CanNavigate = false;
            if (!IsDetailsFilled)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorMandatoryDetails);
                CanNavigate = true;
                return;
            }

            SelectImageFile(true);
            CanNavigate = true;
        }

        private async void PickInsurance()
        {
            CanNavigate = false;
            if (!IsDetailsFilled)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorMandatoryDetails);
                CanNavigate = true;
                return;
            }

            SelectImageFile(false);
            CanNavigate = true;
        }

        /// <summary>
        /// Goes back with IsCancelled set to true and no vehicle, so nothing entered on this form
        /// is passed back.
        /// </summary>
        private async void Cancel()
        {
            CanNavigate = false;
            await NavigationService.GoBackAsync(new NavigationParameters { { "IsCancelled", true } });
            CanNavigate = true;
        }

        /// <summary>
        /// Only asks for confirmation. DeletePhoto itself blocks the commands and shows the loading
        /// indicator while the server removes the file.
        /// </summary>
        private async void DeleteRegistrationCertificate()
        {
            if (await UserDialogs.Instance.ConfirmAsync(AppMessages.VehicleImageDeleteConfirmation, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
            {
                DeletePhoto(RegistrationCertificateUrl, true);
            }
        }

        private async void DeleteInsurance()
        {
            if (await UserDialogs.Instance.ConfirmAsync(AppMessages.VehicleImageDeleteConfirmation, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
            {
                DeletePhoto(InsuranceUrl, false);
            }
        }

        private void EnlargeRegistrationCertificate()
        {
            CanNavigate = false;
            EnlargeImage(RegistrationCertificateUrl);
            CanNavigate = true;
        }

        private void EnlargeInsurance()
        {
            CanNavigate = false;
            EnlargeImage(InsuranceUrl);
            CanNavigate = true;
        }

        /// <summary>
        /// Empty or whitespace URLs are ignored, so enlarging an empty document slot changes
        /// nothing. Otherwise the form is dimmed to 0.3 opacity and the overlay is given the URL;
        /// CloseImage undoes all three settings.
        /// </summary>
        private void EnlargeImage(string enlargedImageUrl)
        {
            if (!string.IsNullOrWhiteSpace(enlargedImageUrl))
            {
                ParentGridOpacity = 0.3;
                IsEnlargeImage = true;
                EnlargedImage = enlargedImageUrl;
            }
        }

        private void CloseImage()
        {
            ParentGridOpacity = 1;
            IsEnlargeImage = false;
            EnlargedImage = string.Empty;
        }

        /// <summary>
        /// Opens the currently enlarged image in the system browser through Xamarin.Essentials.
        /// Nothing happens when no image is enlarged, because CloseImage clears EnlargedImage.
        /// </summary>
        private async void OpenPictureExternal()
        {
            if (!string.IsNullOrWhiteSpace(EnlargedImage))
            {
                await Browser.OpenAsync(EnlargedImage);
            }
        }

        /// <summary>
        /// CheckStorageDetails must return true before the picker opens. A cancelled pick gives no
        /// file path, so nothing is uploaded.
        /// </summary>
        private async void SelectImageFile(bool isRegistartionCertificate)
        {
            try
            {
                if (await CheckStorageDetails())
                {
                    // Picks a large photo with its rotation corrected and its metadata dropped.
                    var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                    {
                        SaveMetaData = false,
                        RotateImage = true,
                        ModalPresentationStyle = MediaPickerModalPresentationStyle.FullScreen,
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Large
                    });
                    if (!string.IsNullOrWhiteSpace(file?.Path))
                    {
                        // The picked image stream is converted to a base64 string and sent as
                        // DocumentImageData.
                        var imageUrl = (file != null ? file.GetStream().ConvertToBase64() : null) ?? string.Empty;
                        try
                        {
                            Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
                            // Posts to UploadVehicleDocuments with the device bearer token.
                            // IsRegistraion tells the server which document slot the image belongs
                            // to.
                            var response = await ServiceClient.PostAsync<UploadDocumentsRequest, UploadDocumentsResponse>
                            (
                                MethodOperations.PostTokenBearer
                                , "Post"
                                , "{0}/Customer/UploadVehicleDocuments"
                                , new UploadDocumentsRequest
                                {
                                    DocumentImageData = imageUrl,
                                    VehicleNumber = VehicleNumber,
                                    IsRegistraion = isRegistartionCertificate
                                }
                                , LocalSettings.DeviceInfo.Token
                                , string.Empty
                                , null
                            ) ;
                            // A null response leaves the existing URL in place. Otherwise the
                            // returned DocumentImageUrl replaces the slot's URL, so a second
                            // upload replaces the first rather than adding to it.
                            if (response != null)
                            {
                                if (isRegistartionCertificate)
                                {
                                    RegistrationCertificateUrl = response.DocumentImageUrl;
                                }
                                else
                                {
                                    InsuranceUrl = response.DocumentImageUrl;
                                }
                            }
                        }
                        catch (Exception theException)
                        {
                            // The loading indicator is hidden before the alert, and the finally
                            // block hides it again. With internet access the exception is reported
                            // to App Center and its message is shown; without access, an offline
                            // message is shown instead.
                            UserDialogs.Instance.HideLoading();
                            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                            {
                                Crashes.TrackError(theException);
                                await UserDialogs.Instance.AlertAsync(theException.Message);
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                            }
                        }
                        finally
                        {
                            UserDialogs.Instance.HideLoading();
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Asks the service to remove the stored document at imageUrl. The local URL is cleared
        /// only when the response reports IsDeleted; a false or null response keeps it.
        /// </summary>
        private async void DeletePhoto(string imageUrl, bool isRegistration)
        {
            try
            {
                CanNavigate = false;
                UserDialogs.Instance.ShowLoading();
                var photoDeleteResponse = await ServiceClient.PostAsync<DeletePhotoRequest, DeletePhotoResponse>
                (
                    MethodOperations.PostTokenBearer
                    , "Post"
                    , "{0}/Customer/RemoveVehicleDocuments"
                    , new DeletePhotoRequest { ImageUrl = imageUrl }
                    , LocalSettings.DeviceInfo.Token
                    , string.Empty
                );
                if (photoDeleteResponse != null && photoDeleteResponse.IsDeleted)
                {
                    if (isRegistration)
                    {
                        RegistrationCertificateUrl = string.Empty;
                    }
                    else
                    {
                        InsuranceUrl = string.Empty;
                    }
                }
            }
            catch (Exception theException)
            {
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(theException);
                    await UserDialogs.Instance.AlertAsync(theException.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                // Restores CanNavigate and hides the loading indicator whether the call succeeded
                // or threw.
                CanNavigate = true;
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Camera path of the upload. It uses the same request and the same handling of results and
        /// errors as SelectImageFile, but the image is captured with the rear camera.
        /// </summary>
        private async void TakePhoto(bool isRegistartionCertificate)
        {
            try
            {
                if (await CheckCameraDetails())
                {
                    using (var memoryStream = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        Directory = "infopoint",
                        Name = $"ip-{DateTime.Now.TimeOfDay}.jpg",
                        AllowCropping = true,
                        SaveMetaData = false,
                        SaveToAlbum = false,
                        DefaultCamera = CameraDevice.Rear,
                        CompressionQuality = 25,
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Large
                    }))
                    {
                        // The using block disposes the captured MediaFile once the upload is done.
                        // A cancelled capture gives null, and the upload is skipped.
                        if (!string.IsNullOrWhiteSpace(memoryStream?.Path))
                        {
                            var imageUrl = (memoryStream != null ? memoryStream.GetStream().ConvertToBase64() : null) ?? string.Empty;
                            try
                            {
                                Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
                                var response = await ServiceClient.PostAsync<UploadDocumentsRequest, UploadDocumentsResponse>
                                (
                                    MethodOperations.PostTokenBearer
                                    , "Post"
                                    , "{0}/Customer/UploadVehicleDocuments"
                                    , new UploadDocumentsRequest
                                    {
                                        DocumentImageData = imageUrl,
                                        VehicleNumber = VehicleNumber,
                                        IsRegistraion = isRegistartionCertificate
                                    }
                                    , LocalSettings.DeviceInfo.Token
                                    , string.Empty
                                    , null
                                );
                                if (response != null)
                                {
                                    if (isRegistartionCertificate)
                                    {
                                        RegistrationCertificateUrl = response.DocumentImageUrl;
                                    }
                                    else
                                    {
                                        InsuranceUrl = response.DocumentImageUrl;
                                    }
                                }
                            }
                            catch (Exception theException)
                            {
                                UserDialogs.Instance.HideLoading();
                                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                                {
                                    Crashes.TrackError(theException);
                                    await UserDialogs.Instance.AlertAsync(theException.Message);
                                }
                                else
                                {
                                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                                }
                            }
                            finally
                            {
                                UserDialogs.Instance.HideLoading();
                            }
                        }
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Validates the year and the branch address, builds the vehicle from the form and passes
        /// it back. Nothing is sent to the service here.
        /// </summary>
        private async void Save()
        {
            CanNavigate = false;
            // A blank year leaves vehicleYear at 0 and skips the year check. A filled year must be
            // exactly four characters long and not after the current year: "20" fails with
            // ErrorYear, and "20301" fails both tests and shows ErrorFutureYear, which takes
            // precedence.
            int.TryParse(VehicleYear, out int vehicleYear);
            if (!string.IsNullOrWhiteSpace(VehicleYear))
            {
                if (VehicleYear.Length != 4 || vehicleYear > DateTime.Now.Year)
                {
                    string yearError = vehicleYear > DateTime.Now.Year ? AppMessages.ErrorFutureYear : AppMessages.ErrorYear;
                    await UserDialogs.Instance.AlertAsync(yearError);
                    CanNavigate = true;
                    return;
                }
            }
            UserDialogs.Instance.ShowLoading();
            string address = string.Empty;
            // A non-blank branch address is geocoded, and status "OK" in any letter case accepts
            // it. The first result's formatted address then replaces the typed text; any other
            // status stops the save with an alert. A blank address skips geocoding, and
            // BranchAddress is saved empty.
            if (!string.IsNullOrWhiteSpace(InsuranceBranchAddress))
            {
                GeocodeResult result = await GoogleMapsHelper.GeocodeAddress(App.AppConfiguration.ServiceConfig.GoogleMapsApiGeocodeURL, InsuranceBranchAddress);
                var isValid = result?.Status?.ToLower() == "ok";
                if (isValid)
                {
                    address = result.Results[0].FormattedAddress;
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppMessages.InvalidAddress, title: AppResources.StringError, okText: AppResources.StringOK);
                    CanNavigate = true;
                    return;
                }
            }
            // Each text value is trimmed, and null becomes empty. Make and Model come from the
            // custom fields when IsCustomMakeModel is set and from the catalogue selections
            // otherwise. A branch serving Both vehicle types records the vehicle as FourWheeler;
            // otherwise the branch's own type is used.
            var vehicleDetailViewModel = new VehicleDetailViewModel
            {
                Id = _vehicleId,
                Number = VehicleNumber?.Trim() ?? string.Empty,
                Make = (IsCustomMakeModel ? CustomVehicleMake?.Trim() : VehicleMake?.Trim()) ?? string.Empty,
                Model = (IsCustomMakeModel ? CustomVehicleModel?.Trim() : VehicleModel?.Trim()) ?? string.Empty,
                VehicleType = App.Branch.VehicleType != VehicleTypes.Both ? App.Branch.VehicleType : VehicleTypes.FourWheeler,
                Year = vehicleYear,
                Color = VehicleColor?.Trim() ?? string.Empty,
                FuelType = FuelType?.Trim() ?? string.Empty,
                EngineNumber = EngineNumber?.Trim() ?? string.Empty,
                ChassisNumber = ChassisNumber?.Trim() ?? string.Empty,
                RegistrationCertificateData = RegistrationCertificateUrl?.Trim() ?? string.Empty,
                VehicleInsuranceDetails = new VehicleInsuranceDetails
                {
                    PolicyNumber = InsurancePolicyNumber?.Trim() ?? string.Empty,
                    PlaceOfIssue = InsurancePlaceOfIssue?.Trim() ?? string.Empty,
                    ExpiryDate = InsuranceExpiryDate,
                    Company = InsuranceCompany?.Trim() ?? string.Empty,
                    InsuranceData = InsuranceUrl?.Trim() ?? string.Empty,
                    GSTIN = InsuranceGSTIN?.Trim() ?? string.Empty,
                    BranchAddress = address?.Trim() ?? string.Empty
                }
            };
            UserDialogs.Instance.HideLoading();
            // The previous page receives IsCancelled false, the built vehicle and the IsNew flag.
            await NavigationService.GoBackAsync(new NavigationParameters
            {
                { "IsCancelled", false },
                { "VehicleDetail",  vehicleDetailViewModel },
                { "IsNew",  _isNewVehicle }
            });
            CanNavigate = true;
        }

        /// <summary>
        /// Runs from most property setters, so IsDetailsFilled is recomputed on each relevant edit.
        /// Each regex check has a 250 ms timeout, and Regex.IsMatch throws
        /// RegexMatchTimeoutException if that is exceeded. A non-blank GSTIN fails while
        /// ValidationRegex is empty.
        /// </summary>
        private void CheckIsDetailsFilled()
        {
            // There are two ways to pass. A custom make/model requires the number and both custom
            // names. A catalogue make/model requires the number, make, model, fuel type, a set expiry date and
            // a valid optional engine number, chassis number and GSTIN.
            IsDetailsFilled =
                (!string.IsNullOrEmpty(VehicleNumber)
                    && IsCustomMakeModel
                    && !string.IsNullOrEmpty(CustomVehicleMake)
                    && !string.IsNullOrWhiteSpace(CustomVehicleModel))
                || (!string.IsNullOrWhiteSpace(VehicleNumber)
                    && !string.IsNullOrWhiteSpace(VehicleMake)
                    && !string.IsNullOrWhiteSpace(VehicleModel)
                    && !string.IsNullOrWhiteSpace(FuelType)
                    && ((string.IsNullOrWhiteSpace(EngineNumber) || Regex.IsMatch(EngineNumber, _alphaNumericRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250))))
                    && ((string.IsNullOrWhiteSpace(ChassisNumber) || Regex.IsMatch(ChassisNumber, _alphaNumericRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250))))
                    && (InsuranceExpiryDate != default)
                    && (!string.IsNullOrWhiteSpace(InsuranceGSTIN)
                        ? (!string.IsNullOrWhiteSpace(ValidationRegex)
                            ? Regex.IsMatch(InsuranceGSTIN, ValidationRegex, RegexOptions.None, TimeSpan.FromMilliseconds(250))
                            : false)
                        : true));
        }

        /// <summary>
        /// Keeps the GSTIN validation state in step with the field. A blank GSTIN switches
        /// validation off and clears the pattern and message; any text switches it on with
        /// _gstRegex and the invalid-GSTIN message. The pattern must be set before
        /// CheckIsDetailsFilled runs, because that check fails a non-blank GSTIN while
        /// ValidationRegex is empty.
        /// </summary>
        private void OnChangeGSTIN()
        {
            if (string.IsNullOrWhiteSpace(InsuranceGSTIN))
            {
                ValidateGST = false;
                ValidationRegex = string.Empty;
                ValidationError = string.Empty;
            }
            else
            {
                ValidateGST = true;
                ValidationRegex = _gstRegex;
                ValidationError = AppResources.StringInvalidGSTIN;
            }

            CheckIsDetailsFilled();
        }

        /// <summary>
        /// Runs when VehicleMake changes. With a custom make it only revalidates. Otherwise it
        /// clears the current model list in place, resets the selected model and loads a new list
        /// for the make; a blank make leaves the list empty.
        /// </summary>
        private void OnSelectMake()
        {
            if (IsCustomMakeModel)
            {
                CheckIsDetailsFilled();
            }
            else
            {
                VehicleModels?.Clear();
                VehicleModel = string.Empty;
                if (!string.IsNullOrWhiteSpace(VehicleMake))
                {
                    VehicleModels = AutomobileHelperMethods.GetModels(VehicleMake);
                }
                CheckIsDetailsFilled();
            }
        }


        #region Properties

        /// <summary>
        /// Setters that pass a callback rerun validation when their value changes.
        /// CustomVehicleMake, OwnerContactInfo, and the URL and display properties do not.
        /// </summary>
        public string VehicleNumber { get => _vehicleNumber; set => SetProperty(ref _vehicleNumber, value, CheckIsDetailsFilled); }
        /// <summary>
        /// A new make triggers OnSelectMake, which also resets VehicleModel.
        /// </summary>
        public string VehicleMake { get => _vehicleMake; set => SetProperty(ref _vehicleMake, value, OnSelectMake); }
        public string VehicleModel { get => _vehicleModel; set => SetProperty(ref _vehicleModel, value, CheckIsDetailsFilled); }
        public string CustomVehicleMake { get => _customVehicleMake; set => SetProperty(ref _customVehicleMake, value); }
        public string CustomVehicleModel { get => _customVehicleModel; set => SetProperty(ref _customVehicleModel, value, CheckIsDetailsFilled); }
        public string VehicleYear { get => _vehicleYear; set => SetProperty(ref _vehicleYear, value, CheckIsDetailsFilled); }
        public string VehicleVinNo { get => _vehicleVinNo; set => SetProperty(ref _vehicleVinNo, value, CheckIsDetailsFilled); }
        public string VehicleColor { get => _VehicleColor; set => SetProperty(ref _VehicleColor, value, CheckIsDetailsFilled); }
        public string FuelType { get => _fuelType; set => SetProperty(ref _fuelType, value, CheckIsDetailsFilled); }
        public string KmDriven { get => _kmDriven; set => SetProperty(ref _kmDriven, value, CheckIsDetailsFilled); }
        public string OwnerContactInfo { get => _ownerContactInfo; set => SetProperty(ref _ownerContactInfo, value); }
        public string EngineNumber { get => _engineNumber; set => SetProperty(ref _engineNumber, value, CheckIsDetailsFilled); }
        public string ChassisNumber { get => _chassisNumber; set => SetProperty(ref _chassisNumber, value, CheckIsDetailsFilled); }
        public string InsurancePolicyNumber { get => _insurancePolicyNumber; set => SetProperty(ref _insurancePolicyNumber, value, CheckIsDetailsFilled); }
        public string InsurancePlaceOfIssue { get => _insurancePlaceOfIssue; set => SetProperty(ref _insurancePlaceOfIssue, value, CheckIsDetailsFilled); }
        public DateTime InsuranceExpiryDate { get => _insuranceExpiryDate; set => SetProperty(ref _insuranceExpiryDate, value, CheckIsDetailsFilled); }
        public string InsuranceCompany { get => _insuranceCompany; set => SetProperty(ref _insuranceCompany, value, CheckIsDetailsFilled); }
        /// <summary>
        /// Filled in the constructor. Initialize takes its first entry as the default fuel for a
        /// new vehicle.
        /// </summary>
        public List<string> FuelTypes { get => _fuelTypes; set => SetProperty(ref _fuelTypes, value); }
        public bool IsDetailsFilled { get => _isDetailsFilled; set => SetProperty(ref _isDetailsFilled, value); }
        public string RegistrationCertificateUrl { get => _registrationCertificateUrl; set => SetProperty(ref _registrationCertificateUrl, value); }
        public string InsuranceUrl { get => _insuranceUrl; set => SetProperty(ref _insuranceUrl, value); }
        public bool IsEnlargeImage { get => _isEnlargeImage; set => SetProperty(ref _isEnlargeImage, value); }
        public string EnlargedImage { get => _enlargedImage; set => SetProperty(ref _enlargedImage, value); }
        public double ParentGridOpacity { get => _parentGridOpacity; set => SetProperty(ref _parentGridOpacity, value); }
        public ObservableCollection<string> VehicleModels { get => _vehicleModels; set => SetProperty(ref _vehicleModels, value); }
        public ObservableCollection<string> VehicleMakes { get => _vehicleMakes; set => SetProperty(ref _vehicleMakes, value); }
        /// <summary>
        /// Changing this flag does not rerun CheckIsDetailsFilled by itself.
        /// </summary>
        public bool IsCustomMakeModel { get => _isCustomMakeModel; set => SetProperty(ref _isCustomMakeModel, value); }
        /// <summary>
        /// A GSTIN change goes through OnChangeGSTIN, so the regex is swapped before validation
        /// runs.
        /// </summary>
        public string InsuranceGSTIN { get => _insuranceGSTIN; set => SetProperty(ref _insuranceGSTIN, value, OnChangeGSTIN); }
        public string InsuranceBranchAddress { get => _insuranceBranchAddress; set => SetProperty(ref _insuranceBranchAddress, value); }
        public string OriginalAddress { get => _originalAddress; set => SetProperty(ref _originalAddress, value); }
        public string ValidationRegex { get => _validationRegex; set => SetProperty(ref _validationRegex, value); }
        public string ValidationError { get => _validationError; set => SetProperty(ref _validationError, value); }
        public bool ValidateGST { get => _validateGST; set => SetProperty(ref _validateGST, value); }
        #endregion
    }
}
