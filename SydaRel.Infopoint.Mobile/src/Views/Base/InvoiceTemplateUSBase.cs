#pragma warning disable 1591

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    #line hidden
    using System;
    using System.IO;
    using System.Net;

	[System.CodeDom.Compiler.GeneratedCodeAttribute("RazorTemplatePreprocessor", "17.6.0.251")]
	public abstract class InvoiceTemplateUSBase
	{
        #pragma warning disable 1998
		public abstract void Execute();
        #pragma warning restore 1998

		/// <summary>
		/// Generates the output and returns it as a string.
		/// </summary>
		public string GenerateString()
		{
			using (var sw = new System.IO.StringWriter())
			{
				Generate(sw);
				return sw.ToString();
			}
		}

        /// <summary>
        /// Generates the output into the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
		public void Generate(TextWriter writer)
		{
			__razor_writer = writer;
			Execute();
			__razor_writer = null;
		}
        
        /// <summary>
        /// Writes the literal.
        /// </summary>
        /// <param name="value">The value.</param>
		protected void WriteLiteral(string value)
		{
			__razor_writer.Write(value);
		}

		private TextWriter __razor_writer;
		/// <summary>
		/// Writes the literal to.
		/// </summary>
		/// <param name="writer">The writer.</param>
		/// <param name="value">The value.</param>
		protected static void WriteLiteralTo(System.IO.TextWriter writer, string value)
		{
			writer.Write(value);
		}
		
		/// <summary>
		/// Writes the specified <see cref="value"/> to the result.
		/// </summary>
		/// <param name="value">The value.</param>
		protected void Write(object value)
		{
			WriteTo(__razor_writer, value);
		}

		/// <summary>
		/// Writes the specified <see cref="value"/> to the result.
		/// </summary>
		/// <param name="writer">The text writer this instance should write its output to.</param>
		/// <param name="value">The value.</param>
		protected static void WriteTo(TextWriter writer, object value)
		{
			if (value == null)
			{
                return;
			}
            
            System.Action<TextWriter> action = value as System.Action<TextWriter>;
            if (action != null)
            {
                // This value is an inline template
                action(writer);
            }
            else
            {
			    writer.Write(WebUtility.HtmlEncode(value.ToString()));
            }
		}

        /// <summary>
        /// Writes the attribute.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="prefix">The prefix.</param>
        /// <param name="suffix">The suffix.</param>
        /// <param name="values">The values.</param>
		protected void WriteAttribute(string name, string prefix, string suffix, params Tuple<string, object, bool>[] values)
		{
			WriteAttributeTo(__razor_writer, name, prefix, suffix, values);
		}
                
        /// <summary>
        /// Writes the attribute to.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="name">The name.</param>
        /// <param name="prefix">The prefix.</param>
        /// <param name="suffix">The suffix.</param>
        /// <param name="values">The values.</param>
		protected static void WriteAttributeTo(TextWriter writer, string name, string prefix, string suffix, params Tuple<string, object, bool>[] values)
		{
			if (values.Length == 0)
            {
				writer.Write(prefix);
				writer.Write(suffix);
                return;
			}
			bool first = true;
			bool wroteSomething = false;
			for (int i = 0; i < values.Length; i++)
			{
				Tuple<string, object, bool> attrVal = values[i];
                var val = attrVal.Item2;

				if (val == null)
                {
					continue;
                }
                
                string value;
                var boolVal = val as bool?;
                if (boolVal == true)
                {
                    value = name;
                }
                else if (boolVal == false)
                {
                    continue;
                }
                else
                {
                    value = val as string;
                }
				if (first)
				{
					writer.Write(prefix);
					first = false;
				}
				else
				{
					writer.Write(attrVal.Item1);
				}
                if (attrVal.Item3)
                {
				    writer.Write(value ?? (object)val);
                }
                else
                {
                    WriteTo(writer, value ?? (object)val);
                }
                wroteSomething = true;
			}
			if (wroteSomething)
			{
				writer.Write(suffix);
			}
		}
	}
}
#pragma warning restore 1591
