using System;

namespace TELRERIX.Profile
{
    /// <summary>
    /// Class UserAccount
    /// Coalesces the user profile and account fields into
    /// a fully qualified user object for web service consumption.
    /// </summary>
    public class UserAccount
    {
        private int _id;
        private string _userProfileName;
        private string _userAccount;
        private string _userCompany;
        private string _userEmail;
        private string _userPhoneNumber;
        private bool _isAccountLocked;
        private string _primaryRole;

        /// <summary>
        /// A new account starts locked with the role "Unregistered" until real account data
        /// replaces it.
        /// </summary>
        public UserAccount()
        {
            _id = 0;
            _userProfileName = String.Empty;
            _userAccount = String.Empty;
            _userCompany = String.Empty;
            _userEmail = String.Empty;
            _userPhoneNumber = String.Empty;
            _isAccountLocked = true;

            _primaryRole = "Unregistered";
        }

        /// <summary>
        /// If userID is not positive, _id keeps its default of 0. If userName is empty,
        /// _userProfileName stays null rather than empty. A null userName throws on the Length
        /// check.
        /// </summary>
        public UserAccount(int userID, string userName)
        {
            // If we haven't established the active user yet, then we 
            // allow for this object to be setting it.
            if (userID > 0)
            {
                _id = userID;
            }

            if (userName.Length > 0)
            {
                _userProfileName = userName;
            }

            // initialize these for now, since we haven't
            // got a call to the web service with a complete userID record
            _userAccount = String.Empty;
            _userCompany = String.Empty;
            _userEmail = String.Empty;
            _userPhoneNumber = String.Empty;
            _isAccountLocked = true;

            _primaryRole = "Unregistered";
        }

        /// <summary>
        /// Constructor with initial values for all account fields.
        /// </summary>
        /// <param name="id">Valid ID qualifier for the database.</param>
        /// <param name="user">Login account or user name.</param>
        /// <param name="userCompany">Company associated with user account</param>
        /// <param name="userName">Name, Full or partial, associated with the user</param>
        /// <param name="userEmail">Optional email, for future.</param>
        /// <param name="phoneNumber">Optional phone number of user.</param>
        /// <param name="currentCompany">Currently selected company (not stored)</param>
        /// <param name="isAccountLocked">Manually locked account flag</param>
        /// <param name="primaryRole">The current role of this user</param>
        public UserAccount(int id, string user, string userCompany, 
                            string userName, string userEmail,
                            string phoneNumber, 
                            string currentCompany,
                            bool isAccountLocked, 
                            string primaryRole)
        {
            // Every value goes through the property setters, so a negative id leaves UserID at 0.
            // The currentCompany argument is not stored.
            UserID = id;
            UserAccountName = user;
            UserCompany = userCompany;
            UserProfileName = userName;
            Email = userEmail;
            TelephoneNumber = phoneNumber;
            IsAccountLocked = isAccountLocked;                        
            PrimaryRole = primaryRole;
        }

        public int UserID        
        {
            // Negative values are ignored and the previous ID is kept. Zero is accepted.
            set { if (value >= 0) { _id = value; } }
            get { return _id; }
        }

        public string UserProfileName
        {
            set { _userProfileName = value; }
            get { return _userProfileName; }
        }

        public string UserAccountName
        {
            set { _userAccount = value; }
            get { return _userAccount; }
        }

        public string UserCompany
        {
            set { _userCompany = value; }
            get { return _userCompany; }
        }
        
        public string Email
        {
            set { _userEmail = value; }
            get { return _userEmail; }
        }

        public string TelephoneNumber
        {
            set { _userPhoneNumber = value; }
            get { return _userPhoneNumber; }
        }
        
        public bool IsAccountLocked
        {            
            set { _isAccountLocked = value; }
            get { return _isAccountLocked; }
        }

        public string PrimaryRole
        {
            set { _primaryRole = value; }
            get { return _primaryRole; }
        }
    }
}
