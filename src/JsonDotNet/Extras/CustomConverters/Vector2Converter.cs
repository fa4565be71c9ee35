/*
 * Json.NET converter for Vector2, used only when writing. The value is turned into a token; when
 * that is an object, a Keys array naming its x and y properties is added as the first property
 * before writing, and any other token is written unchanged.
 */
using System;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonDotNet.Extras.CustomConverters
{  
    public class Vector2Converter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JToken token = JToken.FromObject(value);

            if (token.Type != JTokenType.Object)
            {
                token.WriteTo(writer);
            }
            else
            {
                JObject o = (JObject) token;
                // Keys follows the order in which the properties appear, so {"x":1,"y":2} is
                // written as {"Keys":["x","y"],"x":1,"y":2}; other properties are kept but not
                // listed.
                var keys = o.Properties().Where(p => p.Name == "x" || p.Name == "y").Select(p => p.Name).ToList();
                o.AddFirst(new JProperty("Keys", new JArray(keys)));

                // write JSON
                o.WriteTo(writer);
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        { 
            throw new NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
        }

        /// <summary>
        /// With CanRead false, Json.NET does not use this converter for reading, so ReadJson is
        /// never called and Vector2 values are read the default way.
        /// </summary>
        public override bool CanRead
        {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof (Vector2);
        }       
    }
}
