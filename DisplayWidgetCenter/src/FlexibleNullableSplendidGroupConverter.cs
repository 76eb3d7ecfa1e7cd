/*
 * Converts nullable SplendidGroup values for System.Text.Json. Writing emits the enum as its
 * integer, or JSON null when there is no value. Reading accepts a number or a numeric string and
 * maps every other token to null instead of throwing.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// System.Text.Json 用的 <c>SplendidGroup?</c> converter：
    ///
    /// 寫出：有值時寫成裸 enum（int），否則寫 null。
    ///
    /// 讀入：
    /// <list type="bullet">
    /// <item><description>裸 int。</description></item>
    /// <item><description>內容為整數的字串。</description></item>
    /// </list>
    /// 其他格式一律回 null。
    /// </summary>
    public class FlexibleNullableSplendidGroupConverter : JsonConverter<SplendidGroup?>
    {
        public override SplendidGroup? Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            // TryGetInt32 fails for fractions or out-of-range numbers such as 3.5, so those fall
            // through to null. The cast does no range check, so 99 yields an unnamed SplendidGroup
            // value.
            if (reader.TokenType == JsonTokenType.Number && reader.TryGetInt32(out var n))
            {
                return (SplendidGroup)n;
            }

            if (reader.TokenType == JsonTokenType.String)
            {
                var s = reader.GetString();
                // A blank string gives null. Otherwise "7" parses to 7 and casts to Standard.
                if (!string.IsNullOrWhiteSpace(s) && int.TryParse(s, out var n2))
                {
                    return (SplendidGroup)n2;
                }
            }

            return null;
        }

        public override void Write(Utf8JsonWriter writer, SplendidGroup? value, JsonSerializerOptions options)
        {
            if (value.HasValue)
            {
                writer.WriteNumberValue((int)value.Value);
            }
            else
            {
                writer.WriteNullValue();
            }
        }
    }
}
