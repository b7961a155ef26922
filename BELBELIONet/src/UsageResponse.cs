/*
 * Reply wrapper whose only addition is the capacity field.
 */
using BELBELIO.Common;

namespace BELBELIO.Net
{
    public class UsageResponse : BELBELIOResponse
    {
        public Capacity capacity;
    }
}
