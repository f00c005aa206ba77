/*
 * Builds the campaigns list view and attaches two behaviours to it. A ChildAdded handler counts
 * rows as they appear and asks the view's incremental loading behavior for more data once that
 * count nears the end of the grouped items. A pull-to-refresh command forwards to the page view
 * model. The row count is a local captured by the handler, so it lasts for the life of each
 * template instance and nothing here resets it. A helper also builds a template for tappable
 * status chips whose look depends on each item's Selected flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Controls;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CampaignsTemplate : ContentView
    {
        #region Constructors

        public CampaignsTemplate()
        {
            Init();
        }

        #endregion Constructors

        #region Private Helpers

        private void Init()
        {
            // CampaignsView is assigned by InitializeComponent, so this must run before any
            // handler is attached to it.
            InitializeComponent();

            #region List View Preload
            int numItemsAdded = 0;
            CampaignsView.ChildAdded += delegate
            {
                // Only the first IncrementalLoadingBehavior found is handled, because the body
                // returns after processing it.
                for (int i = 0; i < CampaignsView.Behaviors.Count; i++)
                {
                    if (CampaignsView.Behaviors[i] is IncrementalLoadingBehavior behaviorIncremental)
                    {
                        // While a load is running, the added child is not counted at all.
                        if (behaviorIncremental.IsLoading)
                            return;

                        // A value of -1 means no threshold was set, so the shared default applies.
                        var itemTreshold = behaviorIncremental.ItemTreshold == -1 ? ListViewBehavior.DefaultItemTreshold : behaviorIncremental.ItemTreshold;

                        int totalValue = 0;
                        // Example: two groups of 3 and 4 items off UWP give (3+2)+(4+2) = 11, so
                        // with a threshold of 5 a load is requested once numItemsAdded reaches 6.
                        foreach (var group in CampaignsView.ItemsSource)
                        {
                            if (Device.RuntimePlatform == Device.UWP && CampaignsView.IsGroupingEnabled)
                            {
                                // Each group counts as a flat 6 whatever its size, so two groups
                                // give 12.
                                totalValue += 6; // Add 6 when UWP & Grouping is ON
                            }
                            else
                            {
                                totalValue += (group as IList).Count + 2; // +2 for Header & Footer
                            }
                        }
                        // numItemsAdded carries over from one ChildAdded to the next, so the load
                        // triggers once the rows counted come within itemTreshold of totalValue.
                        if (numItemsAdded >= totalValue - itemTreshold)
                        {
                            behaviorIncremental.LoadMoreDataIfItIsAvailable();
                        }

                        // The counter counts down on every child added and wraps back to
                        // itemTreshold when it hits zero.
                        if (--behaviorIncremental._treshold == 0)
                        {
                            behaviorIncremental._treshold = itemTreshold;
                        }

                        // Rows are counted only when the view model's List is null; otherwise
                        // numItemsAdded stays unchanged.
                        var listViewName = (behaviorIncremental.BindingContext as IncrementalLoadingViewModel).List;
                        if (listViewName == null)
                        {
                            int oldValue = numItemsAdded;
                            if (behaviorIncremental.LastItemPushedState == ListViewBehavior.BehaviorState.CellAppearing)
                            {
                                // Adds one per appearing cell and stops growing once it reaches
                                // totalValue.
                                numItemsAdded = oldValue < totalValue ? ++oldValue : oldValue;

                            }
                            else
                            {
                                // Jumps by twice CountPush, for example 6 when CountPush is 3.
                                // Only the old value is checked against totalValue, so the result
                                // can pass it.
                                numItemsAdded = oldValue < totalValue ? oldValue += (behaviorIncremental.CountPush * 2) : oldValue;
                            }
                            // Leaves the counter at 1, so the next decrement reaches zero and
                            // resets it to itemTreshold.
                            behaviorIncremental._treshold = 1;
                        }
                        return;
                    }
                }
            };
            #endregion List View Preload
            CampaignsView.RefreshCommand = new Command(async () => {
                // With any other binding context no refresh is run, but the spinner is still ended
                // below.
                if (CampaignsView.BindingContext is CampaignsPageViewModel viewModel && viewModel != null)
                {
                    viewModel.CommandRefresh.Execute(null);
                    // Yields briefly after starting the refresh command, before the spinner is
                    // stopped.
                    await Task.Delay(1);
                }
                // Runs on every path, so the pull-to-refresh indicator never stays on.
                CampaignsView.EndRefresh();
            });
        }

        private DataTemplate CreateStatusTemplate()
        {
            // Each item becomes a fixed-width rounded frame holding its Status text.
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    Margin = new Thickness(2, 0),
                    Padding = new Thickness(0),
                    CornerRadius = 10f,
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 75
                };

                var tapGesture = new TapGestureRecognizer();
                // The command comes from the nearest ancestor whose binding context is a
                // CampaignsPageViewModel, and the tapped item itself is passed as the parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("CommandSelectStatus",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CampaignsPageViewModel))));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tapGesture);

                object themeIconColor = null;
                // Looks in this view's resources first and then in the application's. If neither
                // has the key, themeIconColor stays null and is used as the selected background.
                if (!Resources.TryGetValue("ThemeIconColor", out themeIconColor))
                    Application.Current?.Resources.TryGetValue("ThemeIconColor", out themeIconColor);

                // When Selected is true, the frame takes the theme colour, loses its border colour
                // and gains a shadow.
                var frameTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("Selected"),
                    Value = true
                };
                frameTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = themeIconColor });
                frameTrigger.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = Color.Transparent });
                frameTrigger.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = true });
                frame.Triggers.Add(frameTrigger);

                var statusLabel = new Label
                {
                    Padding = new Thickness(5),
                    FontAttributes = FontAttributes.None,
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center
                };
                statusLabel.SetBinding(Label.TextProperty, new Binding("Status"));

                // A selected chip shows its label in bold white over the theme background.
                var labelTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("Selected"),
                    Value = true
                };
                labelTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
                labelTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
                statusLabel.Triggers.Add(labelTrigger);

                frame.Content = statusLabel;
                return frame;
            });
        }

        #endregion Private Helpers
    }
}
