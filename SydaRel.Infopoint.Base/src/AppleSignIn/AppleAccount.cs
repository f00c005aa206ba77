namespace SydaRel.Infopoint.Base.AppleSignIn
{
    /// <summary>
    /// The account an Apple sign-in hands back: who signed in and the address they share.
    /// </summary>
    public class AppleAccount
    {
        public string UserId { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
