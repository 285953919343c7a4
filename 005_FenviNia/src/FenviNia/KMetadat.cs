/*
 * Describes metadata fields: each FieldDefinition records a name, kind, length and scale and keeps
 * its own values indexed by FieldKey. Enum-like fields store a tag string and turn it back into
 * the matching RegistryEntry instance through the static registry that RegistryEntry keeps per
 * type.
 */
using System;
using System.Collections.Generic;

namespace FenviNia
{
    /// <summary>
    /// Clase base para posibilitar la normalización
    /// </summary>
    abstract class FieldDefinition
    {
        internal string Name;
        internal string Label = "";
        internal string Hint = "";
        internal string Format = "";
        internal LicenseState Kind;
        internal int Length;
        internal int Scale;
        internal int Position;

        /// <summary>
        /// Each field instance owns its values, one per FieldKey.
        /// </summary>
        private Dictionary<FieldKey, object> values = new Dictionary<FieldKey, object>();

        /// <summary>
        /// Dictionary.Add throws ArgumentException if a value for the same key is already set, so
        /// to replace a value call Remove first.
        /// </summary>
        public void Set(FieldKey _campo, object _valor) { values.Add(_campo, _valor); }
        public void Remove(FieldKey _campo) { values.Remove(_campo); }
        public object GetValue(FieldKey _campo) { return GetValue(_campo, false); }

        public object GetValue(FieldKey _campo, bool _aplicarValorRequisito)
        {
            // The indexer throws KeyNotFoundException when no value was set for this key. The
            // value is read before the conditional step below, so that step never changes what is
            // returned.
            object _result = values[_campo];

            if (_campo.ob)
            {
                if (_aplicarValorRequisito)
                    _campo.oc();
            }

            return _result;
        }

        /// <summary>
        /// Adds the field to the root's nm collection and fills in name, kind, length and scale;
        /// Position is left unchanged. It returns this, so calls can be chained.
        /// </summary>
        public FieldDefinition Attach(Schema _metadataRoot, string _alias, LicenseState _type, int _param21, int _param22)
        {
            _metadataRoot.nm.Add(this);

            this.Name = _alias;
            this.Kind = _type;
            this.Length = _param21;
            this.Scale = _param22;

            return this;
        }

    }

    /// <summary>
    /// Clase base para propiedades metadato de tipo string enum (de <see cref="RegistryEntry"/> (instancia lógica)
    /// </summary>
    class EnumFieldBase : FieldDefinition
    {
        protected Type enumType;

        internal EnumFieldBase(Schema _rootArchivoIni, string _alias,
            int _strType, Type _strenum_type)
        {
            // The field is always registered as String kind, because it stores the tag and not the
            // instance.
            _rootArchivoIni.nu(this, _alias, LicenseState.String, _strType);
            this.enumType = _strenum_type; 
        }

        /// <summary>
        /// Devuelve instancia lógica correspondiente a un identificador tag
        /// </summary>
        internal RegistryEntry ResolveEntry(FieldKey _campo)
        {
            // The stored value is cast to string and used as the tag; both dictionary lookups
            // throw if the type or the tag was never registered.
            return RegistryEntry.Find(enumType, (string)this.GetValue(_campo));
        }
    }

    class EnumField<T> : EnumFieldBase where T : TypedRegistryEntry<T>, new()
    {
        internal EnumField(Schema _rootMetadatosIni, string _alias, 
            int _strType)
            : base(_rootMetadatosIni, _alias, _strType,
                typeof(T))
        {
        }

        internal T ResolveTyped(FieldKey _campo)
        {
            // Safe as long as enumType is typeof(T), which the constructor below guarantees.
            return (T)(object)this.ResolveEntry(_campo);
        }
    }
}
