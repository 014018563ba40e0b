using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using CalcLibrary;
using DevExpress.Data.Filtering;
using EFCore;

namespace ReportDesigner.Functions
{
    /// <summary>
    /// Base of the custom functions that report expressions call by class name.
    /// </summary>
    public abstract class CustomFunction : ICustomFunctionOperator
    {
        public string Name => GetType().Name;

        public abstract object Evaluate(params object[] operands);
    }

    /// <summary>
    /// ConvertListToString(list[, separator]): the items as text, joined by the separator or ", ".
    /// </summary>
    public class ConvertListToString : CustomFunction
    {
        public override object Evaluate(params object[] operands)
        {
            var lSeparator = operands.Length > 1 && operands[1] != null ? operands[1].ToString() : ", ";
            var lList = operands[0] as IEnumerable;
            return lList == null ? string.Empty : string.Join(lSeparator, lList.Cast<object>().Select(t => Convert.ToString(t)));
        }
    }

    /// <summary>
    /// NameOfObjectType(object): the display name of the object's type.
    /// </summary>
    public class NameOfObjectType : CustomFunction
    {
        public override object Evaluate(params object[] operands)
        {
            return operands[0]?.GetType().GetDisplayName();
        }
    }

    /// <summary>
    /// SpecificationData(object, path): the value at a property path of the object.
    /// </summary>
    public class SpecificationData : CustomFunction
    {
        public override object Evaluate(params object[] operands)
        {
            return operands[0]?.GetValue(operands[1] as string);
        }
    }

    /// <summary>
    /// ObjectToString(object): the object's display text.
    /// </summary>
    public class ObjectToString : CustomFunction
    {
        public override object Evaluate(params object[] operands)
        {
            return new ObjectToStringConverter().Convert(operands[0], typeof(string), null, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// EnumName(value): the description of an enum value.
    /// </summary>
    public class EnumName : CustomFunction
    {
        public override object Evaluate(params object[] operands)
        {
            return EnumDescriptionConverter.GetName(operands[0]);
        }
    }
}
