using UnityEngine;

namespace NordeNex
{
    /// <summary>
    /// Inspector hint: the field matters only while the named field holds the given value.
    /// </summary>
    public class ConditionalPropertyAttribute : PropertyAttribute
    {
        public string field;
        public object value;

        public ConditionalPropertyAttribute(string field, object value)
        {
            this.field = field;
            this.value = value;
        }
    }
}
