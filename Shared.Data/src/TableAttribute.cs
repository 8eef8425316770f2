/*
 * Class-level attribute whose Name is the table name that SqlHelper writes into every generated
 * statement. TypeId is a per-instance GUID, so instances are told apart rather than grouped by
 * class.
 */
using System;

namespace Shared.Data
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        private string _name;
        protected Guid instanceGUID;

        public TableAttribute()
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
