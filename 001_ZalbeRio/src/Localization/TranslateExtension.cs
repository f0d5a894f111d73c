using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalbeRio.Localization
{
    /// <summary>
    /// {i18n:Translate Key}: the text of Key in TextResources for TextResources.Culture; the key
    /// itself when there is no such text.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return string.Empty;
            }

            return TextResources.ResourceManager.GetString(Text, TextResources.Culture) ?? Text;
        }
    }
}
