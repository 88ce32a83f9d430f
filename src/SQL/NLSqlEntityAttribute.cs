using System;

namespace ZalviTo.SQL
{
    /// <summary>
    /// Attribute for allow one select column
    /// </summary>
    [Serializable, AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class NLSqlEntityAttribute : Attribute
    {
        protected string columnName;
        protected string format;
        protected bool allowNull;
        protected bool typed;
        protected Type dataType;
        protected int size;

        public virtual string ColumnName { get { return columnName; } set { columnName = value; } }
        public virtual string Format { get { return format; } set { format = value; } }
        public virtual bool AllowNull { get { return allowNull; } set { allowNull = value; } }
        public virtual bool AllowSave { get { return allowSave; } set { allowSave = value; } }

        public virtual bool Typed { get { return typed; } }
        /// <summary>
        /// Setting DataType or Size also sets typed; Typed has no setter, so assigning one of these
        /// two is the only way to mark the attribute as typed.
        /// </summary>
        public virtual Type DataType { get { return dataType; } set { dataType = value; typed = true; } }
        public virtual int Size { get { return size; } set { size = value; typed = true; } }

        /// <summary>
        /// Defaults to true, so the internal parameterless constructor yields a savable column; the
        /// public constructor overwrites it with its argument.
        /// </summary>
        protected bool allowSave = true;

        internal NLSqlEntityAttribute() { }

        public NLSqlEntityAttribute(string colName, bool allowNull = false, bool allowSave = true)
        {
            this.columnName = colName;
            this.allowNull = allowNull;
            this.allowSave = allowSave;
        }
    }
}
