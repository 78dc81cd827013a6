// Stand-in for the MiniJSON helpers that src calls without a using: the old MiniJSON class (jsonDecode/jsonEncode,
// objects as Hashtable, arrays as ArrayList, numbers as double) and the newer Json class (Serialize). Both hand the
// parsing and writing on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class MiniJSON
{
    /// <summary>Parses JSON into Hashtable / ArrayList / string / double / bool / null; null if it is not JSON.</summary>
    public static object jsonDecode(string json)
    {
        JToken token = JsonParsing.Parse(json);
        return token == null ? null : JsonParsing.ToOld(token);
    }

    public static string jsonEncode(object json)
    {
        return JsonConvert.SerializeObject(json);
    }
}

public static class Json
{
    public static string Serialize(object obj)
    {
        return JsonConvert.SerializeObject(obj);
    }
}

internal static class JsonParsing
{
    public static JToken Parse(string json)
    {
        if (json == null)
        {
            return null;
        }
        try
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                return JToken.ReadFrom(reader);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public static object ToOld(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                Hashtable table = new Hashtable();
                foreach (JProperty p in ((JObject)token).Properties())
                {
                    table[p.Name] = ToOld(p.Value);
                }
                return table;
            case JTokenType.Array:
                ArrayList list = new ArrayList();
                foreach (JToken item in (JArray)token)
                {
                    list.Add(ToOld(item));
                }
                return list;
            case JTokenType.Integer:
            case JTokenType.Float:
                return Convert.ToDouble(((JValue)token).Value);
            default:
                return ((JValue)token).Value;
        }
    }
}
