/*
 * Class-level attribute that holds a database name. SqlHelper.GetSchema copies it into
 * TableSchema.Database. As with the other attributes here, its TypeId is a per-instance GUID.
 */
using System;

namespace Shared.Data
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DatabaseAttribute : Attribute
    {
        private string _name;
        protected Guid instanceGUID;

        public DatabaseAttribute()
        {
            instanceGUID = Guid.NewGuid();
        }

        public string Name { 
            get { return this._name; }
            set { this._name = value; }
        }
        public override object TypeId
        {
            get
            {
                return this.instanceGUID;
            }
        }
    }
}
