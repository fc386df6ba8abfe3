/*
 * Wraps Json.NET to write objects as indented JSON and read them back. Serialize by default uses a
 * resolver that keeps fields and drops properties. Both directions write or read type names only
 * where the runtime type differs from the declared one, so interface and base-class references
 * round-trip. Null or empty input throws; any failure inside Json.NET is logged and turned into
 * null or default(T).
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Reflection;

namespace GarviRio
{
    public class Serializer
    {
        public static string Serialize<T>(T objectToSerialize) {
            return Serialize(objectToSerialize, false);
        }

        public static string Serialize<T>(T objectToSerialize, bool allowProperties)
        {
            // This check is outside the try, so the exception reaches the caller.
            if (objectToSerialize == null)
            {
                throw new ApplicationException("Object To Serialize is null");
            }

            try
            {
                IContractResolver resolver;
                
                if (allowProperties) {
                    resolver = new DefaultContractResolver();
                } else {
                    resolver = new IgnoreAllPropertiesContractResolver();
                }

                return JsonConvert.SerializeObject(objectToSerialize, Newtonsoft.Json.Formatting.Indented,
                // allow serialization of interfaced references, also don't allow looped references :l
                new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, ReferenceLoopHandling = ReferenceLoopHandling.Ignore, ContractResolver = resolver });
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
                // ignore
                return null;
            }
        }

        // serializes fields only; members that are properties are ignored
        public class IgnoreAllPropertiesContractResolver : DefaultContractResolver
        {
            public IgnoreAllPropertiesContractResolver() : this(false) { }
            public IgnoreAllPropertiesContractResolver(bool shareCache) : base(shareCache) { }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty entry = base.CreateProperty(member, memberSerialization);

                // The JSON name is looked up as a property of the declaring type, so a field is
                // also dropped when that type has a property of the same name.
                if (member.DeclaringType.GetProperty(entry.PropertyName) != null)
                    entry.Ignored = true;

                return entry;
            }
        }

        public static T Deserialize<T>(string serializedText)
        {
            if (string.IsNullOrEmpty(serializedText))
            {
                throw new ApplicationException("Serialized text is null");
            }

            try
            {
                // No resolver is set here, so the default one fills fields and properties alike
                // from the JSON.
                return JsonConvert.DeserializeObject<T>(serializedText,
                    new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
                // ignore
                return default(T);
            }
        }
    }
}
