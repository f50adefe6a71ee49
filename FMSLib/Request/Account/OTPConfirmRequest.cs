namespace FMSLib.Request.Account
{
    /// <summary>
    /// The one-time code, sent with the credentials it was issued for.
    /// </summary>
    public class OTPConfirmRequest
    {
        public string OTP { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
