// Stand-in for XamForms.Controls.Calendar's Calendar: a month of day buttons with a title and arrows
// to move between months. A tap selects the day (SelectedDate, and SelectedDates when several may be
// selected), raises DateClicked, runs DateCommand with the day, and every second tap completes a
// range (SelectedRangeChanged). Days before MinDate or after MaxDate cannot be tapped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using Xamarin.Forms;

namespace XamForms.Controls
{
    /// <summary>
    /// A month calendar for picking a day or a range of days.
    /// </summary>
    public class Calendar : ContentView
    {
        private const int DayRows = 6;

        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(Calendar), null, BindingMode.TwoWay, propertyChanged: Redraw);

        public static readonly BindableProperty MinDateProperty =
            BindableProperty.Create(nameof(MinDate), typeof(DateTime?), typeof(Calendar), null, propertyChanged: Redraw);

        public static readonly BindableProperty MaxDateProperty =
            BindableProperty.Create(nameof(MaxDate), typeof(DateTime?), typeof(Calendar), null, propertyChanged: Redraw);

        public static readonly BindableProperty StartDayProperty =
            BindableProperty.Create(nameof(StartDay), typeof(DayOfWeek), typeof(Calendar), DayOfWeek.Sunday, propertyChanged: Redraw);

        public static readonly BindableProperty MultiSelectDatesProperty =
            BindableProperty.Create(nameof(MultiSelectDates), typeof(bool), typeof(Calendar), false);

        public static readonly BindableProperty DateCommandProperty =
            BindableProperty.Create(nameof(DateCommand), typeof(ICommand), typeof(Calendar), null);

        public static readonly BindableProperty TitleLeftArrowTextProperty =
            BindableProperty.Create(nameof(TitleLeftArrowText), typeof(string), typeof(Calendar), "<", propertyChanged: Redraw);

        public static readonly BindableProperty TitleLeftArrowFontFamilyProperty =
            BindableProperty.Create(nameof(TitleLeftArrowFontFamily), typeof(string), typeof(Calendar), null, propertyChanged: Redraw);

        public static readonly BindableProperty TitleLeftArrowFontSizeProperty =
            BindableProperty.Create(nameof(TitleLeftArrowFontSize), typeof(double), typeof(Calendar), 24d, propertyChanged: Redraw);

        public static readonly BindableProperty TitleRightArrowTextProperty =
            BindableProperty.Create(nameof(TitleRightArrowText), typeof(string), typeof(Calendar), ">", propertyChanged: Redraw);

        public static readonly BindableProperty TitleRightArrowFontFamilyProperty =
            BindableProperty.Create(nameof(TitleRightArrowFontFamily), typeof(string), typeof(Calendar), null, propertyChanged: Redraw);

        public static readonly BindableProperty TitleRightArrowFontSizeProperty =
            BindableProperty.Create(nameof(TitleRightArrowFontSize), typeof(double), typeof(Calendar), 24d, propertyChanged: Redraw);

        public static readonly BindableProperty DisabledBackgroundColorProperty =
            BindableProperty.Create(nameof(DisabledBackgroundColor), typeof(Color), typeof(Calendar), Color.Gray, propertyChanged: Redraw);

        public static readonly BindableProperty DisabledBorderColorProperty =
            BindableProperty.Create(nameof(DisabledBorderColor), typeof(Color), typeof(Calendar), Color.White, propertyChanged: Redraw);

        public static readonly BindableProperty DisabledBorderWidthProperty =
            BindableProperty.Create(nameof(DisabledBorderWidth), typeof(int), typeof(Calendar), 1, propertyChanged: Redraw);

        public static readonly BindableProperty DisabledFontSizeProperty =
            BindableProperty.Create(nameof(DisabledFontSize), typeof(double), typeof(Calendar), 12d, propertyChanged: Redraw);

        public static readonly BindableProperty DisabledTextColorProperty =
            BindableProperty.Create(nameof(DisabledTextColor), typeof(Color), typeof(Calendar), Color.Black, propertyChanged: Redraw);

        public static readonly BindableProperty SelectedBorderWidthProperty =
            BindableProperty.Create(nameof(SelectedBorderWidth), typeof(int), typeof(Calendar), 3, propertyChanged: Redraw);

        private readonly Button _previousMonthButton;
        private readonly Button _titleButton;
        private readonly Button _nextMonthButton;
        private readonly Label[] _dayNameLabels = new Label[7];
        private readonly Button[] _dayButtons = new Button[7 * DayRows];
        private readonly DateTime[] _dayButtonDates = new DateTime[7 * DayRows];
        private readonly Grid _daysGrid;
        private DateTime _shownMonth;
        private DateTime? _rangeStart;

