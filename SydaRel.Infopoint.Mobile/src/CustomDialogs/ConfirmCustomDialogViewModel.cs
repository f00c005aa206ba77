/*
 * Backs a Prism confirmation dialog offering up to three choices. OnDialogOpened copies the title,
 * message and button captions from the dialog parameters into bindable properties. Each choice
 * command closes the dialog by raising RequestClose with a parameter named Result that holds the
 * matching ConfirmResult, which the caller then reads from the dialog result.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Prism.Navigation;

namespace SydaRel.Infopoint.Mobile.CustomDialogs
{
    using ConfirmResult = Base.ConfirmResult;

    public class ConfirmCustomDialogViewModel : BindableBase, IDialogAware
    {
        private string _title;
        private string _message;
        private string _yesText;
        private string _noText;
        private string _cancelText;

        public DelegateCommand CloseCommand { get; }

        public DelegateCommand CommandOnChooseYes { get; }

        public DelegateCommand CommandOnChooseNo { get; }

        public DelegateCommand CommandOnChooseCancel { get; }

        public ConfirmCustomDialogViewModel()
        {
            CommandOnChooseYes = new DelegateCommand(OnChooseYes);
            CommandOnChooseNo = new DelegateCommand(OnChooseNo);
            CommandOnChooseCancel = new DelegateCommand(OnChooseCancel);
        }

        /// <summary>
        /// RequestClose is the Prism hook that closes the dialog. It is raised once per choice and
        /// carries that choice, so the caller's close callback receives it.
        /// </summary>
        private void SetResult(ConfirmResult confirmResult)
        {
            RequestClose.Invoke(new DialogParameters()
            {
                { "Result", confirmResult }
            });
        }

        private void OnChooseYes()
        {
            SetResult(ConfirmResult.Yes);
        }

        private void OnChooseNo()
        {
            SetResult(ConfirmResult.No);
        }

        private void OnChooseCancel()
        {
            SetResult(ConfirmResult.Cancel);
        }

        public event Action<IDialogParameters> RequestClose;

        /// <summary>
        /// Returning true lets the dialog close by any route, not only through the three choice
        /// commands.
        /// </summary>
        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Each value is read by a fixed key, so callers must use exactly these names.
            // Assigning through SetProperty raises change notifications, so the bound view
            // updates.
            Message = parameters.GetValue<string>("Message");
            Title = parameters.GetValue<string>("Title");
            YesText = parameters.GetValue<string>("YesText");
            NoText = parameters.GetValue<string>("NoText");
            CancelText = parameters.GetValue<string>("CancelText");
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string NoText
        {
            get => _noText;
            set => SetProperty(ref _noText, value);
        }

        public string YesText
        {
            get => _yesText;
            set => SetProperty(ref _yesText, value);
        }

        public string CancelText
        {
            get => _cancelText;
            set => SetProperty(ref _cancelText, value);
        }
    }
}
