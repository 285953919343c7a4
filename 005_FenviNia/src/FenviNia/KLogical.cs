using System;
using System.Collections.Generic;

namespace FenviNia
{
    class RegistryEntry
    {
        private string tag;

        internal string GetRegistryName() { return tag; }

        protected RegistryEntry()
        {
        }

        /// <summary>
        /// Entries are grouped by type, then by tag. Dictionary.Add throws ArgumentException on a
        /// repeated tag, so each tag can be registered only once per type.
        /// </summary>
        protected void Register(Type _subclase, string _tag1)
        {
            Dictionary<string, RegistryEntry> _subclasediccionario;

            if (registry.ContainsKey(_subclase))
                _subclasediccionario = registry[_subclase];
            else
            {
                _subclasediccionario = new Dictionary<string, RegistryEntry>();
                registry.Add(_subclase, _subclasediccionario);
            }

            tag = _tag1;
            _subclasediccionario.Add(_tag1, this);
        }

        /// <returns>Devuelve instancia lógica dado tipo de subclase (cliente, producto...), y un tag</returns>
        internal static RegistryEntry Find(Type _subclase, string _tag1)
        {
            // Throws KeyNotFoundException when the type has no entries or the tag is unknown. It
            // never returns null for a missing tag.
            RegistryEntry _result = registry[_subclase][_tag1];


            return _result;
        }

        private static Dictionary<Type, Dictionary<string, RegistryEntry>> registry = new Dictionary<Type, Dictionary<string, RegistryEntry>>();

    }

    /// <summary>
    /// Clase por herencia a clases lógicas basadas en tag.
    /// Este patrón define instancias lógicas que intervienen en Metainformation:propiedades donde en
    /// vez de poner el valor directo, se pone el tag de la instancia correspondiente
    /// </summary>
    class TypedRegistryEntry<T> : RegistryEntry where T : TypedRegistryEntry<T>, new()
    {
        /// <summary>
        /// Registers under typeof(T), the same key Get looks up, so entries made here are found by
        /// Get.
        /// </summary>
        protected static T Create(string _tag1)
        {
            T _result = new T();
            _result.Register(typeof(T), _tag1);

            return _result;
        }

        protected TypedRegistryEntry()
        {
        }

        internal static T Get(string _tag1)
        {
            object _result = RegistryEntry.Find(typeof(T), _tag1);

            return (T)_result;
        }
    }
}
