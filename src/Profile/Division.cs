using System;

namespace TELRERIX.Profile
{
    /// <summary>
    /// A Division is a plain holder for the company ID, the division ID and the title. No value is
    /// validated.
    /// </summary>
    class Division
    {
        private int mCompanyID;
        private int mDivisionID;
        private string mDivisionTitle;

        /// <summary>
        /// Default class constructor sets zero IDs and an empty title.                
        /// </summary>
        public Division()
        {
            CompanyID = 0;
            DivisionID = 0;
            mDivisionTitle = string.Empty;
        }


        /// <summary>
        /// Non-default class constructor overloaded with initial values
        /// for all properties.                
        /// </summary>
        public Division( int companyId, int divisionId, string title )
        {
            CompanyID = companyId;
            DivisionID = divisionId;
            // A null title is stored as given, unlike the default constructor, which sets an empty
            // string.
            Title = title;
        }


        public int CompanyID
        {
            get { return mCompanyID; }
            set { mCompanyID = value; }
        }


        public int DivisionID
        {
            get { return mDivisionID; }
            set { mDivisionID = value; }
        }


        public String Title
        {
            get { return mDivisionTitle; }
            set { mDivisionTitle = value; }
        }
    }
}
