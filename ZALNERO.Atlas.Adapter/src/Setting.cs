/*
 * Holds a serializable name and value pair; the parameterless constructor leaves both properties
 * null.
 */
using System;

namespace ZALNERO.Atlas.Adapter
{
    [Serializable]
    public class Setting
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public Setting(string name, string value)
        {
            Name = name;
            Value = value;
        }
        public Setting()
        {
        }
    }
}
