// Stand-in for Android's resource table (Android.Content.Res.Resources): the app's resources as aapt compiled them, read beside the app.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public class NotFoundException : Exception
        {
            public NotFoundException(string message)
                : base(message)
            {
            }
        }
    }
}

namespace ZalbeRio.Stubs.Headless
{
    /// <summary>The installed app's resources: each id's type and name from aapt's R.txt, the values from res/values.</summary>
    public static class AppResources
    {
        /// <summary>"type/name" of the resource with this id, or null when the app has none.</summary>
        public static string Name(int id)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "R.txt");
            if (!File.Exists(file))
            {
                return null;
            }

            // Lines such as "int color notification_color 0x7f050301".
            return File.ReadLines(file).Select(line => line.Split(' ')).Where(p => p.Length == 4 && p[0] == "int" && Convert.ToInt32(p[3], 16) == id)
                .Select(p => p[1] + "/" + p[2]).FirstOrDefault();
        }

        /// <summary>Resources.getColor: the colour's #RRGGBB or #AARRGGBB value as ARGB.</summary>
        public static int GetColor(int id)
        {
            var name = Name(id);
            var values = Path.Combine(AppContext.BaseDirectory, "res", "values");
            var color = name == null || !name.StartsWith("color/", StringComparison.Ordinal) || !Directory.Exists(values) ? null
                : Directory.GetFiles(values, "*.xml").SelectMany(f => XDocument.Load(f).Root.Elements("color")).FirstOrDefault(e => "color/" + (string)e.Attribute("name") == name);
            if (color == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x", CultureInfo.InvariantCulture));
            }

            var hex = color.Value.Trim().TrimStart('#');
            uint argb = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return unchecked((int)(hex.Length == 6 ? 0xFF000000 | argb : argb));
        }
    }
}
