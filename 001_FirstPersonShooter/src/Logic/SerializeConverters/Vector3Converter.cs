/*
 * Reads and writes a Vector3 as a JSON object with numeric X, Y and Z properties.
 */
using System.Numerics;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FirstPersonShooter.Logic.SerializeConverters;

public class Vector3Converter : JsonConverter<Vector3>
{
    public override Vector3 Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Only an object is accepted; a bare number or array throws.
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        // Missing properties stay 0, so {"X":1} reads as (1, 0, 0); a repeated property keeps its
        // last value.
        float x = 0, y = 0, z = 0;

        while (reader.Read())
        {
            if (reader.TokenType == JsonTokenType.EndObject)
            {
                return new Vector3(x, y, z);
            }

            // Any token other than a property name or the closing brace, such as a nested value,
            // throws.
            if (reader.TokenType != JsonTokenType.PropertyName)
            {
                throw new JsonException();
            }

            string? propertyName = reader.GetString();

            if (!reader.Read())
            {
                throw new JsonException();
            }

            switch (propertyName)
            {
                case "X":
                    x = reader.GetSingle();
                    break;
                case "Y":
                    y = reader.GetSingle();
                    break;
                case "Z":
                    z = reader.GetSingle();
                    break;
                default:
                    // Names are case-sensitive, so "x" or any extra property throws.
                    throw new JsonException();
            }
        }

        // Reached only when the input ends before the closing brace.
        throw new JsonException();
    }

    public override void Write(Utf8JsonWriter writer, Vector3 value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        writer.WriteNumber("X", value.X);
        writer.WriteNumber("Y", value.Y);
        writer.WriteNumber("Z", value.Z);
        writer.WriteEndObject();
    }
}
