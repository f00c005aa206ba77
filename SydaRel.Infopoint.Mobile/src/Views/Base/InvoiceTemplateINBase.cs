/*
 * Provides the output plumbing for a generated template whose Execute method emits HTML through
 * the protected Write helpers. Generate stores the target writer in a field, runs Execute, then
 * clears the field, so the helpers only have a writer during that call. GenerateString wraps
 * Generate with a StringWriter and returns the text. Values are HTML-encoded unless flagged raw or
 * passed as an Action<TextWriter>.
 */
using System;
using System.IO;
using System.Net;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    public abstract class InvoiceTemplateINBase
    {
        private TextWriter __razor_writer;

        public abstract void Execute();

        public string GenerateString()
        {
            using (var writer = new StringWriter())
            {
                Generate(writer);

                return writer.ToString();
            }
        }

        public void Generate(TextWriter writer)
        {
            // Must be set before Execute, because every instance helper writes through this field.
            __razor_writer = writer;

            Execute();

            // After Generate returns, instance Write calls have no writer until the next Generate.
            __razor_writer = null;
        }

        protected void WriteLiteral(string value)
        {
            __razor_writer.Write(value);
        }

        protected static void WriteLiteralTo(TextWriter writer, string value)
        {
            writer.Write(value);
        }

        protected void Write(object value)
        {
            WriteTo(__razor_writer, value);
        }

        protected static void WriteTo(TextWriter writer, object value)
        {
            if (value == null)
            {
                return;
            }

            // A delegate writes straight to the writer, so its output is not encoded.
            if (value is Action<TextWriter> valueAction)
            {
                valueAction(writer);
                return;
            }

            // Encoding turns "<b>" into "&lt;b&gt;", so model text cannot open tags.
            writer.Write(WebUtility.HtmlEncode(value.ToString()));
        }

        protected void WriteAttribute(string name, string prefix, string suffix, params System.Tuple<string, object, bool>[] values)
        {
            WriteAttributeTo(__razor_writer, name, prefix, suffix, values);
        }

        protected static void WriteAttributeTo(TextWriter writer, string name, string prefix, string suffix, params System.Tuple<string, object, bool>[] values)
        {
            // With no parts, the attribute is still emitted empty, e.g. ` value=""`.
            if(values.Length == 0)
            {
                writer.Write(prefix);
                writer.Write(suffix);
                return;
            }

            var prefixWritten = true;
            var written = false;

            foreach (var atr in values)
            {
                var attrName = atr.Item1;
                var value = atr.Item2;

                if (value == null)
                {
                    continue;
                }

                string valueString;
                // True writes the attribute name as its value, e.g. ` checked="checked"`; false
                // drops the part.
                if (value is bool && (bool)value == true)
                {
                    valueString = name;
                }
                else
                {
                    if (value is bool && (bool)value == false)
                    {
                        continue;
                    }

                    valueString = value as string;
                }

                // The first surviving part opens with the prefix; each later part is preceded by
                // its own Item1 text.
                if (prefixWritten)
                {
                    writer.Write(prefix);
                    prefixWritten = false;
                }
                else
                {
                    writer.Write(attrName);
                }

                if (atr.Item3)
                {
                    writer.Write(valueString ?? value);
                }
                else
                {
                    WriteTo(writer, valueString ?? value);
                }

                written = true;
            }

            // If every part was null or false, neither prefix nor suffix is written, so the
            // attribute disappears entirely.
            if (written)
            {
                writer.Write(suffix);
            }
        }
    }
}
