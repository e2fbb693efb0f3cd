/*
 * Reads enum values from JSON by name, ignoring case, or by numeric value, and writes them as
 * their names. Input that matches nothing becomes null for nullable enums. Otherwise it becomes a
 * configurable default name, "Unknown" unless one is given, or the first declared name if the enum
 * has no such member.
 */
using System;
using Newtonsoft.Json;

namespace Shared.Source.Api.Support
{
    public class EnumConverter : JsonConverter
    {
        private readonly string _defaultValue;
        
        public EnumConverter()
        {
            _defaultValue = "Unknown";
        }

        public EnumConverter(string defaultValue)
        {
            _defaultValue = defaultValue;
        }

        public override bool CanConvert(Type objectType)
        {
            // For Nullable<T> the underlying enum type is checked, so both a plain enum and its
            // nullable form are accepted.
            Type t = (IsNullableType(objectType))
                ? Nullable.GetUnderlyingType(objectType)
                : objectType;
            return t?.IsEnum ?? false;
        }
        
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var isNullable = IsNullableType(objectType);
            var enumType = isNullable
                ? Nullable.GetUnderlyingType(objectType)
                : objectType;
           
            if (enumType == null)
                throw new Exception("Could not get enum type for deserialization.");
            
            var names = Enum.GetNames(enumType);

            switch (reader.TokenType)
            {
                // received a string value
                case JsonToken.String:
                    var enumText = reader.Value.ToString();
                    if (!string.IsNullOrEmpty(enumText))
                    {
                        // Name lookup ignores case, so "active" maps to a member named Active, and
                        // Enum.Parse then receives the declared spelling.
                        var match = Array.Find(names, n => string.Equals(n, enumText, StringComparison.OrdinalIgnoreCase));
                        if (match != null)
                            return Enum.Parse(enumType, match);
                    }
                    break;
                
                // received an integer value
                case JsonToken.Integer:
                    var values = (int[]) Enum.GetValues(enumType);
                    var val = Convert.ToInt32(reader.Value);

                    // Only integers equal to a defined member value are accepted; an undefined
                    // number such as 99 falls through to the default handling.
                    if (Array.Exists(values, v => v == val))
                        return Enum.Parse(enumType, val.ToString());
                    break;
            }
            
            // Unmatched strings, undefined numbers and other token types such as null all reach
            // here; nullable targets get null instead of a default.
            if (isNullable) return null;
                    
            // we couldn't parse it, return the default
            var defaultValue = Array.Find(names, n => string.Equals(n, _defaultValue, StringComparison.OrdinalIgnoreCase));
            return Enum.Parse(enumType, defaultValue ?? names[0]);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }

        private static bool IsNullableType(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>);
        }
    }
}
