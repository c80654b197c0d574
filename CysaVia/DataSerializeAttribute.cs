/*
 * Marks properties that CollectionBase finds by reflection and saves as text.
 */
using System;
using System.Runtime.CompilerServices;

namespace CysaVia
{
    public class DataSerializeAttribute : Attribute
    {
        public DataSerializeAttribute()
        {
        }

        public DataSerializeAttribute([CallerMemberName] string PropertyName = "")
        {
        }
    }
}
