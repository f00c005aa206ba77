// Stand-in for the SQLiteNetExtensions packages (not served here): the [TextBlob] attribute and the
// "with children" calls of SQLiteAsyncConnection (SQLiteNetExtensions.Async) that the app makes. A [TextBlob] property is not a
// column of its own; it is kept as JSON text in the string property its attribute names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>
    /// Marks a property that is stored as JSON text in the string property named by <see cref="TextProperty"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TextBlobAttribute : IgnoreAttribute
    {
        public TextBlobAttribute(string textProperty)
        {
            TextProperty = textProperty;
        }

        public string TextProperty { get; }
    }
}

namespace SQLiteNetExtensionsAsync.Extensions
{
    using SQLiteNetExtensions.Attributes;

    public static class ReadOperations
    {
        /// <summary>
        /// Reads every row of the table and fills its [TextBlob] properties from their JSON text.
        /// </summary>
        public static async Task<List<T>> GetAllWithChildrenAsync<T>(this SQLiteAsyncConnection connection) where T : new()
        {
            var items = await connection.Table<T>().ToListAsync();
            foreach (var item in items)
            {
                TextBlobs.Read(item);
            }
            return items;
        }
    }

    public static class WriteOperations
    {
        /// <summary>
        /// Writes the [TextBlob] properties to their JSON text, then inserts or replaces the row.
        /// </summary>
        public static Task InsertOrReplaceWithChildrenAsync(this SQLiteAsyncConnection connection, object element)
        {
            TextBlobs.Write(element);
            return connection.InsertOrReplaceAsync(element);
        }

        /// <summary>
        /// Writes the [TextBlob] properties to their JSON text, then updates the row.
        /// </summary>
        public static Task UpdateWithChildrenAsync(this SQLiteAsyncConnection connection, object element)
        {
            TextBlobs.Write(element);
            return connection.UpdateAsync(element);
        }
    }

    internal static class TextBlobs
    {
        private static IEnumerable<(PropertyInfo Blob, PropertyInfo Text)> Pairs(Type type)
        {
            foreach (var property in type.GetProperties())
            {
                var attribute = property.GetCustomAttribute<TextBlobAttribute>();
                var text = attribute == null ? null : type.GetProperty(attribute.TextProperty);
                // A blob that names itself has no text column to live in.
                if (text != null && text != property && text.PropertyType == typeof(string))
                {
                    yield return (property, text);
                }
            }
        }

        public static void Write(object element)
        {
            foreach (var (blob, text) in Pairs(element.GetType()))
            {
                var value = blob.GetValue(element);
                text.SetValue(element, value == null ? null : JsonConvert.SerializeObject(value));
            }
        }

        public static void Read(object element)
        {
            foreach (var (blob, text) in Pairs(element.GetType()))
            {
                var json = (string)text.GetValue(element);
                blob.SetValue(element, string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, blob.PropertyType));
            }
        }
    }
}
