using System;
using Newtonsoft.Json;

namespace ElneRo
{
    /// <summary>
    /// Turns the JSON of an API answer into its APIClass object (through Newtonsoft.Json).
    /// </summary>
    public class ApiGenerator : MonoBehaviourSingleton<ApiGenerator>
    {
        private static readonly JsonSerializerSettings m_Settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
        };

        /// <summary>
        /// Reads json as the given type; with a target, fills that object instead of a new one.
        /// </summary>
        public T JSONPopulate<T>(string json, Type type, object target = null)
        {
            if (string.IsNullOrEmpty(json))
            {
                return (T)target;
            }
            if (target != null)
            {
                JsonConvert.PopulateObject(json, target, m_Settings);
                return (T)target;
            }
            return (T)JsonConvert.DeserializeObject(json, type, m_Settings);
        }
    }
}
