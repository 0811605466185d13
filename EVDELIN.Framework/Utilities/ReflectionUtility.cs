/*
 * Reads and writes properties by a dotted path such as "Customer.Address.City" using reflection.
 * Each step splits off the first segment and finds the public property with exactly that name on
 * the current object. It then recurses into that property's value with the rest of the path.
 * Writes first convert the new value to the property's type, then report whether the stored value
 * actually changed.
 */
using System;
using System.Reflection;

namespace EVDELIN.Framework.Utilities
{
    public class ReflectionUtility
    {
        public static object GetPropertyValue(object entity, string propertyName)
        {
            return GetPropertyValueRecursive(entity, propertyName);
        }

        public static bool SetPropertyValue(object target, string propertyName, object newValue)
        {
            return SetPropertyValueRecursive(target, propertyName, newValue);
        }

        private static object GetPropertyValueRecursive(object entity, string propertyName)
        {
            // Splitting with a count of 2 keeps the rest intact: "A.B.C" yields ["A", "B.C"], and
            // "B.C" is split again one level down.
            string[] parts = propertyName.Split(new char[] { '.' }, 2);
            // Only the first segment names a property of this object.
            for (int i = 0; i < 1; i++)
            {
                foreach (PropertyInfo pi in entity.GetType().GetProperties())
                {
                    if (pi.Name == parts[i])
                    {
                        object value = pi.GetValue(entity, null);
                        if (i < parts.Length - 1)
                        {
                            // A null on the way down ends the read with null rather than an error.
                            return (value != null ? GetPropertyValueRecursive(value, parts[i + 1]) : null);
                        }
                        else
                        {
                            return value;
                        }
                    }
                }
            }
            // Reached when no property name matches exactly (the comparison is case-sensitive);
            // the message repeats the remaining path and the type that was searched.
            throw new Exception(propertyName + " not found in " + entity.GetType().Name);
        }

        private static bool SetPropertyValueRecursive(object target, string propertyName, object newValue)
        {
            string[] parts = propertyName.Split(new char[] { '.' }, 2);
            // Only the first segment names a property of this object.
            for (int i = 0; i < 1; i++)
            {
                foreach (PropertyInfo pi in target.GetType().GetProperties())
                {
                    if (pi.Name == parts[i])
                    {
                        object baseValue = pi.GetValue(target, null);
                        if (i < parts.Length - 1)
                        {
                            // The rest of the path is set on the current value of this property,
                            // so the change lands in that nested object.
                            return SetPropertyValueRecursive(baseValue, parts[i + 1], newValue);
                        }
                        else
                        {
                            // Conversion comes before comparison, so "5" written to an int that
                            // holds 5 counts as no change.
                            newValue = ConvertToCorrectType(pi.PropertyType, newValue);
                            return SetValue(pi, target, newValue);
                        }
                    }
                }
            }
            throw new Exception(propertyName + " not found in " + target.GetType().Name);
        }

        /// <summary>
        /// Returns true only when it writes; values that are Equal, or null over null, leave the
        /// property untouched.
        /// </summary>
        private static bool SetValue(PropertyInfo propertyInfo, object target, object newValue)
        {
            object baseValue = propertyInfo.GetValue(target, null);
            // Handle nulls
            if (baseValue == null && newValue == null)
            {
                // No change;
                return false;
            }

            // handle both values not null and equal
            if (baseValue != null && newValue != null && baseValue.Equals(newValue))
            {   // No change
                return false;
            }

            // handle base value null but entered value not
            if (baseValue == null && newValue != null)
            {
                propertyInfo.SetValue(target, newValue, null);
                return true;
            }

            // handle base value not null but entered value is
            if (newValue == null && baseValue != null)
            {
                propertyInfo.SetValue(target, null, null);
                return true;
            }

            // handle new value not equal baseValue
            if (newValue != null && newValue != baseValue)
            {
                // At this point both sides are non-null and not Equal, so the new value is
                // written.
                propertyInfo.SetValue(target, newValue, null);
                return true;
            }

            return false;
        }

        private static object ConvertToCorrectType(Type type, object value)
        {
            // Null values and values already assignable to the property type pass through as
            // given; only mismatched values are parsed from their ToString text.
            if (value != null && !type.IsAssignableFrom(value.GetType()))
            {
                try
                {
                    // Enum names are matched as written, e.g. "Active" parses to that member;
                    // numeric text also parses.
                    if (type.IsEnum)
                    {
                        value = System.Enum.Parse(type, value.ToString());
                    }
                    else if (type.Equals(typeof(System.DateTime)) || type.Equals(typeof(Nullable<System.DateTime>)))
                    {
                        value = DateTime.Parse(value.ToString());
                    }
                    else if (type.Equals(typeof(int)) || type.Equals(typeof(Nullable<int>)))
                    {
                        // Parsing uses the current culture; "42" written to an int? becomes a
                        // boxed 42, which the nullable property accepts.
                        value = int.Parse(value.ToString());
                    }
                    else if (type.Equals(typeof(decimal)) || type.Equals(typeof(Nullable<decimal>)))
                    {
                        value = decimal.Parse(value.ToString());
                    }
                    else if (type.Equals(typeof(bool)) || type.Equals(typeof(Nullable<bool>)))
                    {
                        value = bool.Parse(value.ToString());
                    }
                    else
                    {
                        value = Convert.ChangeType(value, type);
                    }
                }
                catch (Exception ex)
                {
                    // Any conversion failure is rethrown with the value and the target type in the
                    // message, and the cause is kept as the inner exception.
                    throw new Exception(string.Format("{0} could not be converted to {1}", value, type) , ex);
                }
            }

            return value;
        }
    }
}
