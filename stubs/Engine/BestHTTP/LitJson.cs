// Stand-in for Best.HTTP's bundled copy of LitJson (namespace Best.HTTP.JSON.LitJson): the same mapper as the
// LitJson stand-in, with its own JsonData and JsonMapper names for the files that import this namespace.
namespace Best.HTTP.JSON.LitJson
{
    public class JsonData : global::LitJson.JsonData
    {
        public JsonData() { }
    }

    public static class JsonMapper
    {
        public static JsonData ToObject(string json) => global::LitJson.JsonMapper.ToObject<JsonData>(json);
        public static T ToObject<T>(string json) => global::LitJson.JsonMapper.ToObject<T>(json);
        public static string ToJson(object obj) => global::LitJson.JsonMapper.ToJson(obj);
    }
}
