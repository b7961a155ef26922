/*
 * Found user, including encOwnerId, the key the folder member lookup matches users by.
 */
namespace BELBELIO.Net
{
    public class ShareSearchUserInfoResponse : BELBELIOResponse
    {
        public long ownerId;
        public string loginId;
        public string email;
        public string nm;
        public string encOwnerId;
    }
}
