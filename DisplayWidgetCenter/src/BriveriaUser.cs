/*
 * Holds the signed-in user's name, email, privacy consent, customer id, ticket and tokens as
 * bindable properties. The constructor copies each value once from RegistryHelper, so later
 * registry changes are not seen. String getters turn null or empty into string.Empty, so bindings
 * never get null.
 */
using Serilog;
using DisplayWidgetCenter.CalibrationReport;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Account data for the signed-in user, loaded once from RegistryHelper when constructed.
    /// Setters raise change notification through SetValue, and this class does not write values
    /// back.
    /// </summary>
    public class BriveriaUser : ViewModelBase
    {
        /// <summary>
        /// Backing fields may hold null, which the getters hide.
        /// </summary>
        private string _loginUser;
        private string _email;
        private string _custId;
        private string _ticket;
        private string _idToken;
        private string _refreshToken;
        private bool _privacyAgreement;

        /// <summary>
        /// Each value goes through its property setter, so SetValue runs during construction as
        /// well.
        /// </summary>
        public BriveriaUser()
        {
            LoginUser = RegistryHelper.UserName;
            Email = RegistryHelper.Email;
            PrivacyAgreement = RegistryHelper.PrivacyPolicyAgreement;
            CustId = RegistryHelper.CustId;
            Ticket = RegistryHelper.Ticket;
            IdToken = RegistryHelper.IdToken;
            RefreshToken = RegistryHelper.RefreshToken;
        }
        public string LoginUser
        {
            // String getters never return null: a null or empty backing field reads as
            // string.Empty.
            get => string.IsNullOrEmpty(_loginUser) ? string.Empty : _loginUser;
            set => SetValue(ref _loginUser, value);
        }
        public string Email
        {
            get => string.IsNullOrEmpty(_email) ? string.Empty : _email;
            set => SetValue(ref _email, value);
        }

        /// <summary>
        /// The bool property has no null case and returns the stored value as is.
        /// </summary>
        public bool PrivacyAgreement
        {
            get => _privacyAgreement;
            set => SetValue(ref _privacyAgreement, value);
        }

        public string CustId
        {
            get => string.IsNullOrEmpty(_custId) ? string.Empty : _custId;
            set => SetValue(ref _custId, value);
        }
        public string Ticket
        {
            get => string.IsNullOrEmpty(_ticket) ? string.Empty : _ticket;
            set => SetValue(ref _ticket, value);
        }
        public string IdToken
        {
            get => string.IsNullOrEmpty(_idToken) ? string.Empty : _idToken;
            set => SetValue(ref _idToken, value);
        }
        public string RefreshToken
        {
            get => string.IsNullOrEmpty(_refreshToken) ? string.Empty : _refreshToken;
            set => SetValue(ref _refreshToken, value);
        }
    }
}
