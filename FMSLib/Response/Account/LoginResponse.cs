namespace FMSLib.Response.Account
{
    /// <summary>
    /// The answer to a sign-in, a one-time code or a vessel token request. With tfaEnabled the
    /// token only lets the user send the one-time code.
    /// </summary>
    public class LoginResponse
    {
        public string Token { get; set; }
        public bool tfaEnabled { get; set; }
    }
}
