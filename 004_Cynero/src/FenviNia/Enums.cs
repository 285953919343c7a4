/*
 * Three enums with explicit values starting at zero; ResponseKind defines only Default.
 */
namespace FenviNia
{
    enum ServiceMode
    {
        Text = 0,
        Integer = 1,
        Decimal = 2,
        Date = 3
    }

    enum ResponseKind
    {
        Default = 0
    }

    enum DocumentKind
    {
        Insert = 0,
        Update = 1,
        InsertOrUpdate = 2
    }
}
