// Stand-in for the maker's CalcLibrary: enum descriptions; the 3D well renderer (ucWell3D) is not rebuilt and returns a blank image.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using SimulatorModel;

namespace CalcLibrary
{
    public class EnumDescriptionConverter
    {
        readonly Type enumType;
        public EnumDescriptionConverter(Type enumType) { this.enumType = enumType; }

        public string ToDescription(object value) => GetName(value == null || enumType.IsInstanceOfType(value) ? value
            : value is string s ? Enum.Parse(enumType, s) : Enum.ToObject(enumType, value));

        public static string GetName(object value)
        {
            if (value == null) return "";
            var type = value.GetType();
            if (!type.IsEnum) return value.ToString();
            var field = type.GetField(Enum.GetName(type, value) ?? "");
            return field?.GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().FirstOrDefault()?.Description ?? value.ToString();
        }
    }
}

namespace CalcLibrary.WellDesign
{
    public class ucWell3D
    {
        public Image MakeW3DScreen(SimulationProcess process)
        {
            var image = new Bitmap(320, 240);
            using (var g = Graphics.FromImage(image)) g.Clear(Color.White);
            return image;
        }
    }
}
