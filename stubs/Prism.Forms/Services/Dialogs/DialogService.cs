// Stand-in for Prism.Forms' dialog service (Prism.Services.Dialogs): a registered view shown over the page, closed by its view model.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Services.Dialogs
{
    public interface IDialogParameters : IParameters
    {
    }

    public class DialogParameters : ParametersBase, IDialogParameters
    {
        public DialogParameters()
        {
        }

        public DialogParameters(string query)
            : base(query)
        {
        }
    }

    public interface IDialogResult
    {
        Exception Exception { get; }

        IDialogParameters Parameters { get; }
    }

    public class DialogResult : IDialogResult
    {
        public Exception Exception { get; set; }

        public IDialogParameters Parameters { get; set; }
    }

    /// <summary>The view model of a dialog view.</summary>
    public interface IDialogAware
    {
        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);

        /// <summary>Raised by the view model to close the dialog, with the parameters the caller receives.</summary>
        event Action<IDialogParameters> RequestClose;
    }

    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public static class IDialogServiceExtensions
    {
        public static void ShowDialog(this IDialogService dialogService, string name)
        {
            dialogService.ShowDialog(name, null, null);
        }

        public static void ShowDialog(this IDialogService dialogService, string name, Action<IDialogResult> callback)
        {
            dialogService.ShowDialog(name, null, callback);
        }

        /// <summary>Shows the dialog; the task ends with its result when it closes.</summary>
        public static Task<IDialogResult> ShowDialogAsync(this IDialogService dialogService, string name, IDialogParameters parameters = null)
        {
            var completion = new TaskCompletionSource<IDialogResult>();
            dialogService.ShowDialog(name, parameters, result => completion.TrySetResult(result));
            return completion.Task;
        }
    }

    /// <summary>
    /// Shows the view registered with <c>RegisterDialog</c> under the name (else the application's view class of
    /// that name) on a page of its own on top of the modal stack; the view model's <see cref="IDialogAware.RequestClose"/> (or the back button, when
    /// <see cref="IDialogAware.CanCloseDialog"/> allows) closes it and hands the parameters to the callback.
    /// </summary>
    public class DialogService : IDialogService
    {
        private readonly IContainerProvider container;

        public DialogService(IContainerProvider container)
        {
            this.container = container;
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            try
            {
                parameters = parameters ?? new DialogParameters();
                var view = CreateView(name);
                if (!view.IsSet(ViewModelLocator.AutowireViewModelProperty))
                {
                    ViewModelLocator.SetAutowireViewModel(view, true);
                }
                var dialogAware = view.BindingContext as IDialogAware
                    ?? throw new InvalidOperationException($"The view model of the dialog '{name}' is not an IDialogAware.");
                var dialogPage = new DialogPage(view, dialogAware);
                dialogPage.Closed += closeParameters =>
                {
                    dialogAware.OnDialogClosed();
                    callback?.Invoke(new DialogResult { Parameters = closeParameters ?? new DialogParameters() });
                };
                dialogAware.OnDialogOpened(parameters);
                _ = ShowAsync(dialogPage, callback);
            }
            catch (Exception exception)
            {
                callback?.Invoke(new DialogResult { Exception = exception, Parameters = new DialogParameters() });
            }
        }

        /// <summary>The view registered under <paramref name="name"/>, else the application's view class of that name.</summary>
        private View CreateView(string name)
        {
            // Only this stub looks for a view class with that name in the application's assembly
            // when the name is not registered, and it needs exactly one non-abstract match. Prism
            // resolves only the name given to RegisterDialog, so an unregistered name ends in an
            // error there.
            if (container is IContainerRegistry registry && !registry.IsRegistered(typeof(object), name))
            {
                var viewType = Application.Current?.GetType().Assembly.GetTypes()
                    .Where(type => type.Name == name && typeof(View).IsAssignableFrom(type) && !type.IsAbstract).Take(2).ToList();
                if (viewType == null || viewType.Count != 1)
                {
                    throw new KeyNotFoundException($"No dialog is registered under the name '{name}'.");
                }
                return (View)container.Resolve(viewType[0]);
            }
            return container.Resolve(typeof(object), name) as View
                ?? throw new InvalidOperationException($"The dialog '{name}' is not a view.");
        }

        private static async Task ShowAsync(DialogPage dialogPage, Action<IDialogResult> callback)
        {
            try
            {
                using (Prism.Navigation.SystemGoBack.OwnNavigation())
                {
                    // This stub pushes the dialog as a separate page onto the main page's modal
                    // stack, without animation. Prism.Forms instead lays the dialog view over the
                    // current page's own content, behind a mask, with no navigation.
                    await Application.Current.MainPage.Navigation.PushModalAsync(dialogPage, false);
                }
            }
            catch (Exception exception)
            {
                callback?.Invoke(new DialogResult { Exception = exception, Parameters = new DialogParameters() });
            }
        }

        /// <summary>The page that holds a dialog view while it is shown.</summary>
        private sealed class DialogPage : ContentPage
        {
            private readonly IDialogAware dialogAware;
            private bool closed;

            public DialogPage(View view, IDialogAware dialogAware)
            {
                this.dialogAware = dialogAware;
                var viewModel = view.BindingContext;
                Content = view;
                view.BindingContext = viewModel;
                dialogAware.RequestClose += OnRequestClose;
            }

            public event Action<IDialogParameters> Closed;

            protected override bool OnBackButtonPressed()
            {
                OnRequestClose(new DialogParameters());
                return true;
            }

            private async void OnRequestClose(IDialogParameters parameters)
            {
                if (closed || !dialogAware.CanCloseDialog())
                {
                    return;
                }
                closed = true;
                dialogAware.RequestClose -= OnRequestClose;
                var modalStack = Application.Current.MainPage.Navigation.ModalStack;
                if (modalStack.Count > 0 && modalStack[modalStack.Count - 1] == this)
                {
                    using (Prism.Navigation.SystemGoBack.OwnNavigation())
                    {
                        await Application.Current.MainPage.Navigation.PopModalAsync(false);
                    }
                }
                Closed?.Invoke(parameters);
            }
        }
    }
}
