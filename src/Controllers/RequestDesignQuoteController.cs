/*
 * Passes a design request payload to the data layer and returns an empty string.
 */
namespace TELRERIX.Controllers
{
    class RequestDesignQuoteController
    {
        public string RestAddDesignRequestQuote(string payload)
        {
            TELRERIX.Data.HttpIO.AddDesignRequest(payload);
            return "";
        }

    }
}
