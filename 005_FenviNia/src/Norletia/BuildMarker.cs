namespace Norletia
{
    /// <summary>
    /// Build marker that InstallerForm.OnFormLoad reads: in a release build its name is not
    /// "Debug", so the title carries no " [Interno]".
    /// </summary>
    class p
    {
    }
}
