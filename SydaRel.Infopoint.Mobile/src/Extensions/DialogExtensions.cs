/*
 * Wraps Prism's callback-based ShowDialog in awaitable tasks by completing a TaskCompletionSource
 * from the close callback. If ShowDialog throws synchronously, the exception is placed on the
 * returned task instead of escaping the call.
 */
using System;
using System.Threading.Tasks;
using Prism.Services.Dialogs;

namespace SydaRel.Infopoint.Mobile.Extensions
{
    public static class DialogExtensions
    {
        /// <summary>
        /// The result is returned as given, including any Exception it carries, leaving the caller
        /// to inspect it.
        /// </summary>
        public static Task<IDialogResult> ShowDialogAsync(this IDialogService dialogService, string name)
        {
            var tcs = new TaskCompletionSource<IDialogResult>();
            try
            {
                dialogService.ShowDialog(name, result =>
                {
                    tcs.SetResult(result);
                });
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            return tcs.Task;
        }

        public static Task<IDialogResult> ShowDialogAsync(this IDialogService dialogService, string name, IDialogParameters parameters)
        {
            var tcs = new TaskCompletionSource<IDialogResult>();
            try
            {
                dialogService.ShowDialog(name, parameters, result =>
                {
                    // A result that carries an exception faults the task, so awaiting it rethrows
                    // that exception instead of returning the result.
                    if (result.Exception != null)
                    {
                        tcs.SetException(result.Exception);
                        return;
                    }
                    tcs.SetResult(result);
                });
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            return tcs.Task;
        }

        /// <summary>
        /// Shows a dialog without any specific parameter names (parameter name will be the same as type name)
        /// </summary>
        public static Task<T> ShowDialogAsync<T>(this IDialogService dialogService, string name)
        {
            var tcs = new TaskCompletionSource<T>();
            try
            {
                dialogService.ShowDialog(name, result =>
                {
                    if (result.Exception != null)
                    {
                        tcs.SetException(result.Exception);
                        return;
                    }
                    // The value is looked up by the simple type name, so a dialog returning a bool
                    // must close with a parameter named Boolean. For a generic type the name takes
                    // its arity-suffixed form, such as List`1.
                    tcs.SetResult(result.Parameters.GetValue<T>(typeof(T).Name));
                });
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            return tcs.Task;
        }
    }
}