        public Calendar()
        {
            _shownMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

            _previousMonthButton = new Button { HorizontalOptions = LayoutOptions.Start };
            _previousMonthButton.Clicked += (sender, e) => ShowMonth(_shownMonth.AddMonths(-1));
            _titleButton = new Button { HorizontalOptions = LayoutOptions.CenterAndExpand, BackgroundColor = Color.Transparent };
            _titleButton.Clicked += (sender, e) => ToggleVisibility();
            _nextMonthButton = new Button { HorizontalOptions = LayoutOptions.End };
            _nextMonthButton.Clicked += (sender, e) => ShowMonth(_shownMonth.AddMonths(1));

            _daysGrid = new Grid { ColumnSpacing = 1, RowSpacing = 1 };
            for (int column = 0; column < 7; column++)
            {
                _daysGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                _dayNameLabels[column] = new Label { HorizontalTextAlignment = TextAlignment.Center };
                _daysGrid.Children.Add(_dayNameLabels[column], column, 0);
            }

            for (int index = 0; index < _dayButtons.Length; index++)
            {
                int position = index;
                var dayButton = new Button { Padding = 0 };
                dayButton.Clicked += (sender, e) => SelectDay(_dayButtonDates[position]);
                _dayButtons[index] = dayButton;
                _daysGrid.Children.Add(dayButton, index % 7, 1 + index / 7);
            }

            Content = new StackLayout
            {
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { _previousMonthButton, _titleButton, _nextMonthButton }
                    },
                    _daysGrid
                }
            };

            ForceRedraw();
        }

        /// <summary>
        /// Raised when a day is tapped.
        /// </summary>
        public event EventHandler<DateTimeEventArgs> DateClicked;

        /// <summary>
        /// Raised when a second tap completes a range.
        /// </summary>
        public event EventHandler<DateRangeEventArgs> SelectedRangeChanged;

        /// <summary>
        /// The day tapped last (bound both ways).
        /// </summary>
        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        /// <summary>
        /// The selected days. When several may be selected, a tap adds or removes its day; otherwise
        /// it holds only the day tapped last. Call <see cref="ForceRedraw"/> after changing it.
        /// </summary>
        public List<DateTime> SelectedDates { get; } = new List<DateTime>();

        public DateTime? MinDate
        {
            get => (DateTime?)GetValue(MinDateProperty);
            set => SetValue(MinDateProperty, value);
        }

        public DateTime? MaxDate
        {
            get => (DateTime?)GetValue(MaxDateProperty);
            set => SetValue(MaxDateProperty, value);
        }

        /// <summary>
        /// The day each week starts with.
        /// </summary>
        public DayOfWeek StartDay
        {
            get => (DayOfWeek)GetValue(StartDayProperty);
            set => SetValue(StartDayProperty, value);
        }

        public bool MultiSelectDates
        {
            get => (bool)GetValue(MultiSelectDatesProperty);
            set => SetValue(MultiSelectDatesProperty, value);
        }

        /// <summary>
        /// Run with the tapped day.
        /// </summary>
        public ICommand DateCommand
        {
            get => (ICommand)GetValue(DateCommandProperty);
            set => SetValue(DateCommandProperty, value);
        }

        public string TitleLeftArrowText
        {
            get => (string)GetValue(TitleLeftArrowTextProperty);
            set => SetValue(TitleLeftArrowTextProperty, value);
        }

        public string TitleLeftArrowFontFamily
        {
            get => (string)GetValue(TitleLeftArrowFontFamilyProperty);
            set => SetValue(TitleLeftArrowFontFamilyProperty, value);
        }

        public double TitleLeftArrowFontSize
        {
            get => (double)GetValue(TitleLeftArrowFontSizeProperty);
            set => SetValue(TitleLeftArrowFontSizeProperty, value);
        }

        public string TitleRightArrowText
        {
            get => (string)GetValue(TitleRightArrowTextProperty);
            set => SetValue(TitleRightArrowTextProperty, value);
        }

        public string TitleRightArrowFontFamily
        {
            get => (string)GetValue(TitleRightArrowFontFamilyProperty);
            set => SetValue(TitleRightArrowFontFamilyProperty, value);
        }

        public double TitleRightArrowFontSize
        {
            get => (double)GetValue(TitleRightArrowFontSizeProperty);
            set => SetValue(TitleRightArrowFontSizeProperty, value);
        }

        public Color DisabledBackgroundColor
        {
            get => (Color)GetValue(DisabledBackgroundColorProperty);
            set => SetValue(DisabledBackgroundColorProperty, value);
        }

        public Color DisabledBorderColor
        {
            get => (Color)GetValue(DisabledBorderColorProperty);
            set => SetValue(DisabledBorderColorProperty, value);
        }

        public int DisabledBorderWidth
        {
            get => (int)GetValue(DisabledBorderWidthProperty);
            set => SetValue(DisabledBorderWidthProperty, value);
        }

        public double DisabledFontSize
        {
            get => (double)GetValue(DisabledFontSizeProperty);
            set => SetValue(DisabledFontSizeProperty, value);
        }

        public Color DisabledTextColor
        {
            get => (Color)GetValue(DisabledTextColorProperty);
            set => SetValue(DisabledTextColorProperty, value);
        }

        public int SelectedBorderWidth
        {
            get => (int)GetValue(SelectedBorderWidthProperty);
            set => SetValue(SelectedBorderWidthProperty, value);
        }

        /// <summary>
        /// Whether the days are shown; tapping the title switches it.
        /// </summary>
        public CalendarVisibility Visibility { get; private set; } = CalendarVisibility.Expanded;

        /// <summary>
        /// Hides the days and keeps only the title.
        /// </summary>
        public void CollapseCalendar()
        {
            Visibility = CalendarVisibility.Collapsed;
            _daysGrid.IsVisible = false;
        }

        /// <summary>
        /// Shows the days again.
        /// </summary>
        public void ExpandCalendar()
        {
            Visibility = CalendarVisibility.Expanded;
            _daysGrid.IsVisible = true;
        }

        /// <summary>
        /// Draws the shown month again from the current selection and limits. With no day selected,
        /// a half-picked range is forgotten too.
        /// </summary>
        public void ForceRedraw()
        {
            if (SelectedDates.Count == 0)
            {
                _rangeStart = null;
            }

            _previousMonthButton.Text = TitleLeftArrowText;
            _previousMonthButton.FontFamily = TitleLeftArrowFontFamily;
            _previousMonthButton.FontSize = TitleLeftArrowFontSize;
            _nextMonthButton.Text = TitleRightArrowText;
            _nextMonthButton.FontFamily = TitleRightArrowFontFamily;
            _nextMonthButton.FontSize = TitleRightArrowFontSize;
            _titleButton.Text = _shownMonth.ToString("MMMM yyyy", CultureInfo.CurrentCulture);

            var dayNames = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames;
            for (int column = 0; column < 7; column++)
            {
                _dayNameLabels[column].Text = dayNames[((int)StartDay + column) % 7];
            }

            int leadingDays = ((int)_shownMonth.DayOfWeek - (int)StartDay + 7) % 7;
            var firstShownDay = _shownMonth.AddDays(-leadingDays);
            for (int index = 0; index < _dayButtons.Length; index++)
            {
                var day = firstShownDay.AddDays(index);
                var dayButton = _dayButtons[index];
                _dayButtonDates[index] = day;
                dayButton.Text = day.Day.ToString(CultureInfo.InvariantCulture);
                dayButton.IsVisible = day.Month == _shownMonth.Month;

                bool enabled = IsSelectable(day);
                bool selected = SelectedDates.Contains(day) || (!MultiSelectDates && SelectedDate?.Date == day);
                dayButton.IsEnabled = enabled;
                if (!enabled)
                {
                    dayButton.BackgroundColor = DisabledBackgroundColor;
                    dayButton.BorderColor = DisabledBorderColor;
                    dayButton.BorderWidth = DisabledBorderWidth;
                    dayButton.TextColor = DisabledTextColor;
                    dayButton.FontSize = DisabledFontSize;
                }
                else
                {
                    dayButton.BackgroundColor = Color.White;
                    dayButton.BorderColor = selected ? Color.Accent : Color.LightGray;
                    dayButton.BorderWidth = selected ? SelectedBorderWidth : 1;
                    dayButton.TextColor = Color.Black;
                    dayButton.FontSize = DisabledFontSize;
                }
            }
        }

        private static void Redraw(BindableObject bindable, object oldValue, object newValue)
        {
            ((Calendar)bindable).ForceRedraw();
        }

        private bool IsSelectable(DateTime day)
        {
            return (MinDate == null || day >= MinDate.Value.Date) && (MaxDate == null || day <= MaxDate.Value.Date);
        }

        private void ShowMonth(DateTime month)
        {
            _shownMonth = new DateTime(month.Year, month.Month, 1);
            ForceRedraw();
        }

        private void ToggleVisibility()
        {
            if (Visibility == CalendarVisibility.Expanded)
            {
                CollapseCalendar();
            }
            else
            {
                ExpandCalendar();
            }
        }

        private void SelectDay(DateTime day)
        {
            if (!IsSelectable(day))
            {
                return;
            }

            if (MultiSelectDates)
            {
                if (!SelectedDates.Remove(day))
                {
                    SelectedDates.Add(day);
                }
            }
            else
            {
                SelectedDates.Clear();
                SelectedDates.Add(day);
            }

            SelectedDate = day;
            ForceRedraw();

            DateClicked?.Invoke(this, new DateTimeEventArgs(day));

            var command = DateCommand;
            if (command != null && command.CanExecute(day))
            {
                command.Execute(day);
            }

            if (_rangeStart == null)
            {
                _rangeStart = day;
            }
            else
            {
                var first = _rangeStart.Value <= day ? _rangeStart.Value : day;
                var last = _rangeStart.Value <= day ? day : _rangeStart.Value;
                _rangeStart = null;
                SelectedRangeChanged?.Invoke(this, new DateRangeEventArgs(first, last));
            }
        }
    }
}
