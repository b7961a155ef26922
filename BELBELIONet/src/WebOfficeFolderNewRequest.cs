/*
 * Replaces the base path entirely with the fixed /weboffice/folders/create instead of prefixing
 * it.
 */
namespace BELBELIO.Net
{
    public class WebOfficeFolderNewRequest : FolderNewRequest
    {
        public override string subPath()
        {
           return "/weboffice/folders/create";
        }
    }
}
