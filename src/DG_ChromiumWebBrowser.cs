/*
 * Supplies a WPF browser control subclass and JSValue, a wrapper around one object that models
 * JavaScript-style values. JSValue classifies its content by runtime type: bool, int, uint, double
 * and string as primitives, ExpandoObject or Dictionary<string, object> as objects, and any
 * IEnumerable<object> as an array. Callers read with GetValueType followed by the matching getter
 * or the array and dictionary accessors. They build with the Set methods, or with SetArray or
 * SetObject followed by AddArrayItem or AddObjectItem.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

using CefSharp;
using CefSharp.Wpf;

namespace ElneTo
{   
    /// <summary>
    /// Inherits and implements required methods from CEFSharp.ChromiumWebBrowser (super)
    /// </summary>
    public class DG_ChromiumWebBrowser : CefSharp.Wpf.ChromiumWebBrowser
    {
        /// <summary>
        /// The empty override means the base class's handling of the hidden state never runs for
        /// this control.
        /// </summary>
        protected override void OnBrowserWasHidden(bool hidden)
        {
        }
    }



    /// <summary>
    /// Wrapper class for values used to transfer data
    /// across processes.
    /// </summary>
    public class JSValue
    {
        public enum ValueType
        {
            DEFAULT,
            BOOL,
            INTEGER,
            UINTEGER,
            DOUBLE,
            STRING,
            ARRAY,
            OBJECT
        }

        /// <summary>
        /// Starts as a plain object, which matches no case in GetValueType and reads as DEFAULT, as
        /// null does.
        /// </summary>
        private object value = new object();

        public JSValue()
        {
        }

        public JSValue(object val)
        {
            this.value = val;
        }

        public JSValue(JSValue val)
        {
            // Copies the reference, so for a list or object both wrappers share and change the
            // same instance.
            this.value = val.value;
        }

        public ValueType GetValueType()
        {
            var ret = ValueType.DEFAULT;
            // The object tests come before the array test; anything else, such as a long or a
            // List<int> (int elements make it no IEnumerable<object>), stays DEFAULT.
            if (value != null)
            {
                var valueType = value.GetType();

                if (valueType.Equals(typeof(bool)))
                {
                    ret = ValueType.BOOL;
                }
                else if (valueType.Equals(typeof(int)))
                {
                    ret = ValueType.INTEGER;
                }
                else if (valueType.Equals(typeof(uint)))
                {
                    ret = ValueType.UINTEGER;
                }
                else if (valueType.Equals(typeof(double)))
                {
                    ret = ValueType.DOUBLE;
                }
                else if (valueType.Equals(typeof(string)))
                {
                    ret = ValueType.STRING;
                }
                else if (valueType.Equals(typeof(ExpandoObject)))
                {
                    ret = ValueType.OBJECT;
                }
                else if (value is Dictionary<string, object>)
                {
                    ret = ValueType.OBJECT;
                }
                else if (value is IEnumerable<object>)
                {
                    ret = ValueType.ARRAY;
                }
            }
            return ret;
        }

        public object GetValue()
        {
            return value;
        }

        public bool GetBoolValue()
        {
            // Convert rules apply: the string "true" gives true, null gives false, and the initial
            // plain object throws InvalidCastException.
            return Convert.ToBoolean(value);
        }

        public int GetIntValue()
        {
            // Example: a double 3.7 gives 4 and 2.5 gives 2, because Convert rounds halves to
            // even; the string "42" gives 42, and an out-of-range value throws OverflowException.
            return Convert.ToInt32(value);
        }

        public uint GetUIntValue()
        {
            return Convert.ToUInt32(value);
        }

        public double GetDoubleValue()
        {
            return Convert.ToDouble(value);
        }

        public string GetStringValue()
        {
            // A null value gives an empty string here rather than an exception.
            return Convert.ToString(value);
        }

        /// <summary>
        /// If this is an array, returns the length.
        /// </summary>
        public int GetArrayLength()
        {
            int ret = 0;
            if (value is IEnumerable<object>)
            {
                // Count enumerates the sequence unless it is a collection, so a lazy sequence is
                // walked on every call.
                ret = ((IEnumerable<object>)value).Count();
            }
            else
            {
                throw new ArrayTypeMismatchException("ElneTo: GetArrayLength: Not an Array.");
            }
            return ret;
        }

        /// <summary>
        /// If this is an array, returns the value at index.
        /// </summary>
        public JSValue GetArrayItem(int index)
        {
            JSValue ret = new JSValue();
            if (value is IEnumerable<object>)
            {
                IEnumerable<object> arrayValue = (IEnumerable<object>)value;
                // Example: with three items, index 3 throws IndexOutOfRangeException here, while a
                // negative index reaches ElementAt, which throws ArgumentOutOfRangeException.
                if (index < arrayValue.Count())
                {
                    ret = new JSValue(arrayValue.ElementAt(index));
                }
                else
                {
                    throw new IndexOutOfRangeException("ElneTo: GetArrayItem: Index out of range.");
                }
            }
            else
            {
                throw new ArrayTypeMismatchException("ElneTo: GetArrayItem: Not an Array.");
            }
            return ret;
        }

        /// <summary>
        /// If this is an dictionary, returns the number of items in the dictionary.
        /// </summary>
        public int GetDictonaryLength()
        {
            int ret = 0;
            if (value is ExpandoObject)
            {
                ret = ((IDictionary<string, object>)value).Count;
            }
            else if (value is Dictionary<string, object>)
            {
                ret = ((Dictionary<string, object>)value).Count;
            }
            // Unlike the array accessors, a value that is not a dictionary gives 0 rather than an
            // exception.
            return ret;
        }

        /// <summary>
        /// If this is an dictionary, returns the key of the item at index.
        /// </summary>
        public string GetDictonaryKey(int index)
        {
            string ret = "";
            if (value is ExpandoObject)
            {
                var expando = (IDictionary<string, object>)value;
                if (index < expando.Count)
                {
                    // Keys are copied into a new list on every call, so index follows the
                    // dictionary's enumeration order; past the end, an ExpandoObject gives the
                    // empty string.
                    ret = expando.Keys.ToList()[index];
                }
            }
            else if (value is Dictionary<string, object>)
            {
                // This branch has no range test, so an index past the end throws
                // ArgumentOutOfRangeException from the list.
                ret = ((Dictionary<string, object>)value).Keys.ToList()[index];
            }
            return ret;
        }

        /// <summary>
        /// If this is an dictionary, returns the value for the matching key.
        /// </summary>
        public JSValue GetDictonaryValue(string key)
        {
            // A missing key or a value that is not a dictionary returns a fresh JSValue, which
            // reads as DEFAULT.
            JSValue ret = new JSValue();
            if (value is ExpandoObject)
            {
                if (((IDictionary<string, object>)value).TryGetValue(key, out object tempValue))
                {
                    ret = new JSValue(tempValue);
                }
            }
            else if (value is Dictionary<string, object>)
            {
                if (((Dictionary<string, object>)value).TryGetValue(key, out object tempValue))
                {
                    ret = new JSValue(tempValue);
                }
            }
            return ret;
        }


        /// <summary>
        /// Each setter replaces the stored value outright, dropping any array or object held
        /// before.
        /// </summary>
        public void SetBoolValue(bool val) { value = val; }
        public void SetIntValue(int val) { value = val; }
        public void SetUIntValue(uint val) { value = val; }
        public void SetDoubleValue(double val) { value = val; }
        public void SetStringValue(string val) { value = val; }


        /// <summary>
        /// Sets the value of this instance to an empty array.
        /// </summary>
        public void SetArray()
        {
            value = new List<object>();
        }

        /// <summary>
        /// If this is an array, adds the item to the end of the array.
        /// </summary>
        public void AddArrayItem(JSValue item)
        {
            // Requires exactly List<object> as made by SetArray; other sequences that GetValueType
            // calls ARRAY, such as object[], get ApplicationException.
            if (value.GetType() == typeof(List<object>))
            {
                ((List<object>)value).Add(item.GetValue());
                return;
            }
            throw new System.ApplicationException("ElneTo: AddArrayItem: Unknown object type.");
        }


        /// <summary>
        /// Sets the value of this instance to an empty object.
        /// </summary>
        public void SetObject()
        {
            value = new ExpandoObject();
        }

        /// <summary>
        /// If this is on object, adds the item with the specified key to the object.
        /// </summary>
        public void AddObjectItem(string key, JSValue item)
        {
            // The item's raw value is stored, not its wrapper, and a key already present makes
            // either Add throw ArgumentException.
            if (value is ExpandoObject)
            {
                ((ICollection<KeyValuePair<string, object>>)value).Add(new KeyValuePair<string, object>(key, item.GetValue()));
                return;
            }
            if (value is Dictionary<string, object>)
            {
                ((Dictionary<string, object>)value).Add(key, item.GetValue());
                return;
            }
            throw new System.ApplicationException("ElneTo: AddObjectItem: Unknown object type.");
        }
    }
}
