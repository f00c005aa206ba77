// Stand-in for the phone: its output (screens, dialogs, loading lines and toasts), kept in order and echoed to the console.
using System;
using System.IO;
using System.Text;

namespace SydaRel.Infopoint.Phone
{
    /// <summary>
    /// Takes the place of <see cref="Console.Out"/>: everything written to the console while the phone runs,
    /// from any thread, lands here in the order it was written, so tests can read what a person would have seen.
    /// </summary>
    internal sealed class PhoneOutput : TextWriter
    {
        private static readonly object installGate = new object();
        private static PhoneOutput installed;
        private static TextWriter installedConsoleWriter;
        private readonly object gate = new object();
        private readonly TextWriter inner;
        private readonly StringBuilder transcript = new StringBuilder();

        private PhoneOutput(TextWriter inner)
        {
            this.inner = inner;
        }

        public bool Echo { get; set; } = true;

        public override Encoding Encoding => inner.Encoding;

        public int Length
        {
            get
            {
                lock (gate)
                {
                    return transcript.Length;
                }
            }
        }

        /// <summary>
        /// Puts the phone's output in front of the console (once per process).
        /// </summary>
        public static PhoneOutput Install()
        {
            lock (installGate)
            {
                if (installed == null || !ReferenceEquals(Console.Out, installedConsoleWriter))
                {
                    installed = new PhoneOutput(Console.Out);
                    Console.SetOut(installed);
                    installedConsoleWriter = Console.Out;
                }
                return installed;
            }
        }

        public string Read(int from)
        {
            lock (gate)
            {
                from = Math.Max(0, Math.Min(from, transcript.Length));
                return transcript.ToString(from, transcript.Length - from);
            }
        }

        public override void Write(char value)
        {
            lock (gate)
            {
                transcript.Append(value);
                if (Echo)
                {
                    inner.Write(value);
                    if (value == '\n')
                    {
                        inner.Flush();
                    }
                }
            }
        }

        public override void Write(string value)
        {
            lock (gate)
            {
                transcript.Append(value);
                if (Echo)
                {
                    inner.Write(value);
                    inner.Flush();
                }
            }
        }

        public override void WriteLine(string value)
        {
            Write(value + Environment.NewLine);
        }

        public override void Flush()
        {
            lock (gate)
            {
                inner.Flush();
            }
        }
    }
}
