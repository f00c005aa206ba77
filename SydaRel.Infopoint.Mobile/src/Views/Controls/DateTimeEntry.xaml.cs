/*
 * Combines a title label, a date picker and a time picker from the XAML layout into one control
 * whose DateTimeValue holds the combined moment. Bindable properties copy title text, font sizes,
 * text colour and frame margin onto those child controls whenever they change. A DateTimeValue
 * change beyond the seconds field moves the date and hour/minute into the pickers. A date picked
 * in the date picker, or a new Time, is combined back into DateTimeValue, and each direction
 * compares before setting so an equal value is not written back.
 */
using System;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;
using Xamarin.Forms.Xaml.Internals;

namespace SydaRel.Infopoint.Mobile.Views.Controls {
	public partial class DateTimeEntry : Grid {
		
		/// <summary>
		/// Backing field for Time, the time of day that is added to a date whenever DateTimeValue
		/// is rebuilt.
		/// </summary>
		private System.TimeSpan _time;

		public static readonly BindableProperty TitleProperty = BindableProperty.CreateAttached("Title", typeof(string), typeof(DateTimeEntry), null, propertyChanged: (bindable, oldValue, newValue) => ((DateTimeEntry)bindable).title.Text = (string)newValue);

		/// <summary>
		/// System.DateTime.Now is evaluated once, when the type is initialized, so every instance
		/// starts at that same moment; the two-way default sends picker edits back to a bound
		/// source.
		/// </summary>
		public static readonly BindableProperty DateTimeValueProperty = BindableProperty.CreateAttached("DateTimeValue", typeof(System.DateTime), typeof(DateTimeEntry), System.DateTime.Now, defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => 
		{
			var oldVal = (System.DateTime)oldValue;
			var newVal = (System.DateTime)newValue;
			// Removing each value's seconds compares at minute level, so 10:15:30 to 10:15:45
			// leaves the pickers alone while 10:15 to 10:16 updates them.
			if (oldVal.AddSeconds(-oldVal.Second) != newVal.AddSeconds(-newVal.Second))
			{
				var entry = (DateTimeEntry)bindable;
				entry.timePicker.Time = new System.TimeSpan(0, newVal.Hour, newVal.Minute, 0);
				entry.datePicker.Date = newVal.Date;
			}
		});

		public static readonly BindableProperty TitleFontSizeProperty = BindableProperty.CreateAttached("TitleFontSize", typeof(double), typeof(DateTimeEntry), 10.0, propertyChanged: (bindable, oldValue, newValue) => ((DateTimeEntry)bindable).title.FontSize = (double)newValue);
 
		public static readonly BindableProperty TextFontSizeProperty = BindableProperty.CreateAttached("TextFontSize", typeof(double), typeof(DateTimeEntry), 13.0, propertyChanged: (bindable, oldValue, newValue) => {
			var entry = (DateTimeEntry)bindable;
			entry.datePicker.FontSize = (double)newValue;
			entry.timePicker.FontSize = (double)newValue;
		});

		public static readonly BindableProperty TextColorProperty = BindableProperty.CreateAttached("TextColor", typeof(Color), typeof(DateTimeEntry), Color.Default, propertyChanged: (bindable, oldValue, newValue) => {
			var entry = (DateTimeEntry)bindable;
			entry.datePicker.TextColor = (Color)newValue;
			entry.timePicker.TextColor = (Color)newValue;
		});

		public static readonly BindableProperty FrameMarginProperty = BindableProperty.CreateAttached("FrameMargin", typeof(Thickness), typeof(DateTimeEntry), new Thickness(5, 0, 5, 0), propertyChanged: (bindable, oldValue, newValue) => ((DateTimeEntry)bindable).frame.Margin = (Thickness)newValue);

		public DateTimeEntry() {
			InitializeComponent();
			title.Text = Title;
			// Only date picker selections are subscribed here; the time reaches DateTimeValue
			// through the Time setter.
			datePicker.DateSelected += OnDateChangedEvent;
		}
		public System.DateTime Date { get; set; }

		public System.TimeSpan Time {
			get => _time;
			set {
				_time = value;
				// Rebuilds from the Date property's day rather than from DateTimeValue's, so Time
				// 08:30 with a Date of 3 May gives 3 May 08:30.
				if (DateTimeValue.TimeOfDay != _time)
					DateTimeValue = Date.Date.Add(_time);
			}
		}

		private void OnDateChangedEvent(object sender, DateChangedEventArgs args) {
			// Listeners receive the picker's old and new dates before DateTimeValue is changed.
			DateTimeChangedEvent?.Invoke(this, new DateChangedEventArgs(args.OldDate, args.NewDate));
			// Keeps the current Time, so picking 4 May while Time is 09:15 yields 4 May 09:15.
			System.DateTime newDate = args.NewDate.Date.Add(Time);
			if (DateTimeValue != newDate)
				DateTimeValue = args.NewDate.Date.Add(Time);
		}

		public event System.EventHandler<DateChangedEventArgs> DateTimeChangedEvent;
		public string Title {
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}
		/// <summary>
		/// Setting this runs the DateTimeValue change callback, which may move both pickers.
		/// </summary>
		public System.DateTime DateTimeValue  {
			get { return (System.DateTime)GetValue(DateTimeValueProperty); }
			set { SetValue(DateTimeValueProperty, value); }
		}
		public double TitleFontSize {
			get { return (double)GetValue(TitleFontSizeProperty); }
			set { SetValue(TitleFontSizeProperty, value); }
		}

		public double TextFontSize {
			get { return (double)GetValue(TextFontSizeProperty); }
			set { SetValue(TextFontSizeProperty, value); }
		}
		public Color TextColor {
			get { return (Color)GetValue(TextColorProperty); }
			set { SetValue(TextColorProperty, value); }
		}
		public Thickness FrameMargin {
			get { return (Thickness)GetValue(FrameMarginProperty); }
			set { SetValue(FrameMarginProperty, value); }
		}
	}
}
