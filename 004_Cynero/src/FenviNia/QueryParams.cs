/*
 * A string-to-string dictionary type with no members of its own.
 */
using System.Collections.Generic;

namespace FenviNia
{
    public class QueryParams : Dictionary<string, string>
    {
    }
}
