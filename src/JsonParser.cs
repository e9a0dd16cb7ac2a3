/*
 * Parses server JSON with System.Text.Json into plain objects that callers cast directly. read
 * parses the text and hands the root to convert, which recurses. The three public readers then
 * narrow the result to a dictionary, a string dictionary or an array of dictionaries, and return
 * null when the shape does not fit.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

// 서버 JSON을 게임이 캐스팅하는 모양으로 읽는다:
// 객체는 Dictionary<string, object>, 배열은 원소가 모두 같은 타입이면 그 타입의 배열(int[], string[], Dictionary<string, object>[]),
// 비었거나 섞였으면 object[], 정수는 int(넘치면 long), 소수는 double. 읽지 못하면 null.
public static class JsonParser
{
    public static Dictionary<string, object> jsonReader(string json)
    {
        return read(json) as Dictionary<string, object>;
    }

    public static Dictionary<string, string> jsonStringReader(string json)
    {
        Dictionary<string, object> dic = jsonReader(json);
        if (dic == null)
            return null;

        Dictionary<string, string> result = new Dictionary<string, string>();
        foreach (KeyValuePair<string, object> pair in dic)
        {
            // Values become their ToString text: a JSON true becomes "True", and a nested object
            // or array becomes its type name.
            result.Add(pair.Key, pair.Value == null ? null : pair.Value.ToString());
        }
        return result;
    }

    public static Dictionary<string, object>[] jsonArrayReader(string json)
    {
        object value = read(json);
        if (value is Dictionary<string, object>[])
            return (Dictionary<string, object>[])value;
        // An empty JSON array converts to object[] because it has no element type, so it is mapped
        // here to an empty typed array instead of null.
        if (value is object[] && ((object[])value).Length == 0)
            return new Dictionary<string, object>[0];
        return null;
    }

    static object read(string json)
    {
        if (string.IsNullOrEmpty(json))
            return null;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                // convert copies everything out before the using block disposes the document.
                return convert(doc.RootElement);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object convert(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Dictionary<string, object> dic = new Dictionary<string, object>();
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    dic[p.Name] = convert(p.Value);
                }
                return dic;
            case JsonValueKind.Array:
                List<object> list = new List<object>();
                foreach (JsonElement item in e.EnumerateArray())
                {
                    list.Add(convert(item));
                }
                // Example: [1, 2] gives int[]; [1, 2.5] mixes int and double and stays object[];
                // [1, 3000000000] mixes int and long and is also object[].
                Type type = list.Count > 0 && list[0] != null ? list[0].GetType() : null;
                if (type == null || list.Exists(x => x == null || x.GetType() != type))
                    return list.ToArray();
                Array array = Array.CreateInstance(type, list.Count);
                for (int i = 0; i < list.Count; i++)
                {
                    array.SetValue(list[i], i);
                }
                return array;
            case JsonValueKind.String:
                return e.GetString();
            case JsonValueKind.Number:
                int n;
                long l;
                // Tries the narrowest type first: 5 returns int, 3000000000 returns long, 1.5
                // returns double.
                if (e.TryGetInt32(out n))
                    return n;
                if (e.TryGetInt64(out l))
                    return l;
                return e.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }
}
