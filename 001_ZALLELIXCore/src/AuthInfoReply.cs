/*
 * Adds no members, so a reply has exactly the JSON shape of AuthInfoData.
 */
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class AuthInfoReply : AuthInfoData
    {
    }
}
