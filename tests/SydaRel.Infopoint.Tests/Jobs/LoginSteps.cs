using System.Linq;
using SydaRel.Infopoint.Phone;
using Xamarin.Forms;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// The login page's steps as a person takes them: choose the mobile number, type it, continue,
    /// then type a code into the one-digit boxes.
    /// </summary>
    public static class LoginSteps
    {
        public const string EnterCode = "Enter OTP";

        public static void AskForCode(StandInPhone phone, string mobile)
        {
            phone.Tap(phone.WaitForText("Choose Signin method").Find("Mobile Number", "button"));
            phone.Type("Mobile Number", mobile);
            phone.Tap("Continue");
        }

        /// <summary>
        /// Types the code digit by digit into the one-digit boxes under the caption.
        /// </summary>
        public static void TypeCode(StandInPhone phone, string caption, string code)
        {
            Assert.False(string.IsNullOrEmpty(code), "No code was sent.");
            var boxes = CodeBoxesAfter(phone.WaitForText(caption), caption, code.Length);
            for (var i = 0; i < code.Length; i++)
            {
                phone.Type(boxes[i], code[i].ToString());
            }
        }

        public static ScreenElement[] CodeBoxesAfter(Screen screen, string caption, int count)
        {
            return screen.Elements
                .SkipWhile(element => !(element.Kind == "label" && element.Text == caption))
                .Where(element => element.Target is Entry entry && entry.MaxLength == 1)
                .Take(count)
                .ToArray();
        }
    }
}
