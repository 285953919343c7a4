/*
 * Flattens an object into a URL-encoded string of form fields. parseObject walks dictionaries by
 * key, collections by zero-based index and other objects by public instance fields, building
 * nested names such as "items[0][code]". Strings and Int32 values are leaves and are stored in
 * entries. CreateStringParams escapes each name and value and joins the pairs with "&".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Web.Script.Serialization;

namespace FenviNia
{
    public class QueryStringBuilder
    {
        public static string ToQueryString(object obj)
        {
            JavaScriptSerializer jss = new JavaScriptSerializer();
            string paramsContentTypePost123 = "&";
            QueryStringBuilder tdt = new QueryStringBuilder();

            // The top-level object is always walked as a container and has no name of its own, so
            // its members become top-level fields.
            tdt.parseObject(null, obj, true);
            return tdt.CreateStringParams(paramsContentTypePost123);
        }


        #region Variables privadas
        /// <summary>
        /// Leaf name and value pairs, in the order the walk reaches them.
        /// </summary>
        List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();
        #endregion

        private string CreateStringParams(string separator)
        {
            List<string> parameters = new List<string>();

            string tmpField;
            string tmpValue;

            foreach (KeyValuePair<string, object> entry in this.entries)
            {
                tmpField = Uri.EscapeDataString(entry.Key);
                // Values are never null here, because DictionaryParse skips null members before
                // recursing.
                tmpValue = Uri.EscapeDataString(entry.Value.ToString());
                parameters.Add(tmpField + "=" + tmpValue);
            }

            return string.Join(separator, parameters.ToArray());
        }

        /// <summary>
        /// A dictionary or collection is always walked, even when insertKeyValue is false. Any
        /// other object is walked for its fields only when insertKeyValue is true; otherwise it is
        /// stored as a leaf under parentField.
        /// </summary>
        private void parseObject(string parentField, object objInput, bool insertKeyValue)
        {
            // Fields
            IDictionary iDictionary = objInput as IDictionary;
            ICollection iCollection = objInput as ICollection;

            if (iDictionary != null)
                DictionaryParse(parentField, Parse_IDictionary(iDictionary));
            else if (iCollection != null)
                DictionaryParse(parentField, Parse_ICollection(iCollection));
            else if (insertKeyValue)
                DictionaryParse(parentField, Parse_Object(objInput));
            else
                entries.Add(new KeyValuePair<string, object>(parentField, objInput));
        }

        private void DictionaryParse(string parentField, IEnumerable<thisEntry> fieldValuePairs)
        {
            foreach (thisEntry fieldValuePair in fieldValuePairs)
            {
                // Null members are dropped entirely, with no name emitted.
                if (fieldValuePair.entryValue != null)
                {
                    // Top-level members keep their plain name; nested ones are appended in
                    // brackets, so field "code" of item 0 in "items" becomes "items[0][code]".
                    string thisField = string.IsNullOrEmpty(parentField) ? fieldValuePair.myKey :
                               parentField + "[" + fieldValuePair.myKey + "]";
                    // Only string and Int32 values become leaves. Any other value, such as a
                    // decimal or bool, is walked for public instance fields and emits only what
                    // that walk finds.
                    parseObject(thisField, fieldValuePair.entryValue,
                        fieldValuePair.entryValue.GetType() == typeof(string) ||
                        fieldValuePair.entryValue.GetType() == typeof(Int32) ? false : true);
                }
            }
        }

        private IEnumerable<thisEntry> Parse_Object(object objInput)
        {
            // Only public instance fields are read; properties are not.
            foreach (FieldInfo fieldInfo in objInput.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                yield return new thisEntry { myKey = fieldInfo.Name, entryValue = fieldInfo.GetValue(objInput) };
            }
        }

        private IEnumerable<thisEntry> Parse_ICollection(ICollection iCollection)
        {
            int index = 0;

            foreach (object obj in iCollection)
            {
                // Collection items are keyed 0, 1, 2 in enumeration order.
                yield return new thisEntry { myKey = index.ToString(), entryValue = obj };
                index++;
            }
        }

        private IEnumerable<thisEntry> Parse_IDictionary(IDictionary iDictionary)
        {
            foreach (DictionaryEntry de in iDictionary)
            {
                // Dictionary keys are turned into names with ToString.
                yield return new thisEntry { myKey = de.Key.ToString(), entryValue = de.Value };
            }
        }

        private struct thisEntry
        {
            public string myKey;
            public object entryValue;
        }
    }
}
