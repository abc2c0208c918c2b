using System;

namespace Torrobex.Game
{
    // Editor hint: the field holds resource paths of this type.
    public class ResourcePathAttribute : Attribute
    {
        public Type type;

        public ResourcePathAttribute (Type type)
        {
            this.type = type;
        }
    }
}
