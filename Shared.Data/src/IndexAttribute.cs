/*
 * Marks a property for a single-column index. BuildCreateIndexQuery joins the table name and this
 * Name with an underscore, so table Users with index ByEmail gives Users_ByEmail. Name and Order
 * can be set through the constructors or the properties.
 */
using System;

namespace Shared.Data
{
    [AttributeUsage(AttributeTargets.Property)]
    public class IndexAttribute : Attribute
    {
        private string _name;
        protected Guid instanceGUID;
        private int _order;


        public IndexAttribute()
        {
            instanceGUID = Guid.NewGuid();
        }

        public IndexAttribute(string name)
        {
            this._name = name;
            this.instanceGUID = Guid.NewGuid();
        }

        /// <summary>
        /// The other constructors leave Order at 0.
        /// </summary>
        public IndexAttribute(string name, int order)
        {
            this._name = name;
            this._order = order;
            this.instanceGUID = Guid.NewGuid();
        }

        public string Name { 
            get { return this._name; }
            set { this._name = value; }
        }

        public virtual bool IsClustered { get; set; }
        public virtual bool IsClusteredConfigured
        {
            get;
        }

        public virtual bool IsUnique
        {
            get;
            set;
        }
        public virtual bool IsUniqueConfigured { get; }

        public virtual int Order
        {
            get { return this._order; }
            set { this._order = value; }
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
