// 替身: LitJson (NuGet 不提供 LitJson), 只含游戏脚本调用的成员, 解析交给 System.Text.Json
using System;
using System.Collections;
using System.Globalization;
using System.Text.Json;

namespace LitJson
{
    /// <summary>
    /// Parses JSON with System.Text.Json into JsonData trees.
    /// </summary>
    public static class JsonMapper
    {
        public static JsonData ToObject(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return JsonData.From(doc.RootElement);
            }
        }

        public static T ToObject<T>(string json)
        {
            // Only JsonData[] is accepted and any other T throws, whereas LitJson maps JSON onto
            // arbitrary types.
            if (typeof(T) != typeof(JsonData[]))
            {
                throw new NotSupportedException(typeof(T).Name);
            }
            JsonData data = ToObject(json);
            JsonData[] arr = new JsonData[data.items.Length];
            Array.Copy(data.items, arr, arr.Length);
            return (T)(object)arr;
        }
    }

    /// <summary>
    /// JSON 值: 对象的成员放在 Hashtable 里 (即 IDictionary), 其余的值保存文本
    /// </summary>
    public class JsonData : Hashtable
    {
        internal JsonData[] items;
        string text;
        bool? boolean;

        public bool IsObject { get; private set; }

        public JsonData this[string name] => (JsonData)base[name];

        public static explicit operator bool(JsonData data) => data.boolean ?? throw new InvalidCastException("not a boolean");

        public override string ToString() => text;

        internal static JsonData From(JsonElement e)
        {
            JsonData data = new JsonData();
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    data.IsObject = true;
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        data.Add(p.Name, From(p.Value));
                    }
                    // Objects and arrays keep their raw JSON as their ToString text, where
                    // LitJson's ToString gives fixed placeholder text for them.
                    data.text = e.GetRawText();
                    break;
                case JsonValueKind.Array:
                    int n = e.GetArrayLength(), i = 0;
                    data.items = new JsonData[n];
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        data.items[i++] = From(item);
                    }
                    data.text = e.GetRawText();
                    break;
                case JsonValueKind.String:
                    data.text = e.GetString();
                    break;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    data.boolean = e.GetBoolean();
                    data.text = data.boolean.Value.ToString(CultureInfo.InvariantCulture);
                    break;
                default:
                    data.text = e.ValueKind == JsonValueKind.Null ? string.Empty : e.GetRawText();
                    break;
            }
            return data;
        }
    }
}
