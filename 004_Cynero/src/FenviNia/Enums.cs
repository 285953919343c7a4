namespace FenviNia
{
    /// <summary>
    /// Values are explicit and start at zero in each enum.
    /// </summary>
    enum ServiceMode
    {
        First = 0,
        Second = 1,
        Third = 2,
        Fourth = 3
    }

    enum ResponseKind
    {
        Default = 0
    }

    enum DocumentKind
    {
        Primary = 0,
        Secondary = 1,
        Tertiary = 2
    }
}
