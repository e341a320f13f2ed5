/*
 * Holds the two boolean flags sent as the options object inside AuthnRequest; sendAuthRequest
 * constructs it with false for both.
 */
namespace TalbeRio.Connect.Pss.Authentication.Model
{
    public class AuthnRequestOptions
    {
        public bool multiOptionalFactorEnroll { get; set;}

        public bool warnBeforePasswordExpired { get; set;}

        public AuthnRequestOptions(bool multiOptionalFactorEnroll, bool warnBeforePasswordExpired)
        {
            this.multiOptionalFactorEnroll = multiOptionalFactorEnroll;
            this.warnBeforePasswordExpired = warnBeforePasswordExpired;
        }
    }
}
