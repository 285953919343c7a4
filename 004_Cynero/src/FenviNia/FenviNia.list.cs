/*
 * Keeps a static per-type table of named instances, so a string key can be turned back into the
 * one object registered under it, and stores per-record values on form fields.
 * TypedRegistryEntry<T>.Create builds a T and files it under typeof(T) and the key; Get looks it
 * up again by the same pair. EnumMember keeps such a key string as a field value for a DataRecord
 * and resolves it through the same table. Registration must come before any lookup, because Find
 * indexes the dictionaries directly.
 */
using System;
using System.Collections.Generic;

/*
 * Patrones de registro:
 * 
 *  Unitario  : singleton generico, instancias registradas alrededor de un string
 *  Campo     : campo con valores por registro de datos
 *  TIPO      : campo cuyo valor se resuelve a una instancia registrada (acceso type-safe)
 * 
 */

namespace FenviNia
{
    #region v26c - Wrappers para bases de datos

    // patron 'unitario': se consigue los wrappers dispuestos alrededor de un string, acceso singleton generico
    internal class RegistryEntry
    {
        // Gestionador de sub-types
        static System.Collections.Generic.Dictionary<System.Type, System.Collections.Generic.Dictionary<string, RegistryEntry>> _container
            = new System.Collections.Generic.Dictionary<Type, System.Collections.Generic.Dictionary<string, RegistryEntry>>();

        /// <summary>
        /// Key this entry was filed under; it stays null until Register runs.
        /// </summary>
        string _strengType;

        protected RegistryEntry()
        {
        }

        /// <summary>
        /// Creates the inner dictionary for a type on first use. Dictionary.Add throws on a key
        /// already used for the same type, so each key names at most one instance per type, while
        /// the same key may be reused under a different type.
        /// </summary>
        protected void Register(System.Type subObjectType, string _strValue)
        {
            System.Collections.Generic.Dictionary<string, RegistryEntry> inst;
            if (_container.ContainsKey(subObjectType)) inst = _container[subObjectType];
            else
            {
                inst = new System.Collections.Generic.Dictionary<string, RegistryEntry>();
                _container.Add(subObjectType, inst);
            }
            _strengType = _strValue;
            inst.Add(_strValue, this);
        }

        internal string GetKey()
        {
            return _strengType;
        }

        /// <summary>
        /// Two chained indexer reads, so an unregistered type or key throws KeyNotFoundException
        /// rather than returning null.
        /// </summary>
        internal static RegistryEntry Find(System.Type objectType, string _strTipo)
        {
            return _container[objectType][_strTipo];
        }
    }

    // Wrapper valores, existe RegistryEntry y Get<Tipo>
    internal class TypedRegistryEntry<T> : RegistryEntry  where T : TypedRegistryEntry<T>, new()
    {
        /// <summary>
        /// Builds a T with new() and registers it under typeof(T), so a later Get with the same
        /// string finds it; a second Create with the same key throws from Register.
        /// </summary>
        protected static T Create(string _strtParam)
        {
            T tx = new T();
            tx.Register(typeof(T), _strtParam);
            return tx;
        }

        protected TypedRegistryEntry()
            : base() { }

        /// <summary>
        /// Looks up by typeof(T) rather than the runtime type, so it finds the instances that
        /// Create filed for this exact T.
        /// </summary>
        internal static T Get(string _strDefaultSyncEnvironment)
        {
            object tx = RegistryEntry.Find(typeof(T), _strDefaultSyncEnvironment);
            return (T)tx;
        }
    }

    // Campo con valores por registro
    internal abstract class FormField
    {
        internal string Name;
        internal ServiceMode FieldType;
        internal int Column, Row;
        internal int Order;
        /// <summary>
        /// Values are kept in propAdd keyed by record. Add throws if the record already has a
        /// value, so RemoveValue must run before a second SetValue for the same record.
        /// </summary>
        public void SetValue(DataRecord A, object value)
        {
            propAdd.Add(A, value);
        }
        public void RemoveValue(DataRecord A)
        {
            propAdd.Remove(A);
        }
        public object GetValue(DataRecord A)
        {
            return GetValue(A, false);
        }
        /// <summary>
        /// Reads the stored value first, which throws KeyNotFoundException if none was set. It then
        /// calls commit on the record only when the record has locking on and streamLock is true,
        /// and returns the value read before that commit.
        /// </summary>
        public object GetValue(DataRecord A, bool streamLock)
        {
            object temp = propAdd[A];
            if (A.locking)
            {
                if (streamLock) A.commit();
            }
            return temp;
        }
		
        internal string Caption = "", Hint = "", Format = "";

        private Dictionary<DataRecord, object> propAdd = new Dictionary<DataRecord, object>();

        /// <summary>
        /// Adds this field to the table's e_params list and fills in its name, mode and grid
        /// position, then returns itself so the call can be chained.
        /// </summary>
        public FormField Place(TableDefinition inner, string _strValue, ServiceMode fieldType, int column, int row)
        {
            inner.e_params.Add(this);
            this.Name = _strValue;
            this.FieldType = fieldType;
            this.Column = column;
            this.Row = row;
            return this;
        }
    }

    // Campo cuyo valor es la clave de una instancia registrada
    internal class EnumMember : FormField
    {
        protected System.Type EnumType;

        /// <summary>
        /// Registers through the table's AddField with the default ServiceMode. EnumType names the
        /// registry type in which the stored key strings are looked up.
        /// </summary>
        internal EnumMember(TableDefinition inner, string _strValue, int iAdd, System.Type _strenum_type)
        {
            inner.AddField(this, _strValue, default(ServiceMode), iAdd);
            EnumType = _strenum_type;
        }

        /// <summary>
        /// The field's stored value must be a string (the cast throws otherwise); it is used as a
        /// key under EnumType.
        /// </summary>
        internal RegistryEntry GetValue2(DataRecord A)
        {
            return RegistryEntry.Find(EnumType, (string)GetValue(A));
        }
    }

    // Restriccion de valores
    internal class EnumMember2<T> : EnumMember where T : TypedRegistryEntry<T>, new()
    {
        /// <summary>
        /// Fixes EnumType to typeof(T), the type TypedRegistryEntry&lt;T&gt;.Create registers
        /// under, so the cast in GetTypedValue matches what Find returns.
        /// </summary>
        internal EnumMember2(TableDefinition inner, string _strValue, int iAdd)
            : base(inner, _strValue, iAdd, typeof(T)) { }

        internal T GetTypedValue(DataRecord A)
        {
            return (T)GetValue2(A);
        }
    }

    #endregion
}
