/*
 * Json.NET converter that writes Unity vectors, quaternions and colors as flat objects of float
 * components and reads them back. WriteJson builds a JObject with one key per component. ReadJson
 * loads such an object and picks the result type from the requested type. CanConvert tells the
 * serializer which types to route here. The key names written and read must stay identical for a
 * round trip to work.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class UnityTypeConverter : JsonConverter
{
    // 1. 序列化时转换为指定格式（例如：Vector3 → {x:1,y:2,z:3}）
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {        
        JObject jsonObject = new JObject();

        // Example: Vector3(1, 2, 3) is written as {"x":1,"y":2,"z":3}; a value matching no branch
        // is written as an empty object.
        if (value is Vector2 vector2)
        {
            jsonObject.Add("x", vector2.x);
            jsonObject.Add("y", vector2.y);
        }
        else if (value is Vector3 vector3)
        {
            jsonObject.Add("x", vector3.x);
            jsonObject.Add("y", vector3.y);
            jsonObject.Add("z", vector3.z);
        }
        else if (value is Vector4 vector4)
        {
            jsonObject.Add("x", vector4.x);
            jsonObject.Add("y", vector4.y);
            jsonObject.Add("z", vector4.z);
            jsonObject.Add("w", vector4.w);
        }
        else if (value is Quaternion quaternion)
        {
            jsonObject.Add("x", quaternion.x);
            jsonObject.Add("y", quaternion.y);
            jsonObject.Add("z", quaternion.z);
            jsonObject.Add("w", quaternion.w);
        }
        else if (value is Color color)
        {
            // Colors use the keys r, g, b and a rather than x to w.
            jsonObject.Add("r", color.r);
            jsonObject.Add("g", color.g);
            jsonObject.Add("b", color.b);
            jsonObject.Add("a", color.a);
        }

        jsonObject.WriteTo(writer);
    }

    // 2. 反序列化时解析为 Unity 类型（例如：{x:1,y:2,z:3} → Vector3）
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // Loads the whole JSON object, so the reader moves past it whether or not a branch
        // matches.
        JObject jsonObject = JObject.Load(reader);

        // Branches on the requested type, not on the keys present, so a Vector3 reads x, y and z
        // and ignores any extra keys.
        if (objectType == typeof(Vector2))
        {
            return new Vector2
            {
                x = jsonObject["x"].Value<float>(),
                y = jsonObject["y"].Value<float>()
            };
        }
        else if (objectType == typeof(Vector3))
        {
            return new Vector3
            {
                x = jsonObject["x"].Value<float>(),
                y = jsonObject["y"].Value<float>(),
                z = jsonObject["z"].Value<float>()
            };
        }
        else if (objectType == typeof(Vector4))
        {
            return new Vector4
            {
                x = jsonObject["x"].Value<float>(),
                y = jsonObject["y"].Value<float>(),
                z = jsonObject["z"].Value<float>(),
                w = jsonObject["w"].Value<float>()
            };
        }
        else if (objectType == typeof(Quaternion))
        {
            // Components are copied as given, and the quaternion is not normalized.
            return new Quaternion
            {
                x = jsonObject["x"].Value<float>(),
                y = jsonObject["y"].Value<float>(),
                z = jsonObject["z"].Value<float>(),
                w = jsonObject["w"].Value<float>()
            };
        }
        else if (objectType == typeof(Color))
        {
            return new Color
            {
                r = jsonObject["r"].Value<float>(),
                g = jsonObject["g"].Value<float>(),
                b = jsonObject["b"].Value<float>(),
                a = jsonObject["a"].Value<float>()
            };
        }

        return null; // 未匹配的类型
    }

    // 3. 告知序列化器哪些类型需要转换
    public override bool CanConvert(Type objectType)
    {
        // Serializers that consult this method pass only these types to the two methods above.
        return objectType == typeof(Vector2) ||
               objectType == typeof(Vector3) ||
               objectType == typeof(Vector4) ||
               objectType == typeof(Quaternion) ||
               objectType == typeof(Color) ||
               objectType == typeof(Rect);
    }
}
