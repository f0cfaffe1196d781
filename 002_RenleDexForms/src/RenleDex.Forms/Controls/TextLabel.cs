using Xamarin.Forms;

namespace RenleDex.Forms.Controls
{
    /// <summary>
    /// A label styled by its kind (labelTYpe: "participantname", "posttime", ...); CustomFontSize "bold" makes it bold.
    /// </summary>
    public class TextLabel : Label
    {
        public static readonly BindableProperty CustomFontSizeProperty = BindableProperty.Create("CustomFontSize", typeof(string), typeof(TextLabel), "normal",
            propertyChanged: (bindable, oldValue, newValue) => ((TextLabel)bindable).FontAttributes = (string)newValue == "bold" ? FontAttributes.Bold : FontAttributes.None);

        public string labelTYpe { get; set; }

        public string CustomFontSize
        {
            get { return (string)GetValue(CustomFontSizeProperty); }
            set { SetValue(CustomFontSizeProperty, value); }
        }
    }
}
