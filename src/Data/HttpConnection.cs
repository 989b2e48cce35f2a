namespace TELRERIX.Data
{
    /// <summary>
    /// The session cookies sent with every request. HttpIO takes them from the first Set-Cookie
    /// that carries them, while they still hold these starting values.
    /// </summary>
    class HttpConnection
    {
        public static string SessionID = "-1";
        public static string Token = "";
    }
}
