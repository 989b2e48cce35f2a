/*
 * Names each REST service the client can call, split into a version 1 envelope group and a version
 * NULL envelope group. No member has an explicit value, so each takes its position counted from
 * zero: the seventeen V1 members are 0 to 16, and Requests is 17.
 */
namespace TELRERIX.Data
{
    /// <summary>
    /// The REST services that RestEndPointNames turns into endpoint addresses.
    /// </summary>
    public enum RestEndPointServices
    {
        // version 1 envelope
        V1_UserAuthentication,
        V1_UserUpdatePassword,
        V1_AddUser,
        V1_UserUpdateDetails,
        V1_UserGetName,
        V1_CheckInPart,
        V1_GetDesignRequestStatus,
        V1_GetPartRequestStatus,
        V1_GetServiceRequestStatus,
        V1_GetStatusCodeList,
        V1_UpdateDesignRequestStatus,
        V1_UpdateDesignRequestCheckout,
        V1_UpdatePartCheckout,
        V1_UpdatePartRequestStatus,
        V1_UpdatePartRequestFootprintStatus,
        V1_UpdateServiceRequestStatus,
        V1_UpdateServiceRequestCheckout,

        // version NULL envelope
        Requests,
        /// <summary>
        /// Adding or moving a member shifts the number of every member after it, so any code that
        /// stores or casts these values depends on this order.
        /// </summary>
        AddFileImage,
        AddPartRequest,
        Companies,
        LibrarianVersion,
        AppVersion,
        LibrarianDownload,
        RequestsAdd,
        RequestCount,
        RequestsID,
        RequestOrigins,
        RequestDesignAdd,
        RequestDesignId,
        RequestDesignList,
        RequestDesignUpdate,
        ServiceAdd,
        ServiceGetRequest,
        ServiceRequestStatus,
        ServiceRequestUpdate,
        RequestStatus,
        RequestsUpdate,
        StatusCodes,
        Login,
        UserName,
        UserUnapprovedCount,
        UserUnapprovedList,
        UserApprovedList,
        UserDelete,
        UserPasswordReset,
        UserRequestDeny,
        UserAdd
    }
}
