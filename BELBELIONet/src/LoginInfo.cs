namespace BELBELIO.Common
{
    /// <summary>
    /// A plain property bag. Nothing here validates or encodes its values.
    /// </summary>
    public class LoginInfo
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool UseAutoLogin { get; set; }
        public string Description { get; set; }
    }
}
