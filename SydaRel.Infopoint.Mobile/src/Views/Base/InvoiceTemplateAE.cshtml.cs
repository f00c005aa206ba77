/*
 * Provides the writing machinery that a derived template's Execute override calls to render markup
 * as text. GenerateString runs Generate against a StringWriter. Generate stores the writer in a
 * shared field, runs Execute, then clears the field, so the write helpers work only while Execute
 * runs. Literal text passes through unchanged, Write HTML-encodes values, and WriteAttribute
 * builds an attribute from a prefix, value pieces and a suffix.
 */
#pragma warning disable 1591

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    using System;
    using System.IO;
    using System.Net;

    public abstract class InvoiceTemplateAEBase
    {
        #line hidden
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

        /// <summary>
        /// Sets the shared writer only for the duration of Execute. Calling WriteLiteral or Write
        /// outside that window uses a null writer.
        /// </summary>
        public void Generate(TextWriter writer)
        {
          __razor_writer = writer;
          Execute();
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
                // A null value writes nothing, so an absent model property leaves an empty spot in
                // the markup.
                if (value == null)
                {
                    return;
                }

                // An Action<TextWriter> writes raw markup itself; everything else is HTML-encoded,
                // so "a<b" becomes "a&lt;b".
                var action = value as Action<TextWriter>;
                if (action != null)
                {
                    action(writer);
                }
                else
                {
                    writer.Write(WebUtility.HtmlEncode(value.ToString()));
                }
        }

        protected void WriteAttribute(string name, string prefix, string suffix, params Tuple<string, object, bool>[] values)
        {
            WriteAttributeTo(__razor_writer, name, prefix, suffix, values);
        }

        protected static void WriteAttributeTo(TextWriter writer, string name, string prefix, string suffix, params Tuple<string, object, bool>[] values)
        {
            // With no value pieces the attribute is still written empty, as prefix then suffix.
            if (values.Length == 0)
            {
                writer.Write(prefix);
                writer.Write(suffix);
                return;
            }

            bool first = true;
            bool written = false;
            foreach (var tuple in values)
            {
                var key = tuple.Item1;
                var value = tuple.Item2;
                bool literal = tuple.Item3;
                if (value != null)
                {
                    string val;
                    // True stands for the attribute's own name, so name "checked" yields
                    // checked="checked". False skips the piece, as null does.
                    if (value is bool && (bool)value)
                    {
                        val = name;
                    }
                    else if (value is bool && !(bool)value)
                    {
                        continue;
                    }
                    else
                    {
                        val = value as string;
                    }
                    // The prefix is written once, before the first piece that survives; each later
                    // piece is preceded by its own Item1 text as a separator.
                    if (first)
                    {
                        writer.Write(prefix);
                        first = false;
                    }
                    else
                    {
                        writer.Write(key);
                    }

                    if (literal)
                    {
                        writer.Write(val ?? value);
                    }
                    else
                    {
                        WriteTo(writer, val ?? value);
                    }

                    written = true;
                }
            }

            // The suffix follows only if a prefix was written; when every piece is null or false,
            // the whole attribute is left out.
            if (written)
            {
                writer.Write(suffix);
            }
        }

        #line default

        #line hidden
    }
}
#pragma warning restore 1591
