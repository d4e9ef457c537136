/*
 * Deserializes a JSON string into any requested type T using Json.NET's JsonConvert.
 */
using Newtonsoft.Json;

namespace VALRIDORPartnerConnect.CommonUtility
{
    public class Common
    {
        public static T JSONDeSerialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
