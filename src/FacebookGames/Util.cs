using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FacebookGames
{
    /// <summary>
    /// Encodes request parameters and decodes response bodies for FacebookGameAPI.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Gives "key=value" pairs joined by '&amp;' with escaped values; first puts '?' in front.
        /// </summary>
        public static String EncodeDictionaryToQuery(Dictionary<String, Object> parameters, Boolean first)
        {
            String query = String.Join("&", parameters.Select((parameter) => parameter.Key + "=" + Uri.EscapeDataString(Convert.ToString(parameter.Value))));

            return (first ? "?" : String.Empty) + query;
        }

        /// <summary>
        /// A body that is not JSON gives null.
        /// </summary>
        public static JToken DecodeResponseToJson(Byte[] bytes)
        {
            try
            {
                return JToken.Parse(DecodeResponseToString(bytes));
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }

        public static String DecodeResponseToString(Byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
