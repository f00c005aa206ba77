/*
 * Visual variants that a sign-in button control can be drawn in.
 */
namespace SydaRel.Infopoint.Mobile.Controls
{
    public enum AppleSignInButtonStyle
    { Black, White, WhiteOutline }
}
