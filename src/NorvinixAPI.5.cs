using IdentityModel.OidcClient;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using Formatting = Newtonsoft.Json.Formatting;

namespace IxneTra
{
    public static partial class NorvinixAPI

    {
    }
}
