/*
 * Builds the HTML markup for one option element per call, HTML-encoding both the value and the
 * visible text, and marking the element selected when asked. Every overload ends in the Create
 * overload that takes a bool; the overloads that take selectedValue first work out that bool by
 * comparing strings. CreateHtml and Render return the same markup wrapped in HtmlString, so views
 * write it out without encoding it a second time.
 */
using System.Text;
using System.Web;

namespace Jalnerel.Web.HTML
{
    public static class SelectTag
    {
        public static string Create(string value, string textValue, string selectedValue)
        {
            return Create(value, textValue, selectedValue, false);
        }

        public static string Create(string value, string textValue, string selectedValue, bool useEither)
        {
            // Comparison is ordinal and case-sensitive. Example: value "2", text "Two",
            // selectedValue "Two" is selected only when useEither is true; otherwise only value is
            // compared.
            var entryIsSelected = useEither ? value == selectedValue || textValue == selectedValue : selectedValue == value;
            return Create(value,textValue,entryIsSelected);
        }

        public static HtmlString CreateHtml(string value, string textValue, string selectedValue)
        {
            return new HtmlString(Create(value,textValue,selectedValue));
        }

        public static HtmlString CreateHtml(string value, string textValue, bool selected)
        {
            return new HtmlString(Create(value,textValue,selected));
        }

        public static string Create(string value, string textValue, bool selected)
        {
            var builder = new StringBuilder();
            // Encoding the value keeps a quote inside it from ending the attribute early.
            builder.Append("<option value=\"").Append(HttpUtility.HtmlEncode(value)).Append("\"");
            if (selected)
                builder.Append(" selected=\"selected\"");
            builder
                .Append(">")
                .Append(HttpUtility.HtmlEncode(textValue))
                .AppendLine("</option>");
            return builder.ToString();
        }

        public static IHtmlString Render(string value, string textValue, string selectedValue, bool useEither)
        {
            return new HtmlString(Create(value,textValue,selectedValue,useEither));
        }

        public static IHtmlString Render(string value, string textValue, string selectedValue)
        {
            return new HtmlString(Create(value,textValue,selectedValue));
        }

        public static IHtmlString Render(string value, string textValue, bool selected)
        {
            return new HtmlString(Create(value, textValue, selected));
        }
    }
}
