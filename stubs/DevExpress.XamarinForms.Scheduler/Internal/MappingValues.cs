// Stand-in for the mapping machinery of DevExpress.XamarinForms.Scheduler.Internal (package not served here): reading
// and writing the app's object fields that 001's Mapping objects name, through their converters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Scheduler.Internal
{
    /// <summary>
    /// Gives a mapping's converter the storage with the caller's parameter
    /// (<see cref="SchedulerMappingConverterParameter"/>).
    /// </summary>
    public static class SchedulerMappingConverterWrapper
    {
        /// <summary>
        /// The converter to use for <paramref name="mapping"/> within <paramref name="storage"/>; null when the mapping
        /// has no converter (values pass unchanged).
        /// </summary>
        public static IValueConverter Create(Mapping mapping, SchedulerDataStorage storage)
        {
            if (mapping?.Converter == null)
            {
                return null;
            }
            return new WrappingConverter(mapping.Converter, storage);
        }

        class WrappingConverter : IValueConverter
        {
            readonly IValueConverter converter;
            readonly SchedulerDataStorage storage;

            public WrappingConverter(IValueConverter converter, SchedulerDataStorage storage)
            {
                this.converter = converter;
                this.storage = storage;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return converter.Convert(value, targetType, new SchedulerMappingConverterParameter(storage, parameter), culture);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return converter.ConvertBack(value, targetType, new SchedulerMappingConverterParameter(storage, parameter), culture);
            }
        }
    }

    /// <summary>
    /// Reads and writes the field a <see cref="Mapping"/> names on an object: a property (a dotted path reaches
    /// nested objects) or, for dictionaries, an entry.
    /// </summary>
    static class MappingValues
    {
        public static bool IsMapped(Mapping mapping)
        {
            return mapping != null && !string.IsNullOrEmpty(mapping.FieldName);
        }

        static IValueConverter ConverterOf(Mapping mapping)
        {
            return mapping.ActualConverter ?? mapping.Converter;
        }

        /// <summary>
        /// The field's value, through the mapping's converter, as <paramref name="targetType"/>; null when unmapped.
        /// </summary>
        public static object Read(object source, Mapping mapping, Type targetType)
        {
            if (source == null || !IsMapped(mapping))
            {
                return null;
            }
            var value = GetFieldValue(source, mapping.FieldName);
            var converter = ConverterOf(mapping);
            if (converter != null && mapping.ConversionBehavior == MappingConversionBehavior.BetweenFieldAndMapping)
            {
                value = converter.Convert(value, targetType, null, CultureInfo.CurrentCulture);
            }
            return ChangeType(value, targetType);
        }

        public static string ReadString(object source, Mapping mapping)
        {
            var value = Read(source, mapping, typeof(object));
            return value == null ? null : System.Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// A color from a Color, an ARGB integer or a color text; false when unmapped or empty.
        /// </summary>
        public static bool TryReadColor(object source, Mapping mapping, out Color color)
        {
            color = Color.Default;
            var value = Read(source, mapping, typeof(Color));
            switch (value)
            {
                case Color colorValue:
                    color = colorValue;
                    return true;
                case int argb:
                    color = ColorExtensions.FromArgb(argb);
                    return true;
                case long argbLong:
                    color = ColorExtensions.FromArgb(unchecked((int)argbLong));
                    return true;
                case uint argbUnsigned:
                    color = ColorExtensions.FromArgb(unchecked((int)argbUnsigned));
                    return true;
                case string text when text.Length > 0:
                    color = XFColorToStringSerializer.StringToColor(text);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Writes <paramref name="value"/> into the mapped field, through the converter's ConvertBack, turned into the
        /// field's type. Unmapped mappings and read-only fields are skipped.
        /// </summary>
        public static void Write(object source, Mapping mapping, object value)
        {
            if (source == null || !IsMapped(mapping))
            {
                return;
            }
            object owner = source;
            var path = mapping.FieldName.Split('.');
            for (int i = 0; i < path.Length - 1 && owner != null; i++)
            {
                owner = GetMemberValue(owner, path[i]);
            }
            if (owner == null)
            {
                return;
            }
            var name = path[path.Length - 1];
            var fieldType = GetMemberType(owner, name);
            var converter = ConverterOf(mapping);
            if (converter != null && mapping.ConversionBehavior == MappingConversionBehavior.BetweenFieldAndMapping)
            {
                value = converter.ConvertBack(value, fieldType, null, CultureInfo.CurrentCulture);
            }
            SetMemberValue(owner, name, ToFieldType(value, fieldType));
        }

        static object ToFieldType(object value, Type fieldType)
        {
            if (value == null || fieldType == typeof(object) || fieldType.IsInstanceOfType(value))
            {
                return value;
            }
            if (fieldType == typeof(string))
            {
                switch (value)
                {
                    case Color color:
                        return XFColorToStringSerializer.ColorToString(color);
                    case DateTime dateTime:
                        return dateTime.ToString("o", CultureInfo.InvariantCulture);
                    default:
                        return System.Convert.ToString(value, CultureInfo.InvariantCulture);
                }
            }
            if (value is TimeSpan span && fieldType != typeof(TimeSpan) && fieldType != typeof(TimeSpan?))
            {
                return ChangeType(span.TotalMinutes, fieldType);
            }
            if (value is Color colorValue && (fieldType == typeof(int) || fieldType == typeof(int?)))
            {
                return ColorExtensions.ToArgb(colorValue);
            }
            return ChangeType(value, fieldType);
        }

        /// <summary>
        /// Turns a field value into <paramref name="targetType"/>: enums from names or numbers, dates from date-time
        /// offsets or texts, numbers through <see cref="System.Convert"/>; null stays null.
        /// </summary>
        public static object ChangeType(object value, Type targetType)
        {
            if (value == null || targetType == typeof(object) || targetType.IsInstanceOfType(value))
            {
                return value;
            }
            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return value is string name ? Enum.Parse(type, name, true) : Enum.ToObject(type, value);
            }
            if (type == typeof(DateTime))
            {
                if (value is DateTimeOffset offset)
                {
                    return offset.LocalDateTime;
                }
                if (value is string text)
                {
                    return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
            }
            if (type == typeof(TimeSpan))
            {
                if (value is string text)
                {
                    return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                }
                return TimeSpan.FromMinutes(System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
            {
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            return value;
        }

        static object GetFieldValue(object source, string fieldName)
        {
            object value = source;
            foreach (var part in fieldName.Split('.'))
            {
                if (value == null)
                {
                    return null;
                }
                value = GetMemberValue(value, part);
            }
            return value;
        }

        static object GetMemberValue(object owner, string name)
        {
            if (owner is IDictionary<string, object> dictionary)
            {
                return dictionary.TryGetValue(name, out var entry) ? entry : null;
            }
            var property = owner.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property != null)
            {
                return property.GetValue(owner);
            }
            var field = owner.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
            {
                return field.GetValue(owner);
            }
            throw new InvalidOperationException("The mapped field '" + name + "' does not exist on " + owner.GetType().FullName + ".");
        }

        static Type GetMemberType(object owner, string name)
        {
            if (owner is IDictionary<string, object>)
            {
                return typeof(object);
            }
            var property = owner.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property != null)
            {
                return property.PropertyType;
            }
            var field = owner.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
            {
                return field.FieldType;
            }
            throw new InvalidOperationException("The mapped field '" + name + "' does not exist on " + owner.GetType().FullName + ".");
        }

        static void SetMemberValue(object owner, string name, object value)
        {
            if (owner is IDictionary<string, object> dictionary)
            {
                dictionary[name] = value;
                return;
            }
            var property = owner.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property != null)
            {
                if (property.CanWrite)
                {
                    property.SetValue(owner, value);
                }
                return;
            }
            var field = owner.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (field != null && !field.IsInitOnly)
            {
                field.SetValue(owner, value);
            }
        }
    }
}
