/*
 * Works directly on the scheduler's mapping types: the string-to-Mapping conversion,
 * MappingExtension, the required-mapping checks of appointment, label and status mappings, and
 * freezing against a SchedulerDataStorage. It also covers converter wrapping, label colors taken
 * from the storage's ActualLabelColors, and XFColorToStringSerializer. The converter test reads
 * ActualConverter only after Freeze has bound the mappings to a storage.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using DevExpress.XamarinForms.Scheduler;
using DevExpress.XamarinForms.Scheduler.Internal;
using Xamarin.Forms;
using Xunit;

namespace SydaRel.Infopoint.Tests.Scheduler
{
    /// <summary>
    /// 001's mappings: how field names become mappings, which mappings are required, freezing, converters, and the
    /// label colors and color texts of the label and status items.
    /// </summary>
    public class MappingRulesTests
    {
        [Theory]
        [InlineData(null)]
        [InlineData("")]
        public void An_empty_field_name_means_unmapped(string fieldName)
        {
            // The implicit conversion from string yields null for both null and empty text, so an
            // unset field name leaves the mapping absent.
            Mapping mapping = fieldName;

            Assert.Null(mapping);
        }

        [Fact]
        public void The_markup_extension_gives_a_new_unfrozen_mapping_each_time()
        {
            // Each ProvideValue call returns a distinct instance, so two uses of the same
            // extension do not share one mapping.
            var extension = new MappingExtension("EndTime");

            var first = (Mapping)extension.ProvideValue(null);
            var second = (Mapping)extension.ProvideValue(null);

            Assert.NotSame(first, second);
            Assert.Equal("EndTime", first.FieldName);
            Assert.False(first.IsFrozen);
        }

        [Fact]
        public void Appointments_need_start_and_end_labels_and_statuses_need_an_id()
        {
            // Subject alone does not pass: Start and End must both be mapped. For labels, Caption
            // without Id fails.
            Assert.False(new AppointmentMappings { Start = "From", Subject = "Title" }.CheckRequiredMappings());
            Assert.False(new AppointmentMappings { End = "To" }.CheckRequiredMappings());
            Assert.True(new AppointmentMappings { Start = "From", End = "To" }.CheckRequiredMappings());
            Assert.False(new AppointmentLabelMappings { Caption = "Name" }.CheckRequiredMappings());
            Assert.True(new AppointmentLabelMappings { Id = "Key" }.CheckRequiredMappings());
            Assert.True(new AppointmentStatusMappings { Id = "Key" }.CheckRequiredMappings());
        }

        [Theory]
        [InlineData("Rule", "Kind", true)]
        [InlineData("Rule", null, false)]
        [InlineData(null, "Kind", false)]
        public void Recurrence_needs_both_the_rule_and_the_type_mapped(string ruleField, string typeField, bool supported)
        {
            // Start, End and Subject are always mapped, so only the two recurrence fields vary
            // between rows.
            var mappings = new AppointmentMappings { Start = "From", End = "To", Subject = "Title", RecurrenceInfo = ruleField, Type = typeField };
            Assert.Equal(supported, mappings.SupportsRecurrence);
        }

        [Fact]
        public void Freezing_applies_custom_field_names_and_then_refuses_changes()
        {
            var custom = new CustomFieldMapping { Mapping = "Title" };
            var mappings = new AppointmentMappings { Start = "From", End = "To" };
            mappings.CustomFieldMappings.Add(custom);

            // Freeze copies each custom field's Mapping into its Name (Title here). After that,
            // the property setters, a mapping's FieldName and the custom field collection all
            // throw InvalidOperationException.
            mappings.Freeze(new SchedulerDataStorage());

            Assert.Equal("Title", custom.Name);
            Assert.Throws<InvalidOperationException>(() => mappings.Subject = "Title");
            Assert.Throws<InvalidOperationException>(() => mappings.Start.FieldName = "To");
            Assert.Throws<InvalidOperationException>(() => mappings.CustomFieldMappings.Add(new CustomFieldMapping { Mapping = "Id" }));
        }

        [Fact]
        public void A_mapping_converter_gets_the_storage_with_the_parameter()
        {
            var converter = new RecordingConverter();
            var mappings = new AppointmentMappings { Start = "From", End = "To", Subject = new Mapping("Title") { Converter = converter } };
            var storage = new SchedulerDataStorage();

            mappings.Freeze(storage);
            // ActualConverter wraps the user converter, so the value goes through it: "walk-in"
            // becomes "WALK-IN". The parameter arrives as a SchedulerMappingConverterParameter
            // holding the frozen storage and the original "raw". A mapping with no converter gets
            // no ActualConverter.
            var converted = mappings.Subject.ActualConverter.Convert("walk-in", typeof(string), "raw", CultureInfo.InvariantCulture);

            Assert.Equal("WALK-IN", converted);
            var parameter = Assert.IsType<SchedulerMappingConverterParameter>(converter.LastParameter);
            Assert.Same(storage, parameter.Scheduler);
            Assert.Equal("raw", parameter.Parameter);
            Assert.Null(mappings.End.ActualConverter);
        }

        [Fact]
        public void Labels_take_palette_colors_by_position_repeating_and_white_without_a_palette()
        {
            var storage = new SchedulerDataStorage();
            // Clearing first makes the four colors added below the whole palette.
            storage.ActualLabelColors.Clear();
            var palette = new[] { Color.Red, Color.Green, Color.Blue, Color.Yellow };
            foreach (var color in palette)
            {
                storage.ActualLabelColors.Add(color);
            }
            var labels = new AppointmentLabelItemCollection(storage);

            labels.FillDefaultLabels();

            // The eleven default labels get ids 0 to 10, and their colors repeat by index modulo
            // the palette size. Index 5 gets 5 mod 4 = 1, Green, and index 3 gets Yellow.
            Assert.Equal(Enumerable.Range(0, 11).Cast<object>(), labels.Select(label => label.Id));
            Assert.Equal(Color.Green, labels[5].Color);
            Assert.Equal(Color.Yellow, labels[3].Color);
            Assert.Equal("Phone Call", labels[10].Caption);

            storage.ActualLabelColors.Clear();
            // Once the palette is emptied, UpdateColors turns every existing label White.
            labels.UpdateColors();
            Assert.All(labels, label => Assert.Equal(Color.White, label.Color));
        }

        [Fact]
        public void Label_colors_follow_the_insert_position()
        {
            var storage = new SchedulerDataStorage();
            storage.ActualLabelColors.Clear();
            storage.ActualLabelColors.Add(Color.Red);
            storage.ActualLabelColors.Add(Color.Green);
            storage.ActualLabelColors.Add(Color.Blue);
            var labels = new AppointmentLabelItemCollection(storage);
            labels.Add(new AppointmentLabelItem { Id = "a" });
            labels.Add(new AppointmentLabelItem { Id = "b" });

            // The inserted item takes the color of position 1, Green, not Blue, which is the color
            // of position 2, the next free slot after a and b.
            labels.Insert(1, new AppointmentLabelItem { Id = "inserted" });

            Assert.Equal(Color.Green, labels[1].Color);
        }

        /// <summary>
        /// Texts are AARRGGBB hex after a # or 0x prefix, so #FF102030 gives alpha 255, red 16,
        /// green 32 and blue 48. An empty text gives all four as zero.
        /// </summary>
        [Theory]
        [InlineData("#FF102030", 255, 16, 32, 48)]
        [InlineData("0x80FF0000", 128, 255, 0, 0)]
        [InlineData("", 0, 0, 0, 0)]
        public void Color_texts_are_read_as_argb(string text, int alpha, int red, int green, int blue)
        {
            var color = XFColorToStringSerializer.StringToColor(text);

            Assert.Equal(Color.FromRgba(red, green, blue, alpha), color);
        }

        [Fact]
        public void Color_texts_round_trip_and_names_are_case_sensitive()
        {
            var color = Color.FromRgba(18, 52, 86, 120);

            var text = XFColorToStringSerializer.ColorToString(color);

            // Alpha 120, red 18, green 52 and blue 86 are 78, 12, 34 and 56 in hex, written alpha
            // first.
            Assert.Equal("#78123456", text);
            Assert.Equal(color, XFColorToStringSerializer.StringToColor(text));
            Assert.Equal(Color.Red, XFColorToStringSerializer.StringToColor("Red"));
            // Color names are matched by exact case, so lower-case red yields
            // ColorExtensions.Empty.
            Assert.Equal(ColorExtensions.Empty, XFColorToStringSerializer.StringToColor("red"));
        }

        /// <summary>
        /// Records the parameter each call receives. It upper-cases on Convert and lower-cases on
        /// ConvertBack, so a test can see both what the wrapper passed and that the result came
        /// from here.
        /// </summary>
        class RecordingConverter : IValueConverter
        {
            public object LastParameter { get; private set; }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                LastParameter = parameter;
                return ((string)value).ToUpperInvariant();
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                LastParameter = parameter;
                return ((string)value).ToLowerInvariant();
            }
        }
    }
}
