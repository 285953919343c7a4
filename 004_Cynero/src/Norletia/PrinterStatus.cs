using System.Windows.Forms;

namespace Norletia
{
    /// <summary>
    /// Tip mode of a receipt: disabled, suggested or required.
    /// </summary>
    enum PrinterStatus
    {
        Disabled = 0,
        Suggested = 1,
        Required = 2,
        Step3 = 3,
        Step4 = 4
    }
}
