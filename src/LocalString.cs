/*
 * Stores one localized text: a lookup code, an optional culture name and the value. Read copies a
 * list entry by entry into new objects.
 */
using System;
using System.Collections.Generic;

namespace ReportDesigner
{
    [Serializable]
    public class LocalString
    {
        public string Code { get; set; }

        public string CultureName { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Calling ForEach directly on from means a null list throws.
        /// </summary>
        public static List<LocalString> Read(List<LocalString> from)
        {
            var result = new List<LocalString>();
            from.ForEach(
                t =>
                    result.Add(new LocalString
                    {
                        Code = t.Code,
                        CultureName = t.CultureName,
                        Value = t.Value
                    }));
            return result;
        }
    }
}
