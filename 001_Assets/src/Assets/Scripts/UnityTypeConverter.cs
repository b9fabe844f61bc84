/*
 * A Newtonsoft.Json converter that writes Unity vectors, quaternions and colors as JSON objects
 * keyed by component name and rebuilds them from those keys. WriteJson branches on the runtime
 * type of the value, while ReadJson branches on the requested objectType, so both sides must use
 * the same keys for each type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

public class UnityTypeConverter : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        // A value that matches no branch is written as an empty object.
        JObject obj = new JObject();
        if (value is Vector2)
        {
            Vector2 vector = (Vector2)value;
            // Vector3 (1, 2, 3) becomes {"x":1.0,"y":2.0,"z":3.0}; Color uses r, g, b and a
            // instead of x to w.
            obj.Add("x", vector.x);
            obj.Add("y", vector.y);
        }
        else if (value is Vector3)
        {
            Vector3 vector = (Vector3)value;
            obj.Add("x", vector.x);
            obj.Add("y", vector.y);
            obj.Add("z", vector.z);
        }
        else if (value is Vector4)
        {
            Vector4 vector = (Vector4)value;
            obj.Add("x", vector.x);
            obj.Add("y", vector.y);
            obj.Add("z", vector.z);
            obj.Add("w", vector.w);
        }
        else if (value is Quaternion)
        {
            Quaternion quaternion = (Quaternion)value;
            obj.Add("x", quaternion.x);
            obj.Add("y", quaternion.y);
            obj.Add("z", quaternion.z);
            obj.Add("w", quaternion.w);
        }
        else if(value is Color)
        {

            Color color = (Color)value;
            obj.Add("r", color.r);
            obj.Add("g", color.g);
            obj.Add("b", color.b);
            obj.Add("a", color.a);

        }

        obj.WriteTo(writer);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // The whole object is loaded first, so key order in the JSON does not matter.
        JObject obj = JObject.Load(reader);
        if (objectType == typeof(Vector2))
        {
            // Each listed key is cast to float, so integer JSON numbers such as 1 are accepted
            // too.
            return new Vector2((float)obj["x"], (float)obj["y"]);
        }
        else if (objectType == typeof(Vector3))
        {
            return new Vector3((float)obj["x"], (float)obj["y"], (float)obj["z"]);
        }
        else if (objectType == typeof(Vector4))
        {
            return new Vector4((float)obj["x"], (float)obj["y"], (float)obj["z"], (float)obj["w"]);
        }
        else if (objectType == typeof(Quaternion))
        {
            return new Quaternion((float)obj["x"], (float)obj["y"], (float)obj["z"], (float)obj["w"]);
        }
        else if (objectType == typeof(Color))
        {
            return new Color((float)obj["r"], (float)obj["g"], (float)obj["b"], (float)obj["a"]);
        }
        // Types with no branch here are read as null.
        return null;
    }

    public override bool CanConvert(Type objectType)
    {
        // Tells the serializer which declared types to route through WriteJson and ReadJson.
        return objectType == typeof(Vector2) || objectType == typeof(Vector3) || objectType == typeof(Vector4) || objectType == typeof(Quaternion) || objectType == typeof(Color) || objectType == typeof(Rect);
    }

}
