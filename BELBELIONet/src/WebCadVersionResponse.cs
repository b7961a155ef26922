/*
 * Adds the version string webcadVer to the base code and message.
 */
namespace BELBELIO.Net
{
    public class WebCadVersionResponse : BELBELIOResponse
    {
        public string webcadVer;
    }
}
