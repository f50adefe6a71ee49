/*
 * The sign-in body posted to LoginUrl, serialized by its property names.
 */
namespace FMSLib.Request.Account
{
    public class LoginRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
