/*
 * Declares callback-based access to an Azure mobile backend: inserting items, querying with LINQ
 * expression predicates, and calling custom APIs by GET or POST. Methods return nothing, and
 * results arrive as AzureResponse wrappers passed to the given callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Newtonsoft.Json.Linq;

namespace Bitrave.Azure
{
    public interface IAzureMobileServices
    {
        bool Initialised();
        /// <summary>
        /// The callback is optional and defaults to null.
        /// </summary>
        void Insert<T>(T item, Action<AzureResponse<T>> callback = null) where T : class;
        void Where<T>(Expression<Func<T, bool>> predicate, Action<AzureResponse<T[]>> callback) where T : class;
        void GetCustomAPI(string api, Action<AzureResponse<string>> callback);
        /// <summary>
        /// This parameterised overload yields the result as an untyped JToken.
        /// </summary>
        void GetCustomAPI(string api, Dictionary<string, object> parameters, Action<AzureResponse<JToken>> callback);
        void GetCustomAPI<T>(string api, Dictionary<string, object> parameters, Action<AzureResponse<T>> callback) where T : class;
        void GetCustomAPI<T>(string api, Action<AzureResponse<T[]>> callback) where T : class;
        void PostCustomAPI<T>(string api, T value, Action<AzureResponse<string>> callback) where T : class;
        void PostCustomAPI(string api, Dictionary<string, object> parameters, Action<AzureResponse<string>> callback);
    }
}
